/*
 * Keeps a world leaderboard loaded from the platform social service and a Facebook leaderboard
 * supplied from outside, and raises an event whenever either list is replaced. RegisterScore
 * raises the stored profile high score and sends new records to the Facebook side, then reports
 * every score to the platform leaderboard. LoadLeaderboard fetches scores and then the matching
 * user profiles, and rebuilds the shared world list in place. It then hands GPGSCallback to
 * TaskDispatcher, which raises the update event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;

public class LeaderboardsManager : UnitBehaviour
{
    private const int MAX_LEADERBOARDS = 10;
    private readonly List<ScoreModel> _worldScores = new List<ScoreModel>();
    /// <summary>
    /// Stays null until UpdateFacebookLeaderboard is first called, so GetFacebookLeaderboard can
    /// return null.
    /// </summary>
    private List<ScoreModel> _facebookScores;

    #region Events

    public event Action WorldLeaderboardUpdated;

    protected void OnWorldLeaderboardUpdated()
    {
        if (WorldLeaderboardUpdated != null)
        {
            WorldLeaderboardUpdated();
        }
    }

    public event Action FacebookLeaderboardUpdated;

    protected void OnFacebookLeaderboardUpdated()
    {
        if (FacebookLeaderboardUpdated != null)
        {
            FacebookLeaderboardUpdated();
        }
    }

    #endregion

    public void Initialize()
    {
        LoadLeaderboard();
    }

    /// <summary>
    /// Facebook only hears about scores that beat the stored high score. The platform leaderboard
    /// gets every score, but only while the local user is signed in.
    /// </summary>
    public void RegisterScore(int score)
    {
        if (DM.Profile.highScore < score)
        {
            DM.Profile.highScore = score;
            GM.Social.UpdateFacebookScore(score);
        }
        Score(score);
    }

    public void UpdateFacebookLeaderboard(List<ScoreModel> scores)
    {
        _facebookScores = scores;
        OnFacebookLeaderboardUpdated();
    }

    public List<ScoreModel> GetFacebookLeaderboard()
    {
        return _facebookScores;
    }

    public List<ScoreModel> GetWorldLeaderboard()
    {
        // Returns the live list itself, so callers see it emptied during a reload and by
        // FreeWorldLeaderboard.
        return _worldScores;
    }

    public void FreeWorldLeaderboard()
    {
        for (int i = 0; i < _worldScores.Count; i++)
        {
            if (_worldScores[i].image != null)
            {
                // Images are destroyed before the list is cleared, since afterwards nothing here
                // holds them. Unloading and collecting then reclaim the freed memory.
                Object.Destroy(_worldScores[i].image);
                _worldScores[i].image = null;
            }
        }
        _worldScores.Clear();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }


    #region Score

    private void Score(int score)
    {
        if (Social.localUser.authenticated) {
            Social.ReportScore(score, LM.leaderboards.gpgsID, r => {
                Debug.Log(r);
            });
        }
    }

    #endregion

    #region LoadLeaderboardGC / GPGS

    public void LoadLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            string leaderboardId = LM.leaderboards.gpgsID;
            Social.LoadScores(leaderboardId, result =>
            {
                Debug.Log(result);
                string[] playerIds = new string[result.Length];
                // Cleared as soon as scores arrive, before profiles load, so the list reads empty
                // until the rebuild finishes.
                _worldScores.Clear();
                for (int i = 0; i < result.Length; ++i) {
                    playerIds[i] = result[i].userID;
                }
                Social.LoadUsers(playerIds, profiles => {
                    // A count mismatch drops the whole refresh, leaving the list cleared and firing
                    // no update event; an empty leaderboard updates to an empty list.
                    if (profiles != null && result.Length == profiles.Length) {
                        for (int i = 0; i < profiles.Length; ++i) {
                            ScoreModel score = new ScoreModel();
                            // Profiles are paired with scores by index, and the cast expects the
                            // Play Games profile type.
                            var profile = (GooglePlayGames.PlayGamesUserProfile) profiles[i];
                            score.imageUrl = profile.AvatarURL;
                            score.name = profile.userName;
                            // For example, a value of 12345 with rank 3 becomes score "12,345",
                            // with the separator set by the current culture, and rank "#3".
                            score.score = result[i].value.ToString("N0");
                            score.rank = string.Format("#{0}", result[i].rank);
                            _worldScores.Add(score);
                        }
                        TaskDispatcher.Instance.EnqueueResponse(GPGSCallback, true, null);
                    } else {
                        Debug.LogError("LeaderboardsManager.LoadLeaderboardGC(). Error loading profiles!");
                    }
                });
            });
        }
    }

    private void GPGSCallback(bool success, object param)
    {
        OnWorldLeaderboardUpdated();
    }

    #endregion

}
