// Stand-in for the Facebook Graph service behind the Facebook SDK for Unity: not the service; a local
// graph (users, app requests, scores, posts) in ONE JSON file, facebook.json in the folder named by the
// setting GAME_FACEBOOK_DIR (default ~/.local/share/Game-facebook), re-read on every call, so profiles
// of this machine that share the folder are friends and can send each other app requests.
// The signed-in user is named by the setting GAME_FACEBOOK_USER (default: the OS user name); the
// user id is derived from the name. Every other user recorded in the file (recorded at login) is a
// friend. Paths answered: "me", "me/friends", "me/apprequests", "me/scores" (POST), "me/photos"
// (POST), "<app id>/scores", "<request id>" (DELETE); a query string ("?fields=...") is ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity {
    internal static class LocalGraph {
        internal const string AppId = "100000000000001";

        internal static string UserName() {
            string name = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }

        // 15 digits from a FNV-1a hash of the name: the same name gives the same id in every run
        internal static string UserId(string name) {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) {
                hash = (hash ^ b) * 1099511628211UL;
            }
            return (100000000000000UL + hash % 900000000000000UL).ToString(CultureInfo.InvariantCulture);
        }

        internal static string Time(DateTime utc) {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture);
        }

        private static string FilePath() {
            return UnityEngine.ServiceFile.PathOf("GAME_FACEBOOK_DIR", "Game-facebook", "facebook.json");
        }

        internal static JObject Load() {
            JObject graph = UnityEngine.ServiceFile.Load(FilePath());
            if (graph["users"] == null) graph["users"] = new JObject();
            if (graph["requests"] == null) graph["requests"] = new JArray();
            if (graph["posts"] == null) graph["posts"] = new JArray();
            if (graph["lastId"] == null) graph["lastId"] = 0;
            return graph;
        }

        internal static void Save(JObject graph) {
            UnityEngine.ServiceFile.Save(FilePath(), graph);
        }

        internal static string NextId(JObject graph) {
            long id = (long)graph["lastId"] + 1;
            graph["lastId"] = id;
            return id.ToString(CultureInfo.InvariantCulture);
        }

        // records the user at login, keeping a score already posted
        internal static void AddUser(JObject graph, string id, string name) {
            JObject user = (JObject)graph["users"][id] ?? new JObject();
            user["id"] = id;
            user["name"] = name;
            graph["users"][id] = user;
        }

        internal static IEnumerable<string> FriendIds(JObject graph, string me) {
            return ((JObject)graph["users"]).Properties().Select(p => p.Name).Where(id => id != me);
        }

        internal static JObject User(JObject graph, string id) {
            JToken user = graph["users"][id];
            return new JObject {
                { "id", id },
                { "name", user != null ? user["name"] : "" },
                { "picture", new JObject { { "data", new JObject {
                    { "url", "https://graph.facebook.com/" + id + "/picture" } } } } }
            };
        }

        internal static string Error(string message) {
            return new JObject { { "error", new JObject { { "message", message } } } }.ToString();
        }

        // the Graph API call of the signed-in user "me"; returns the JSON answer
        internal static string Request(string me, string query, HttpMethod method, IDictionary<string, string> formData) {
            string path = query.Split('?')[0].Trim('/');
            JObject graph = Load();
            if (method == HttpMethod.GET && path == "me") {
                return User(graph, me).ToString();
            }
            if (method == HttpMethod.GET && path == "me/friends") {
                return new JObject { { "data", new JArray(FriendIds(graph, me).Select(id => User(graph, id))) } }.ToString();
            }
            if (method == HttpMethod.GET && path == "me/apprequests") {
                var requests = new JArray(graph["requests"].Where(r => (string)r["to"] == me).Select(r => new JObject {
                    { "id", r["id"] },
                    { "from", User(graph, (string)r["from"]) },
                    { "to", User(graph, me) },
                    { "message", r["message"] },
                    { "data", r["data"] },
                    { "created_time", r["created_time"] }
                }));
                return new JObject { { "data", requests } }.ToString();
            }
            if (method == HttpMethod.DELETE && path.IndexOf('/') < 0) {
                JToken request = graph["requests"].FirstOrDefault(r => (string)r["id"] == path
                    && ((string)r["to"] == me || (string)r["from"] == me));
                if (request == null) {
                    return Error("Unsupported delete request: " + path);
                }
                request.Remove();
                Save(graph);
                return new JObject { { "success", true } }.ToString();
            }
            if (method == HttpMethod.POST && path == "me/scores") {
                graph["users"][me]["score"] = int.Parse(formData["score"], CultureInfo.InvariantCulture);
                Save(graph);
                return new JObject { { "success", true } }.ToString();
            }
            if (method == HttpMethod.GET && path == AppId + "/scores") {
                var scores = new JArray(new[] { me }.Concat(FriendIds(graph, me))
                    .Where(id => graph["users"][id]?["score"] != null)
                    .Select(id => new JObject { { "score", graph["users"][id]["score"] }, { "user", User(graph, id) } }));
                return new JObject { { "data", scores } }.ToString();
            }
            if (method == HttpMethod.POST && path == "me/photos") {
                string id = NextId(graph);
                string message, url;
                formData.TryGetValue("message", out message);
                formData.TryGetValue("url", out url);
                ((JArray)graph["posts"]).Add(new JObject { { "id", id }, { "from", me }, { "message", message },
                    { "url", url }, { "created_time", Time(DateTime.UtcNow) } });
                Save(graph);
                UnityEngine.Debug.Log("Facebook: " + graph["users"][me]["name"] + " posted a photo: " + message);
                return new JObject { { "id", id }, { "post_id", me + "_" + id } }.ToString();
            }
            return Error("Unsupported graph request: " + method + " " + query);
        }
    }
}
