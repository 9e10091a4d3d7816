// Stand-in for the Unity engine's social API (UnityEngine.Social) with the Google Play Games platform
// active: not the platform and no network. Authenticate signs in the local user (the OS user name);
// ReportScore keeps this user's best score per leaderboard, ReportProgress the progress per
// achievement (in memory, until Engine.Reset); LoadScores and LoadUsers return what this user
// reported, profiles as GooglePlayGames.PlayGamesUserProfile. As on the device, every callback comes
// later: on the next frame (Engine.Step), never during the call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
    public static class Social {
        private static readonly Platform _active = new Platform();
        private static readonly LocalUser _localUser = new LocalUser();
        private static readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
        private static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        private static readonly List<Action> _pending = new List<Action>();
        private static CallbackRunner _runner;

        static Social() {
            Engine.Resetting += () => {
                _localUser.authenticated = false;
                _scores.Clear();
                _progress.Clear();
                _pending.Clear();
                _runner = null;
            };
        }

        public static ISocialPlatform Active {
            get { return _active; }
        }

        public static ILocalUser localUser {
            get { return _localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback) {
            bool signedIn = _localUser.authenticated;
            if (signedIn) {
                long best;
                _scores[board] = _scores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
            }
            Later(() => callback(signedIn));
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) {
            long best;
            IScore[] scores = _localUser.authenticated && _scores.TryGetValue(leaderboardID, out best)
                ? new IScore[] { new Score(_localUser.id, best, 1) }
                : new IScore[0];
            Later(() => callback(scores));
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
            IUserProfile[] profiles = userIDs.Where(id => _localUser.authenticated && id == _localUser.id)
                .Select(id => (IUserProfile)new PlayGamesUserProfile(_localUser.userName, string.Empty))
                .ToArray();
            Later(() => callback(profiles));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            bool signedIn = _localUser.authenticated;
            if (signedIn) {
                double done;
                _progress[achievementID] = _progress.TryGetValue(achievementID, out done) ? Math.Max(done, progress) : progress;
            }
            Later(() => callback(signedIn));
        }

        private static void Later(Action callback) {
            if (callback == null) {
                return;
            }
            if (_runner == null) {
                _runner = new GameObject("Social").AddComponent<CallbackRunner>();
            }
            _pending.Add(callback);
        }

        private class CallbackRunner : MonoBehaviour {
            private void Update() {
                Action[] callbacks = _pending.ToArray();
                _pending.Clear();
                foreach (Action callback in callbacks) {
                    callback();
                }
            }
        }

        private class Platform : ISocialPlatform {
            public void ShowLeaderboardUI() {
                Debug.Log("Social: leaderboard UI of " + _localUser.userName);
            }
        }

        private class LocalUser : ILocalUser {
            public bool authenticated { get; set; }

            public string userName { get; private set; }

            public string id { get; private set; }

            public void Authenticate(Action<bool> callback) {
                Later(() => {
                    userName = Environment.UserName;
                    id = PlayerId(userName);
                    authenticated = true;
                    if (callback != null) {
                        callback(true);
                    }
                });
            }

            // "g" and 20 digits from a FNV-1a hash of the name, the same in every run
            private static string PlayerId(string name) {
                ulong hash = 14695981039346656037UL;
                foreach (byte b in Encoding.UTF8.GetBytes(name)) {
                    hash = (hash ^ b) * 1099511628211UL;
                }
                return "g" + hash.ToString("D20", CultureInfo.InvariantCulture);
            }
        }

        private class Score : IScore {
            public Score(string userID, long value, int rank) {
                this.userID = userID;
                this.value = value;
                this.rank = rank;
            }

            public string userID { get; private set; }

            public long value { get; private set; }

            public int rank { get; private set; }
        }
    }
}
