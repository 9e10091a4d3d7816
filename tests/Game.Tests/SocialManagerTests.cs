using System;
using System.Linq;
using Xunit;

/// <summary>
/// Players on this machine meet through the Facebook stand-in's shared graph and the Play Games
/// stand-in's shared leaderboards; each Start is one player opening the game.
/// </summary>
public class SocialManagerTests : SceneTest {
    [Fact]
    public void AChallengeIsReceivedAnsweredAndCompletedWithBothScores() {
        Start("bob");
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        Start("alice");
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        GM.CompeteMode.RegisterScore(950, 0, 3);
        GM.Social.CreateChallenge();
        Program.Run(0.1f);
        Assert.Equal("bob", Assert.Single(DM.SentChallenges).opponentName);

        Start("bob");
        // the login saved by the first start comes back
        Assert.True(GM.Social.IsLoggedInFB);
        GM.Social.UpdateChallenges();
        Program.Run(0.1f);
        ChallengeModel received = Assert.Single(DM.ReceivedChallenges);
        Assert.Equal("alice", received.opponentName);
        Assert.Equal(950, received.opponentScore);
        Assert.Equal(GM.CompeteMode.GetCompeteGames(), received.games);
        received.score = 1010;
        GM.Social.RegisterChallengeReply(received);
        Program.Run(0.1f);

        Start("alice");
        GM.Social.UpdateChallenges();
        Program.Run(0.1f);
        Assert.Empty(DM.SentChallenges);
        ChallengeModel completed = Assert.Single(DM.CompletedChallenges);
        Assert.Equal(950, completed.score);
        Assert.Equal(1010, completed.opponentScore);
    }

    [Fact]
    public void ReadingTheChallengesDropsTheExpiredOnes() {
        Start();
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        DM.SentChallenges.Add(new ChallengeModel { id = "old", timeStamp = DateTime.Now.AddDays(-31).ToString("o") });
        DM.SentChallenges.Add(new ChallengeModel { id = "new", timeStamp = DateTime.Now.ToString("o") });
        GM.Social.UpdateChallenges();
        Program.Run(0.1f);
        Assert.Equal("new", Assert.Single(DM.SentChallenges).id);
    }

    [Fact]
    public void TheFriendsLeaderboardIsRankedByScore() {
        foreach (var (player, score) in new[] { ("bob", 700), ("carol", 1200), ("alice", 950) }) {
            Start(player);
            GM.Social.ConnectFB();
            Program.Run(0.1f);
            GM.Social.UpdateFacebookScore(score);
            Program.Run(0.1f);
        }
        GM.Social.UpdateFacebookLeaderboard();
        Program.Run(0.1f);

        Assert.Equal(new[] { "#1 carol", "#2 alice", "#3 bob" },
            GM.Leaderboards.GetFacebookLeaderboard().Select(s => s.rank + " " + s.name));
    }

    [Fact]
    public void TheWorldLeaderboardShowsThePlayersOfThisMachineBestFirstAfterARestart() {
        foreach (var (player, score) in new[] { ("bob", 700), ("carol", 1200) }) {
            Start(player);
            GM.Leaderboards.RegisterScore(score);
            Program.Run(0.1f);
        }
        Start("bob");
        Program.Click("MainMenu.OnOpenLeaderboards", 0);
        Program.Run(1);
        Assert.Contains("#1\n  carol\n  1,200\n  #2\n  bob\n  700\n", Program.Screen());
    }
}
