// Stand-in for the Unity engine's social interfaces (UnityEngine.SocialPlatforms: IUserProfile,
// ILocalUser, IScore, ISocialPlatform): not the engine; only the members the game uses.
using System;

namespace UnityEngine.SocialPlatforms {
    public interface IUserProfile {
    }

    public interface ILocalUser : IUserProfile {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface ISocialPlatform {
        void ShowLeaderboardUI();
    }
}
