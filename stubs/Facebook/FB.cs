// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): not the SDK and no network; it signs in
// the local user named by GAME_FACEBOOK_USER (read at each Init and login) and answers from the local
// graph file (LocalGraph.cs). As from the SDK, callbacks come on a later frame (PlatformCallbacks).
// The login dialog always accepts; the game request dialog, given no recipients, sends to every
// friend and reports "cancelled" when there is nobody.
// Init's authResponse (a saved login answer: access_token, user_id, expiration_timestamp,
// permissions, last_refresh) restores that session if it belongs to the current user and has not
// expired.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity {
    /// <summary>
    /// No call here needs FB.Init first, while the SDK's calls throw until FB.Init has loaded it.
    /// </summary>
    public static class FB {
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(60);

        static FB() {
            Engine.Resetting += () => AccessToken.CurrentAccessToken = null;
        }

        public static bool IsLoggedIn {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static string AppId {
            get { return LocalGraph.AppId; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null,
            string authResponse = null) {
            if (!string.IsNullOrEmpty(authResponse)) {
                Restore((JObject)ResultContainer.Json(authResponse));
            }
            if (onInitComplete != null) {
                PlatformCallbacks.Later(() => onInitComplete());
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null,
            FacebookDelegate<ILoginResult> callback = null) {
            string name = LocalGraph.UserName();
            string id = LocalGraph.UserId(name);
            JObject graph = LocalGraph.Load();
            LocalGraph.AddUser(graph, id, name);
            LocalGraph.Save(graph);

            DateTime now = DateTime.UtcNow;
            var granted = new List<string> { "public_profile" };
            // Every permission asked for is granted, where the SDK grants only those the user
            // accepts in the dialog.
            if (permissions != null) {
                granted = granted.Union(permissions).ToList();
            }
            AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), id,
                now + TokenLifetime, granted, now);

            var answer = new JObject {
                { "access_token", AccessToken.CurrentAccessToken.TokenString },
                { "user_id", id },
                { "expiration_timestamp", Seconds(now + TokenLifetime) },
                { "permissions", string.Join(",", granted) },
                { "last_refresh", Seconds(now) }
            };
            if (callback != null) {
                PlatformCallbacks.Later(() => callback(new LoginResult(new ResultContainer(answer.ToString()))));
            }
        }

        public static void LogOut() {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null,
            IDictionary<string, string> formData = null) {
            string answer = IsLoggedIn
                ? LocalGraph.Request(AccessToken.CurrentAccessToken.UserId, query, method, formData)
                : LocalGraph.Error("An active access token must be used to query information about the current user.");
            if (callback != null) {
                PlatformCallbacks.Later(() => callback(new GraphResult(new ResultContainer(answer))));
            }
        }

        /// <summary>
        /// filters, excludeIds, maxRecipients and title are ignored here; in the SDK they shape the
        /// dialog and its recipient picker.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null) {
            string answer;
            if (!IsLoggedIn) {
                answer = LocalGraph.Error("The user is not logged in.");
            } else {
                string me = AccessToken.CurrentAccessToken.UserId;
                JObject graph = LocalGraph.Load();
                List<string> recipients = (to ?? LocalGraph.FriendIds(graph, me)).ToList();
                if (recipients.Count == 0) {
                    answer = new JObject { { "cancelled", true } }.ToString();
                } else {
                    // one request object per recipient, with the id "<request id>_<recipient id>"
                    string request = LocalGraph.NextId(graph);
                    foreach (string recipient in recipients) {
                        ((JArray)graph["requests"]).Add(new JObject {
                            { "id", request + "_" + recipient }, { "from", me }, { "to", recipient },
                            { "message", message }, { "data", data }, { "created_time", LocalGraph.Time(DateTime.UtcNow) }
                        });
                    }
                    LocalGraph.Save(graph);
                    Debug.Log("Facebook: app request " + request + " to " + string.Join(",", recipients) + ": " + message);
                    answer = new JObject { { "request", request }, { "to", string.Join(",", recipients) } }.ToString();
                }
            }
            if (callback != null) {
                PlatformCallbacks.Later(() => callback(new AppRequestResult(new ResultContainer(answer))));
            }
        }

        private static void Restore(JObject token) {
            string id = LocalGraph.UserId(LocalGraph.UserName());
            DateTime expiration = Time((string)token["expiration_timestamp"]);
            if ((string)token["user_id"] != id || expiration <= DateTime.UtcNow) {
                return;
            }
            JObject graph = LocalGraph.Load();
            LocalGraph.AddUser(graph, id, LocalGraph.UserName());
            LocalGraph.Save(graph);
            AccessToken.CurrentAccessToken = new AccessToken((string)token["access_token"], id, expiration,
                ((string)token["permissions"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                Time((string)token["last_refresh"]));
        }

        private static string Seconds(DateTime utc) {
            return new DateTimeOffset(utc).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
        }

        private static DateTime Time(string seconds) {
            long value;
            long.TryParse(seconds, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return DateTimeOffset.FromUnixTimeSeconds(value).UtcDateTime;
        }

        public static class Mobile {
            /// <summary>
            /// Shows nothing and always reports didComplete as true; the SDK opens the invite
            /// dialog and reports what the user did there.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null,
                FacebookDelegate<IAppInviteResult> callback = null) {
                Debug.Log("Facebook: app invite " + appLinkUrl);
                if (callback != null) {
                    PlatformCallbacks.Later(() => callback(new AppInviteResult(
                        new ResultContainer(new JObject { { "didComplete", true } }.ToString()))));
                }
            }
        }
    }
}
