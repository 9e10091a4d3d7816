// Part of the engine stand-in, with no Unity type of its own: the one JSON file in which a service's
// stand-in (Facebook's graph, Play Games' leaderboards) keeps what the service would keep, in the
// folder that a setting names (default: one under ~/.local/share), shared by every profile of this
// machine.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
    internal static class ServiceFile {
        internal static string PathOf(string setting, string defaultFolder, string fileName) {
            string dir = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrEmpty(dir)) {
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    ".local", "share", defaultFolder);
            }
            return Path.Combine(dir, fileName);
        }

        // what the file holds (dates stay strings), or an empty object
        internal static JObject Load(string path) {
            return File.Exists(path)
                ? (JObject)JsonConvert.DeserializeObject<JToken>(File.ReadAllText(path),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                : new JObject();
        }

        internal static void Save(string path, JObject content) {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + "." + Environment.ProcessId + ".tmp"; // each process its own
            File.WriteAllText(temp, content.ToString());
            File.Move(temp, path, true);
        }
    }
}
