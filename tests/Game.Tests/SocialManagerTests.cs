/*
 * Tests the social features with several players on one machine. Each Start points GAME_DATA_DIR
 * at that player's own save folder while the Facebook and Play Games folders stay shared, so what
 * one player posts is what the next Start reads. Connecting, posting scores and reading challenges
 * are each followed by a short Run so their results reach the data model before the asserts.
 * Challenges, the friends and world leaderboards, sharing a rank, linking Facebook in options and
 * the invite achievement are covered.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Players on this machine meet through the Facebook stand-in's shared graph and the Play Games
/// stand-in's shared leaderboards; each Start is one player opening the game.
/// </summary>
public class SocialManagerTests : SceneTest {
    [Fact]
    public void AChallengeIsSentAfterACompeteRunAnsweredByPlayingItsGamesAndCompletedWithBothScores() {
        // Bob connects first so the challenge alice sends has someone to go to.
        Start("bob");
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        Start("alice");
        GM.Social.ConnectFB();
        SelectCompeteGames(CompeteGames);
        Program.Click("MainMenu.OnPlayGauntlet", 0);
        RunToCompeteScore();
        int aliceScore = GM.CompeteMode.GetScore();
        // Challenging friends after the run sends one challenge, to bob, carrying alice's score.
        Program.Click("CompeteScoreHUD.OnChallengeFriends", 0);
        Program.Run(0.1f);
        Assert.Equal("bob", Assert.Single(DM.SentChallenges).opponentName);

        // the login saved by the first start comes back
        Start("bob");
        // Bob's challenges menu lists the received challenge with alice's name and score.
        Program.Click("MainMenu.OnOpenChallenges", 0);
        Program.Run(1);
        ChallengeModel received = Assert.Single(DM.ReceivedChallenges);
        Assert.Equal("alice", received.opponentName);
        Assert.Equal(aliceScore, received.opponentScore);
        // Replying starts a compete run of the challenge's games, which must come in CompeteGames
        // order, the order alice played.
        Program.Click("PendingChallenge.OnReply", 0);
        Assert.Equal(CompeteGames, RunToCompeteScore());
        int bobScore = GM.CompeteMode.GetScore();

        Start("alice");
        // Alice's update sees bob's answer: the challenge leaves her sent list and is completed
        // with both scores.
        GM.Social.UpdateChallenges();
        Program.Run(0.1f);
        Assert.Empty(DM.SentChallenges);
        ChallengeModel completed = Assert.Single(DM.CompletedChallenges);
        Assert.Equal(aliceScore, completed.score);
        Assert.Equal(bobScore, completed.opponentScore);
    }

    [Fact]
    public void ReadingTheChallengesDropsTheExpiredOnes() {
        Start();
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        // Timestamps are round-trip strings ("o"); a 31-day-old one counts as expired, the current
        // one does not.
        DM.SentChallenges.Add(new ChallengeModel { id = "old", timeStamp = DateTime.Now.AddDays(-31).ToString("o") });
        DM.SentChallenges.Add(new ChallengeModel { id = "new", timeStamp = DateTime.Now.ToString("o") });
        GM.Social.UpdateChallenges();
        Program.Run(0.1f);
        Assert.Equal("new", Assert.Single(DM.SentChallenges).id);
    }

    [Fact]
    public void AChallengeThatExpiresWhileTheMenuIsOpenLeavesOnlyTheEmptyNotice() {
        Start();
        GM.Social.ConnectFB();
        Program.Run(0.1f);
        var challenge = new ChallengeModel { id = "1", opponentName = "bob", timeStamp = DateTime.Now.ToString("o") };
        DM.ReceivedChallenges.Add(challenge);
        Program.Click("MainMenu.OnOpenChallenges", 0);
        Program.Run(1);
        Assert.Contains("bob", Program.Screen());

        // The same object was added to the list, so ageing its timestamp in place is what the
        // menu's refresh sees.
        challenge.timeStamp = DateTime.Now.AddDays(-31).ToString("o");
        GM.UI.GetMenu<ChallengesMenu>().UpdateChallenges();
        Program.Run(0.1f);
        Assert.DoesNotContain("bob", Program.Screen());
        // With its only challenge dropped, the menu shows the empty-state notice.
        Assert.Contains("Your received challenges will appear here.", Program.Screen());
    }

    [Fact]
    public void TheFriendsLeaderboardIsRankedByScore() {
        // Scores are posted out of rank order, so the board must sort them: carol 1200, alice 950,
        // bob 700.
        foreach (var (player, score) in new[] { ("bob", 700), ("carol", 1200), ("alice", 950) }) {
            Start(player);
            GM.Social.ConnectFB();
            Program.Run(0.1f);
            GM.Social.UpdateFacebookScore(score);
            Program.Run(0.1f);
        }
        // Alice, started last, reads the board holding all three players.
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
        // A fresh Start as bob shows the board is read back from the shared folder, carol first.
        Start("bob");
        Program.Click("MainMenu.OnOpenLeaderboards", 0);
        Program.Run(1);
        // Rank, name and formatted score appear on successive indented lines.
        Assert.Contains("#1\n  carol\n  1,200\n  #2\n  bob\n  700\n", Program.Screen());
    }

    [Fact]
    public void AnEmptyWorldLeaderboardSaysSo() {
        Start();
        Program.Click("MainMenu.OnOpenLeaderboards", 0);
        Program.Run(1);
        Assert.Contains("No entries", Program.Screen());
    }

    [Fact]
    public void TheRankIsSharedToFacebookWithTheBestScore() {
        Start();
        GM.Social.ConnectFB();
        // The score is registered before the menu opens, and the share composer must show it
        // formatted.
        GM.Leaderboards.RegisterScore(1200);
        Program.Click("MainMenu.OnOpenLeaderboards", 0);
        Program.Run(1);
        Program.Click("LeaderboardsMenu.OnShare", 0);
        Program.Click("ShareRankModal.OnShareFacebook", 0);
        Program.Run(1);
        // Only the text after the ComposerModal marker is checked, so the score must be in the
        // composer's message.
        Assert.Contains("1,200", Program.Screen().Split("[ComposerModal]")[1]);

        Program.Click("ComposerModal.OnShare", 0);
        Program.Run(0.1f);
        Assert.Contains("\"from\": \"" + DM.Profile.fbID, File.ReadAllText(FacebookFile()));
    }

    [Fact]
    public void TheOptionsLogInToFacebookAndLogOutAfterAYes() {
        Start();
        Program.Click("MainMenu.OnOpenOptions", 0);
        // Linking from options opens the connect modal; connecting stores a token in the options.
        Program.Click("OptionsMenu.OnFacebookLink", 0);
        Program.Click("FacebookConnectModal.OnConnect", 0);
        Program.Run(1);
        Assert.True(GM.Social.IsLoggedInFB);
        Assert.Contains("UNLINK FACEBOOK", Program.Screen());
        Assert.NotNull(DM.Options.FBToken);

        // Unlinking asks first; yes logs out, clears the token and puts the log-in button back.
        Program.Click("OptionsMenu.OnFacebookUnlink", 0);
        Program.Click("ConfirmationModal.Yes", 0);
        Program.Run(1);
        Assert.False(GM.Social.IsLoggedInFB);
        Assert.Contains("FACEBOOK LOG IN", Program.Screen());
        Assert.Null(DM.Options.FBToken);
    }

    [Fact]
    public void InvitingFriendsUnlocksItsAchievementWhichTheMenuCounts() {
        Start();
        Program.Click("MainMenu.OnOpenProfile", 0);
        Program.Run(2);
        // Inviting from the profile unlocks one achievement, so the menu shows 1 over the total.
        Program.Click("ProfileMenu.OnFacebookInvite", 0);
        Program.Run(1);
        Program.Click("ProfileMenu.OnOpenAchievements", 0);
        Program.Run(1);
        Assert.Contains("1 / " + GM.Achievements.GetAllAchievements().Count, Program.Screen());
    }
}
