/*
 * Sends screen states and user actions to the ADBMobile analytics SDK, naming each event with the
 * colon-separated pt: scheme and filling its context dictionary from the active game, the open
 * share panel or the social login. Every tracking path adds the user.authenticated flag ("yes" or
 * "no") just before handing off to ADBMobile.TrackState or TrackAction. Game events take their
 * mode from whether compete mode is active and their name from the lowercased active game name.
 * Initialize has to run before tracking, and OnPause stops and restarts lifecycle collection
 * around app suspension.
 */
#define ADB_ALL

using System;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;
using com.adobe.mobile;

public class AnalyticsManager : UnitBehaviour {
    #region States and actions
    public const string HOME_SCREEN    = "pt:home";
    public const string COMPETE_SCREEN = "pt:compete";
    public const string TRAIN_SCREEN   = "pt:train";
    public const string CHALLENGES_SCREEN = "pt:challenge";
    public const string SETTINGS_SCREEN = "pt:settings";
    public const string PROFILE_SCREEN = "pt:profile";
    public const string LEADERBOARDS_SCREEN = "pt:leaderboards";
    public const string TRAIN_RESULT_SCREEN = "pt:train:result";
    public const string COMPETE_RESULT_SCREEN = "pt:compete:result";

    /// <summary>
    /// Suffixes for TrackGameState, which appends them to the event name and also turns them into a
    /// game.&lt;suffix&gt; context key.
    /// </summary>
    public const string GAME_PAUSE = "pause";
    public const string GAME_RESUME = "resume";
    public const string GAME_QUIT = "quit";

    public const string AVATAR_UNLOCK = "pt:avatar:unlock";
    public const string AVATAR_SELECT = "pt:avatar:select";
    public const string CARD_UNLOCK = "pt:card:unlock";

    public const string SHARE_APP = "pt:share:app";
    public const string CHALLENGE_INITIATE = "pt:challenge:initiate";
    public const string CHALLENGE_SEND = "pt:challenge:send";
    public const string CHALLENGE_ACCEPT = "pt:challenge:accept";

    /// <summary>
    /// A context key rather than an event name; every tracking method attaches it with the value
    /// from IsAuthenticated.
    /// </summary>
    public const string USER_AUTHENTICATED = "user.authenticated";
    public const string USER_AUTHENTICATE = "pt:user:authenticate";
    public const string USER_AUTHENTICATEFAILED = "pt:user:authentication failure";
    public const string USER_LOGOUT = "pt:user:logout";

    public const string WEB_EXIT = "pt:web:exit";

    public const string CHANNEL_FACEBOOK = "facebook";
    public const string CHANNEL_TWITTER = "twitter";

    private const string GAME_MODE_TRAIN = "train";
    private const string GAME_MODE_COMPETE = "compete";
    #endregion
    
    public AnalyticsManager() {
    }
    
    /// <summary>
    /// ADB_ALL is defined only at the top of this file, and [Conditional] keeps or drops each call
    /// according to the symbols at the call site. Calls made from other files therefore compile
    /// only where ADB_ALL is defined for them.
    /// </summary>
    [Conditional("ADB_ALL")]
    public void Initialize() {
        ADBMobile.SetContext();
        ADBMobile.CollectLifecycleData();
    }

    [Conditional("ADB_ALL")]
    public void OnPause(bool isPaused) {
        // While paused, lifecycle collection is suspended; when the app resumes, it is started
        // again.
        if (isPaused) {
            ADBMobile.PauseCollectingLifecycleData();
        }
        else {
            ADBMobile.CollectLifecycleData();
        }
    }

