// Stand-in for the Google Play Games plug-in for Unity (GooglePlayGames.PlayGamesUserProfile): not the
// plug-in; the profile that the UnityEngine.Social stand-in hands out for a player id.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
    public class PlayGamesUserProfile : IUserProfile {
        internal PlayGamesUserProfile(string displayName, string avatarUrl) {
            userName = displayName;
            AvatarURL = avatarUrl;
        }

        public string userName { get; private set; }

        public string AvatarURL { get; private set; }
    }
}
