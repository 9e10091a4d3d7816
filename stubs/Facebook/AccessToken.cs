// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): not the SDK; the token of the
// user the stand-in signed in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity {
    public class AccessToken {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime,
            IEnumerable<string> permissions, DateTime? lastRefresh) {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
            LastRefresh = lastRefresh;
        }

        // null while nobody is logged in
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        public DateTime? LastRefresh { get; private set; }
    }
}