    [Conditional("ADB_ALL")]
    public void TrackState(string state) {
        Dictionary<string, object> context = new Dictionary<string, object>() { {USER_AUTHENTICATED, IsAuthenticated()} };
        ADBMobile.TrackState(state, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackState(string state, Dictionary<string, object> context) {
        // This writes into the caller's dictionary. Dictionary.Add throws ArgumentException if
        // user.authenticated is already present, so one context object cannot be passed twice.
        context.Add(USER_AUTHENTICATED, IsAuthenticated());
        ADBMobile.TrackState(state, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackGameStart() {
        string gameMode = GetGameMode();
        // The name is read from the active game without a check, so this must only be called while
        // a game is active.
        string gameName = GM.ActiveGame.GetName().ToLower();

        string state = string.Format("pt:{0}:game:{1}:start", gameMode, gameName);
        Dictionary<string, object> context = new Dictionary<string, object>() {
            {"game.mode", gameMode},
            {"game.name", gameName},
            {"game.start", "1"}
        };
        context.Add(USER_AUTHENTICATED, IsAuthenticated());
        ADBMobile.TrackState(state, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackGameEnd(float time) {
        string gameMode = GetGameMode();
        string gameName = GM.ActiveGame.GetName().ToLower();
        // The score is clamped to the range 0 to 1500 before it is reported and ranked. For
        // example, 1800 becomes 1500 (gold) and -20 becomes 0 (none).
        float score = Mathf.Clamp(GM.ActiveGame.GetScore(), 0f, 1500f);

        string state = string.Format("pt:{0}:game:{1}:end", gameMode, gameName);
        Dictionary<string, object> context = new Dictionary<string, object>() {
            {"game.mode", gameMode},
            {"game.name", gameName},
            {"game.end", "1"},
            {"game.duration", time.ToString()},
            {"game.score", score.ToString()},
            {"game.medal", GetMedal(score)},
            {string.Format("game.{0}", score >= 400f ? "success" : "fail"), "1"}
        };
        context.Add(USER_AUTHENTICATED, IsAuthenticated());
        ADBMobile.TrackState(state, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackGameState(string stateType) {
        // With no active game this returns without sending anything, so pause or quit outside a
        // game is not tracked.
        if (GM.ActiveGame == null) {
            return;
        }
        
        string gameMode = GetGameMode();
        string gameName = GM.ActiveGame.GetName().ToLower();

        // For example, compete mode with stateType "pause" gives the name
        // pt:compete:game:<name>:pause and the context key game.pause = "1".
        string state = string.Format("pt:{0}:game:{1}:{2}", gameMode, gameName, stateType);
        Dictionary<string, object> context = new Dictionary<string, object>() {
            {"game.mode", gameMode},
            {"game.name", gameName},
            {string.Format("game.{0}",stateType), "1"}
        };
        // The login flag is added inside TrackAction, so it is not added here.
        TrackAction(state, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackAction(string action, Dictionary<string, object> context) {
        context.Add(USER_AUTHENTICATED, IsAuthenticated());
        ADBMobile.TrackAction(action, context);
    }

    [Conditional("ADB_ALL")]
    public void TrackShare(string channel) {
        // The panel's aux value, when present, becomes the id of the shared item.
        SharePanel panel = Singleton<ShareImage>.Instance.GetPanel();
        string shareId = panel.GetAux();

        string type = GetPanelType(panel);
        // Panels other than the three known types produce no event.
        if (string.IsNullOrEmpty(type)) {
            return;
        }

        string panelLower = type.ToLower();
        // For example, an avatar panel with aux "7" shared to twitter gives the state
        // pt:share:avatar with the keys social.shareAvatar, social.shareKey = share:avatar:twitter
        // and avatar.id = 7.
        string state = string.Format("pt:share:{0}", panelLower);

        Dictionary<string, object> context = new Dictionary<string, object>() {
            {"social.channel", channel},
            {"social.share", "1"},
            {string.Format("social.share{0}", type), "1"},
            {"social.shareKey", string.Format("share:{0}:{1}", panelLower, channel)},
        };

        if (!String.IsNullOrEmpty(shareId)) {
            context.Add(string.Format("{0}.id", panelLower), shareId);
        }
        TrackAction(state, context);
    }

    private string GetPanelType(SharePanel panel) {
        // The runtime type is compared for exact equality, so a subclass of a listed modal falls
        // through to the empty result.
        if (panel.GetType() == typeof (ShareScoreModal)) {
            return "Score";
        }
        if (panel.GetType() == typeof (ShareAvatarModal)) {
            return "Avatar";
        }
        if (panel.GetType() == typeof (ShareAchievementsModal)) {
            return "Card";
        }

        return string.Empty;
    }

    private string IsAuthenticated() {
        return GM.Social.IsLoggedInFB ? "yes" : "no";
    }

    private string GetGameMode() {
        return GM.CompeteMode.IsActive ? GAME_MODE_COMPETE : GAME_MODE_TRAIN;
    }

    private string GetMedal(float score) {
        // The thresholds are checked from highest to lowest: 1000 and above is gold, 600 to 999
        // silver, 400 to 599 bronze, and below 400 none. The 400 cutoff matches the success check
        // in TrackGameEnd.
        if (score >= 1000f) {
            return "gold";
        }
        if (score >= 600f) {
            return "silver";
        }
        if (score >= 400f) {
            return "bronze";
        }
        return "none";
    }

    private void Start() {
        // SDK debug logging is switched on whenever this component starts.
        ADBMobile.SetDebugLogging(true);
    }
}
