using System;
using System.Linq;
using Xunit;

/// <summary>
/// Players on this machine meet through the Facebook stand-in's shared graph; each Start is one
/// player opening the game.
/// </summary>
public class SocialManagerTests : SceneTest {
    [Fact]
    public void AChallengeIsReceivedAnsweredAndCompletedWithBothScores() {
        Start("bob");
        GM.Social.ConnectFB();
        Start("alice");
        GM.Social.ConnectFB();
        GM.CompeteMode.RegisterScore(950, 0, 3);
        GM.Social.CreateChallenge();
        Assert.Equal("bob", Assert.Single(DM.SentChallenges).opponentName);

        Start("bob");
        // the login saved by the first start comes back
        Assert.True(GM.Social.IsLoggedInFB);
        GM.Social.UpdateChallenges();
        ChallengeModel received = Assert.Single(DM.ReceivedChallenges);
        Assert.Equal("alice", received.opponentName);
        Assert.Equal(950, received.opponentScore);
        Assert.Equal(GM.CompeteMode.GetCompeteGames(), received.games);
        received.score = 1010;
        GM.Social.RegisterChallengeReply(received);

        Start("alice");
        GM.Social.UpdateChallenges();
        Assert.Empty(DM.SentChallenges);
        ChallengeModel completed = Assert.Single(DM.CompletedChallenges);
        Assert.Equal(950, completed.score);
        Assert.Equal(1010, completed.opponentScore);
    }

    [Fact]
    public void ReadingTheChallengesDropsTheExpiredOnes() {
        Start();
        GM.Social.ConnectFB();
        DM.SentChallenges.Add(new ChallengeModel { id = "old", timeStamp = DateTime.Now.AddDays(-31).ToString("o") });
        DM.SentChallenges.Add(new ChallengeModel { id = "new", timeStamp = DateTime.Now.ToString("o") });
        GM.Social.UpdateChallenges();
        Assert.Equal("new", Assert.Single(DM.SentChallenges).id);
    }

    [Fact]
    public void TheFriendsLeaderboardIsRankedByScore() {
        foreach (var (player, score) in new[] { ("bob", 700), ("carol", 1200), ("alice", 950) }) {
            Start(player);
            GM.Social.ConnectFB();
            GM.Social.UpdateFacebookScore(score);
        }
        GM.Social.UpdateFacebookLeaderboard();

        Assert.Equal(new[] { "#1 carol", "#2 alice", "#3 bob" },
            GM.Leaderboards.GetFacebookLeaderboard().Select(s => s.rank + " " + s.name));
    }
}
