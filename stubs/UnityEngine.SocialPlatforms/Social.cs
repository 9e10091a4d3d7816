// Stand-in for the Unity engine's social API (UnityEngine.Social) with the Google Play Games platform
// active: not the platform and no network; the service keeps, in ONE JSON file, playgames.json in the
// folder named by the setting GAME_PLAYGAMES_DIR (default ~/.local/share/Game-playgames), the players
// who signed in and each leaderboard's best score per player, so the players of this machine that
// share the folder see each other's scores. Authenticate signs in the player named by the setting
// GAME_PLAYGAMES_USER (default: the OS user name); ReportScore keeps this player's best score;
// LoadScores answers a leaderboard's scores best first with their ranks, LoadUsers the profiles of
// those ids (GooglePlayGames.PlayGamesUserProfile). ReportProgress keeps the progress per achievement
// in memory, until Engine.Reset. As on the device, every callback comes later (PlatformCallbacks).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
    public static class Social {
        private static readonly Platform _active = new Platform();
        private static readonly LocalUser _localUser = new LocalUser();
        private static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();

        static Social() {
            Engine.Resetting += () => {
                _localUser.authenticated = false;
                _progress.Clear();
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
                JObject service = Load();
                JObject scores = (JObject)service["scores"][board] ?? new JObject();
                JToken best = scores[_localUser.id];
                scores[_localUser.id] = best != null ? Math.Max((long)best, score) : score;
                service["scores"][board] = scores;
                Save(service);
            }
            PlatformCallbacks.Later(() => callback(signedIn));
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) {
            JToken board = _localUser.authenticated ? Load()["scores"][leaderboardID] : null;
            IScore[] scores = board == null ? new IScore[0] : ((JObject)board).Properties()
                .OrderByDescending(p => (long)p.Value)
                .Select((p, i) => (IScore)new Score(p.Name, (long)p.Value, i + 1))
                .ToArray();
            PlatformCallbacks.Later(() => callback(scores));
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
            JToken users = Load()["users"];
            IUserProfile[] profiles = userIDs.Where(id => _localUser.authenticated && users[id] != null)
                .Select(id => (IUserProfile)new PlayGamesUserProfile((string)users[id], string.Empty))
                .ToArray();
            PlatformCallbacks.Later(() => callback(profiles));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            bool signedIn = _localUser.authenticated;
            if (signedIn) {
                double done;
                _progress[achievementID] = _progress.TryGetValue(achievementID, out done) ? Math.Max(done, progress) : progress;
            }
            PlatformCallbacks.Later(() => callback(signedIn));
        }

        private static string FilePath() {
            return ServiceFile.PathOf("GAME_PLAYGAMES_DIR", "Game-playgames", "playgames.json");
        }

        // re-read on every call: another player of this machine may have reported since
        private static JObject Load() {
            JObject service = ServiceFile.Load(FilePath());
            if (service["users"] == null) service["users"] = new JObject();
            if (service["scores"] == null) service["scores"] = new JObject();
            return service;
        }

        private static void Save(JObject service) {
            ServiceFile.Save(FilePath(), service);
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
                PlatformCallbacks.Later(() => {
                    string name = Environment.GetEnvironmentVariable("GAME_PLAYGAMES_USER");
                    userName = string.IsNullOrEmpty(name) ? Environment.UserName : name;
                    id = PlayerId(userName);
                    authenticated = true;
                    JObject service = Load();
                    service["users"][id] = userName;
                    Save(service);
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
