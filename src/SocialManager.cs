/*
 * Joins the game to Facebook, Twitter and the platform's sign-in; every call goes out through an
 * SDK and its outcome comes back through a private callback. Initialize has to run first: it
 * starts both SDKs with the login saved by an earlier run and starts the platform sign-in, whose
 * outcome is raised as SignIn. The Facebook login, profile and challenges are written into DM's
 * data and saved through DataManager. Challenges go to friends as app requests that carry a
 * ChallengeDataModel; UpdateChallenges reads the requests this user received, sorts each into a
 * new received challenge or an answer to a sent one, and deletes it. Listeners learn of results
 * through the events below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Fabric.Twitter;
using UnityEngine;

/// <summary>
/// Joins the game to Facebook (login, profile, friends leaderboard, invites, challenges sent as app
/// requests, sharing), to Twitter (login, sharing) and to the platform sign-in that achievements and
/// the world leaderboard wait for.
/// </summary>
public class SocialManager : UnitBehaviour {
    /// <summary>
    /// The dialog title for both new challenges and replies.
    /// </summary>
    private const string ChallengeTitle = "Challenge your friends";
    /// <summary>
    /// {0:N0} groups the digits, so 12345 reads "12,345" in an English culture.
    /// </summary>
    private const string ChallengeMessage = "I scored {0:N0} points. Can you beat me?";
    private const string ReplyMessage = "I answered your challenge with {0:N0} points.";
    /// <summary>
    /// The permissions asked for at login; user_friends is what lets the friends list and the
    /// friends' scores be read.
    /// </summary>
    private static readonly string[] ReadPermissions = { "public_profile", "user_friends" };

    /// <summary>
    /// Called with the outcome of every Facebook login while set; OptionsMenu sets it and clears it.
    /// </summary>
    public Action<bool> FacebookLogInDelegate;

    /// <summary>
    /// Sent to ChallengeCreated listeners once a challenge request has been recorded.
    /// </summary>
    public class ChallengeArgs : EventArgs {
        /// <summary>
        /// How many friends the new challenge went to.
        /// </summary>
        public int amount;
    }

    #region Events

    /// <summary>
    /// Raised with the platform's answer to the authentication started in Initialize.
    /// </summary>
    public event Action<bool> SignIn;

    protected void OnSignIn(bool success) {
        // The delegate is copied to a local before the null check, so a listener that unsubscribes
        // between the check and the call cannot leave a null to invoke; the handlers below use the
        // same pattern.
        Action<bool> handler = SignIn;
        if (handler != null) {
            handler(success);
        }
    }

    /// <summary>
    /// Raised after the profile has been stored in DM.Profile and saved.
    /// </summary>
    public event EventHandler ProfileFetched;

    protected void OnProfileFetched() {
        EventHandler handler = ProfileFetched;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    public event EventHandler FriendsInvited;

    protected void OnFriendsInvited() {
        EventHandler handler = FriendsInvited;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    public event EventHandler<ChallengeArgs> ChallengeCreated;

    protected void OnChallengeCreated(int amount) {
        EventHandler<ChallengeArgs> handler = ChallengeCreated;
        if (handler != null) {
            ChallengeArgs args = new ChallengeArgs();
            args.amount = amount;
            handler(this, args);
        }
    }

    /// <summary>
    /// Raised at the end of OnAppRequests, even when reading the requests failed, since the expired
    /// challenges are pruned either way.
    /// </summary>
    public event Action LoadChallengesCallback;

    protected void OnLoadChallenges() {
        Action handler = LoadChallengesCallback;
        if (handler != null) {
            handler();
        }
    }

    #endregion

    #region Properties

    public bool IsLoggedInFB {
        // Also true after Initialize when the SDK has restored a saved login.
        get { return FB.IsLoggedIn; }
    }

    public bool IsLoggedInTwitter {
        get { return Twitter.Session != null; }
    }

    #endregion

    /// <summary>
    /// The platform answers later, so SignIn is raised after the other managers have subscribed.
    /// </summary>
    public void Initialize() {
        // The login saved by an earlier run goes back to the SDK, which restores it while valid.
        FB.Init(OnInitFB, null, DM.Options.FBToken);
        // Twitter.Init is expected to restore a saved session, which IsLoggedInTwitter then
        // reports.
        Twitter.Init();
        // OnSignIn is passed as the callback, so the platform's result is raised as SignIn.
        Social.localUser.Authenticate(OnSignIn);
    }

    #region Facebook login

    public void ConnectFB() {
        // The outcome goes to OnLogInFB, which also tells FacebookLogInDelegate.
        FB.LogInWithReadPermissions(ReadPermissions, OnLogInFB);
    }

    public void DisconnectFB() {
        FB.LogOut();
        // The saved token is cleared, so the next run's FB.Init has no login to restore.
        DM.Options.FBToken = null;
        Save();
        Track(AnalyticsManager.USER_LOGOUT, AnalyticsManager.CHANNEL_FACEBOOK);
    }

    private void OnInitFB() {
        // A login restored from the saved token fetches the profile again, so the name and picture
        // get refreshed.
        if (FB.IsLoggedIn) {
            FetchProfile();
        }
    }

    private void OnLogInFB(ILoginResult result) {
        // A cancelled login counts as a failure, as does a result with no error while the SDK
        // still reports no login.
        bool success = !Failed(result, "ConnectFB") && FB.IsLoggedIn;
        if (success) {
            SaveToken(result.AccessToken);
            Track(AnalyticsManager.USER_AUTHENTICATE, AnalyticsManager.CHANNEL_FACEBOOK);
            FetchProfile();
        } else {
            Track(AnalyticsManager.USER_AUTHENTICATEFAILED, AnalyticsManager.CHANNEL_FACEBOOK);
        }

        // Copied first: OptionsMenu's delegate clears the field while it runs.
        Action<bool> callback = FacebookLogInDelegate;
        if (callback != null) {
            callback(success);
        }
    }

    /// <summary>
    /// Stores the token as a serialized AccessTokenModel, the form that Initialize hands back to
    /// FB.Init; times are Unix seconds, and the permissions are joined with commas, such as
    /// "public_profile,user_friends".
    /// </summary>
    private void SaveToken(AccessToken token) {
        AccessTokenModel model = new AccessTokenModel();
        model.access_token = token.TokenString;
        model.user_id = token.UserId;
        model.expiration_timestamp = UnixTime(token.ExpirationTime);
        model.permissions = string.Join(",", token.Permissions.ToArray());
        // With no refresh time, the field is left empty.
        model.last_refresh = token.LastRefresh.HasValue ? UnixTime(token.LastRefresh.Value) : string.Empty;
        DM.Options.FBToken = model.StoreDataModel();
        Save();
    }

    private void FetchProfile() {
        // The picture comes back nested as picture.data.url, which PictureUrl reads.
        FB.API("me?fields=id,name,picture", HttpMethod.GET, OnProfile);
    }

    private void OnProfile(IGraphResult result) {
        if (Failed(result, "FetchProfile")) {
            return;
        }
        IDictionary<string, object> me = result.ResultDictionary;
        DM.Profile.name = (string)me["name"];
        DM.Profile.fbID = (string)me["id"];
        DM.Profile.fbPictureUrl = PictureUrl(me);
        Save();
        OnProfileFetched();
    }

    #endregion

    #region Twitter login

    public void ConnectTwitter() {
        Twitter.LogIn(OnLogInTwitter, OnLogInTwitterFailed);
    }

    public void DisconnectTwitter() {
        Twitter.LogOut();
        Track(AnalyticsManager.USER_LOGOUT, AnalyticsManager.CHANNEL_TWITTER);
    }

    private void OnLogInTwitter(TwitterSession session) {
        Track(AnalyticsManager.USER_AUTHENTICATE, AnalyticsManager.CHANNEL_TWITTER);
    }

    private void OnLogInTwitterFailed(ApiError error) {
        Debug.LogError("SocialManager.ConnectTwitter(): " + error.message);
        Track(AnalyticsManager.USER_AUTHENTICATEFAILED, AnalyticsManager.CHANNEL_TWITTER);
    }

    #endregion

    #region Share

    /// <summary>
    /// Posts the image of the share panel in use with the message typed in the composer.
    /// </summary>
    public void ShareFB() {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("message", ShareImage.Instance.GetMessage(ComposerModal.Provider.Facebook));
        form.Add("url", new Uri(ShareImage.Instance.GetImagePath()).AbsoluteUri);
        FB.API("me/photos", HttpMethod.POST, OnShareFB, form);
    }

    private void OnShareFB(IGraphResult result) {
        if (!Failed(result, "ShareFB")) {
            GM.Analytics.TrackShare(AnalyticsManager.CHANNEL_FACEBOOK);
        }
    }

    public void ShareTwitter() {
        Card card = new Card();
        card.imageUri = new Uri(ShareImage.Instance.GetImagePath()).AbsoluteUri;
        card.text = ShareImage.Instance.GetMessage(ComposerModal.Provider.Twitter);
        Twitter.Compose(Twitter.Session, card);
        GM.Analytics.TrackShare(AnalyticsManager.CHANNEL_TWITTER);
    }

    public void InviteFriends() {
        // The link that gets shared is LM.social.appLink; the result goes to OnInvite.
        FB.Mobile.AppInvite(new Uri(LM.social.appLink), null, OnInvite);
    }

    private void OnInvite(IAppInviteResult result) {
        if (!Failed(result, "InviteFriends")) {
            Track(AnalyticsManager.SHARE_APP, AnalyticsManager.CHANNEL_FACEBOOK);
            OnFriendsInvited();
        }
    }

    #endregion

    #region Challenges

    /// <summary>
    /// Challenges the friends chosen in the request dialog to beat the compete run just played.
    /// The friends are read first, for the names and pictures of the sent challenges.
    /// </summary>
    public void CreateChallenge() {
        // The friends are read first, so the challenge records can show names and pictures; the
        // request itself is sent from the callback.
        FB.API("me/friends?fields=id,name,picture", HttpMethod.GET, OnFriendsToChallenge);
    }

    private void OnFriendsToChallenge(IGraphResult result) {
        if (Failed(result, "CreateChallenge")) {
            return;
        }
        // The friends are keyed by id for the lookup in OnChallengeSent; ToDictionary throws on a
        // duplicate id.
        Dictionary<string, IDictionary<string, object>> friends = Data(result).ToDictionary(f => (string)f["id"]);

        ChallengeDataModel data = new ChallengeDataModel();
        data.score = GM.CompeteMode.GetScore();
        data.games = GM.CompeteMode.GetCompeteGames();
        // The recipients are left null, so the user picks them in the dialog; the serialized score
        // and games travel as the request's data, which ReadChallenge reads on the friend's side.
        FB.AppRequest(string.Format(ChallengeMessage, data.score), null, null, null, null, data.StoreDataModel(),
            ChallengeTitle, request => OnChallengeSent(request, data, friends));
    }

    private void OnChallengeSent(IAppRequestResult result, ChallengeDataModel data,
        Dictionary<string, IDictionary<string, object>> friends) {
        if (Failed(result, "CreateChallenge")) {
            return;
        }
        // All the recipients of one request share this single ISO 8601 timestamp.
        string now = DateTime.UtcNow.ToString("o");
        int amount = 0;
        foreach (string friendId in result.To) {
            ChallengeModel challenge = new ChallengeModel();
            // Each friend receives the request as "<request id>_<friend id>"; the reply names it.
            challenge.id = result.RequestID + "_" + friendId;
            challenge.challenger = true;
            challenge.timeStamp = now;
            challenge.score = data.score;
            // Each challenge gets its own copy of the games list.
            challenge.games = new List<int>(data.games);
            challenge.opponentID = friendId;
            IDictionary<string, object> friend;
            // A recipient who is missing from the friends list keeps an unset name and picture.
            if (friends.TryGetValue(friendId, out friend)) {
                challenge.opponentName = (string)friend["name"];
                challenge.opponentPicture = PictureUrl(friend);
            }
            DM.SentChallenges.Add(challenge);
            amount++;
        }
        Track(AnalyticsManager.CHALLENGE_SEND, AnalyticsManager.CHANNEL_FACEBOOK);
        Save();
        // amount is the number of recipients the SDK reports in result.To, so a challenge sent to
        // three friends reports 3.
        OnChallengeCreated(amount);
    }

    /// <summary>
    /// Reads the app requests sent to this user: new challenges, and replies to the challenges this
    /// user sent. Read requests are deleted, so each one is handled once.
    /// </summary>
    public void UpdateChallenges() {
        FB.API("me/apprequests?fields=id,from,data,created_time", HttpMethod.GET, OnAppRequests);
    }

    private void OnAppRequests(IGraphResult result) {
        if (!Failed(result, "UpdateChallenges")) {
            foreach (IDictionary<string, object> request in Data(result)) {
                ReadChallenge(request);
                // Each request is deleted after it has been read, so the next update will not read
                // it again; a failed delete is only logged.
                FB.API((string)request["id"], HttpMethod.DELETE, deleted => Failed(deleted, "UpdateChallenges"));
            }
        }

        // The expired challenges are pruned and saved even when the read failed.
        DM.SentChallenges.RemoveAll(c => c.HasExpired());
        DM.ReceivedChallenges.RemoveAll(c => c.HasExpired());
        Save();
        OnLoadChallenges();
    }

    private void ReadChallenge(IDictionary<string, object> request) {
        ChallengeDataModel data = new ChallengeDataModel();
        data.LoadDataModel((string)request["data"]);

        // A request with no replyID is a new challenge from a friend; one with a replyID answers a
        // challenge this user sent, under the id built in OnChallengeSent.
        if (string.IsNullOrEmpty(data.replyID)) {
            IDictionary<string, object> from = (IDictionary<string, object>)request["from"];
            ChallengeModel challenge = new ChallengeModel();
            challenge.id = (string)request["id"];
            challenge.challenger = false;
            challenge.timeStamp = (string)request["created_time"];
            challenge.opponentID = (string)from["id"];
            challenge.opponentName = (string)from["name"];
            challenge.opponentPicture = PictureUrl(from);
            challenge.opponentScore = data.score;
            challenge.games = data.games;
            // Contains compares with ChallengeModel's Equals.
            if (!DM.ReceivedChallenges.Contains(challenge)) {
                DM.ReceivedChallenges.Add(challenge);
            }
        } else {
            ChallengeModel sent = DM.SentChallenges.Find(c => c.id == data.replyID);
            // A reply to a sent challenge that is no longer listed, such as one pruned as expired,
            // is dropped.
            if (sent != null) {
                sent.opponentScore = data.replyScore;
                DM.SentChallenges.Remove(sent);
                DM.CompletedChallenges.Add(sent);
            }
        }
    }

    /// <summary>
    /// Answers a received challenge with the score just played (challenge.score) and moves it to the
    /// completed ones.
    /// </summary>
    public void RegisterChallengeReply(ChallengeModel challenge) {
        ChallengeDataModel data = new ChallengeDataModel();
        data.replyScore = challenge.score;
        // replyID is the received challenge's id, "<request id>_<this user's id>", which matches
        // the id the challenger stored when sending.
        data.replyID = challenge.id;
        // Only the opponent receives the reply.
        FB.AppRequest(string.Format(ReplyMessage, challenge.score), new[] { challenge.opponentID }, null, null, null,
            data.StoreDataModel(), ChallengeTitle, request => Failed(request, "RegisterChallengeReply"));

        // The challenge moves to the completed ones at once, without waiting for the request's
        // result.
        DM.ReceivedChallenges.Remove(challenge);
        DM.CompletedChallenges.Add(challenge);
        Track(AnalyticsManager.CHALLENGE_ACCEPT, AnalyticsManager.CHANNEL_FACEBOOK);
        Save();
    }

    #endregion

    #region Leaderboard

    public void UpdateFacebookScore(int score) {
        // Without a Facebook login nothing is posted.
        if (!FB.IsLoggedIn) {
            return;
        }
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("score", score.ToString());
        FB.API("me/scores", HttpMethod.POST, posted => Failed(posted, "UpdateFacebookScore"), form);
    }

    /// <summary>
    /// Reads the scores of the user and the friends, best first, into the friends leaderboard.
    /// </summary>
    public void UpdateFacebookLeaderboard() {
        if (!FB.IsLoggedIn) {
            return;
        }
        // The app's scores edge returns the scores of the user and their friends.
        FB.API(FB.AppId + "/scores?fields=score,user", HttpMethod.GET, OnScores);
    }

    private void OnScores(IGraphResult result) {
        if (Failed(result, "UpdateFacebookLeaderboard")) {
            return;
        }
        List<ScoreModel> scores = new List<ScoreModel>();
        // The entries are sorted best first, and the rank comes from the position, so the third
        // entry gets "#3"; equal scores get consecutive ranks.
        foreach (IDictionary<string, object> entry in Data(result).OrderByDescending(e => Convert.ToInt64(e["score"]))) {
            IDictionary<string, object> user = (IDictionary<string, object>)entry["user"];
            ScoreModel score = new ScoreModel();
            score.rank = string.Format("#{0}", scores.Count + 1);
            score.name = (string)user["name"];
            score.score = Convert.ToInt64(entry["score"]).ToString("N0");
            score.imageUrl = PictureUrl(user);
            scores.Add(score);
        }
        GM.Leaderboards.UpdateFacebookLeaderboard(scores);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// True when the call was cancelled or failed; a failure is logged.
    /// </summary>
    private static bool Failed(IResult result, string call) {
        // An error is checked before cancellation, so a result that has an error gets logged.
        if (!string.IsNullOrEmpty(result.Error)) {
            Debug.LogError("SocialManager." + call + "(): " + result.Error);
            return true;
        }
        return result.Cancelled;
    }

    private static IEnumerable<IDictionary<string, object>> Data(IResult result) {
        // Graph list responses hold their entries under "data".
        return ((IEnumerable<object>)result.ResultDictionary["data"]).Cast<IDictionary<string, object>>();
    }

    private static string PictureUrl(IDictionary<string, object> user) {
        object picture;
        // A user with no picture gets an empty URL.
        if (!user.TryGetValue("picture", out picture)) {
            return string.Empty;
        }
        IDictionary<string, object> data = (IDictionary<string, object>)((IDictionary<string, object>)picture)["data"];
        return (string)data["url"];
    }

    private static string UnixTime(DateTime time) {
        // Seconds since the Unix epoch, with any fraction dropped, so 1970-01-01 00:01:40.9 UTC
        // gives "100".
        return ((long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
    }

    private void Track(string action, string channel) {
        // Every social action is tracked with its channel under the key "social.channel".
        GM.Analytics.TrackAction(action, new Dictionary<string, object> { { "social.channel", channel } });
    }

    private void Save() {
        // DataManager writes out all of DM's data, not just the part that changed here.
        Singleton<DataManager>.Instance.Save();
    }

    #endregion
}
