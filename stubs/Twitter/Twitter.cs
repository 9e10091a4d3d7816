// Stand-in for Fabric's Twitter Kit for Unity (Fabric.Twitter.Twitter, TwitterSession, Card, ApiError):
// not the kit and no network; LogIn signs in the user named by the setting GAME_TWITTER_USER (default:
// the OS user name) and Compose posts at once, without a composer dialog: what is posted is written
// to the log. As the kit keeps its session on the device, the session is kept in the file
// TwitterSession under Application.persistentDataPath, and Init restores it. Callbacks are called
// synchronously.
using System;
using System.IO;
using UnityEngine;

namespace Fabric.Twitter {
    public class TwitterSession {
        internal TwitterSession(string userName) {
            this.userName = userName;
        }

        public string userName { get; private set; }
    }

    public class ApiError {
        public string message;
    }

    // what Compose posts: an image (a URI) and the text of the tweet
    public class Card {
        public string imageUri;
        public string text;
    }

    public static class Twitter {
        static Twitter() {
            Engine.Resetting += () => Session = null;
        }

        public static TwitterSession Session { get; private set; }

        private static string SessionFile {
            get { return Path.Combine(Application.persistentDataPath, "TwitterSession"); }
        }

        public static void Init() {
            if (File.Exists(SessionFile)) {
                Session = new TwitterSession(File.ReadAllText(SessionFile));
            }
        }

        public static void LogIn(Action<TwitterSession> successCallback = null, Action<ApiError> failureCallback = null) {
            string name = Environment.GetEnvironmentVariable("GAME_TWITTER_USER");
            Session = new TwitterSession(string.IsNullOrEmpty(name) ? Environment.UserName : name);
            File.WriteAllText(SessionFile, Session.userName);
            if (successCallback != null) {
                successCallback(Session);
            }
        }

        public static void LogOut() {
            Session = null;
            File.Delete(SessionFile);
        }

        public static void Compose(TwitterSession session, Card card) {
            string tweet = "@" + session.userName + ": " + card.text + " [" + card.imageUri + "]";
            Debug.Log("Twitter: " + tweet);
        }
    }
}
