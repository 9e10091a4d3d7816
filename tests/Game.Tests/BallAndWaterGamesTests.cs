using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The ball games and show jumping: what one swipe, swing, shot or release counts for, and where
/// the ball goes.
/// </summary>
public class BallAndWaterGamesTests : SceneTest {
    private const int Soccer = 2;
    private const int ShowJumping = 3;
    private const int Badminton = 21;
    private const int Golf = 22;
    private const int Basketball = 24;

    [Fact]
    public void ShowJumpingCountsEachHurdleOnceHoweverOftenItIsSwipedOver() {
        StartTraining(ShowJumping);
        float once = PlayShowJumping(1);
        Program.Click("ScoreHUD.OnRetry", 0);
        Program.Run(1);
        Assert.Equal(once, PlayShowJumping(2));
    }

    // the score with that many quick swipes up in each hurdle's window, and no taps
    private float PlayShowJumping(int swipes) {
        IGame game = GM.GetGame(ShowJumping);
        while (!GM.UI.GetHUD<ScoreHUD>().IsActive) {
            if (State(game, "_showJumpingState") == "Swipe" && !GameScene.Get<bool>(game, "_wasCurrentSwipeMade")) {
                for (int i = 0; i < swipes; i++) {
                    Program.Touch(new Vector2(960, 300), new Vector2(960, 700), 1 / 60f);
                }
            }
            Program.Run(1 / 60f);
        }
        return game.GetScore();
    }

    [Fact]
    public void BadmintonShuttleFliesToTheOpponentAndALateReleaseIsOneMiss() {
        StartTraining(Badminton);
        IGame game = GM.GetGame(Badminton);
        Transform shuttle = GameScene.Get<Transform>(game, "_ballTransform");
        for (int hit = 0; hit < 4; hit++) {
            Release(game, 0.1f); // judged 0.1 s later, as the shuttle arrives: Perfect
            Assert.Equal("goingToOpponent", State(game, "_ballState"));
            Vector3 arrival = shuttle.position;
            while (State(game, "_ballState") == "goingToOpponent") {
                arrival = shuttle.position;
                Program.Run(1 / 60f);
            }
            Assert.True(Mathf.Abs(arrival.z - GameScene.Get<Transform>(game, "_opponentSmashPoint").position.z) < 0.3f, "arrives at " + arrival.z);
        }
        Assert.Equal(4, GameScene.Get<int>(game, "_scoreComboCounter"));

        Release(game, -0.03f); // just after the shuttle arrived: judged too late
        Program.Run(0.3f);
        Assert.Equal(2, GameScene.Get<int>(game, "_scoreComboCounter"));
    }

    // holds from before the shuttle on its way to the player and lets go when it is that many
    // seconds from its arrival
    private static void Release(IGame game, float before) {
        while (State(game, "_ballState") != "goingToPlayer" || GameScene.Get<float>(game, "_timeOut") > before + 0.3f) {
            Program.Run(1 / 60f);
        }
        Engine.SetTouch(0, new Vector2(960, 540), true);
        while (GameScene.Get<float>(game, "_timeOut") > before) {
            Program.Run(1 / 60f);
        }
        Engine.SetTouch(0, new Vector2(960, 540), false);
        Program.Run(0.15f);
    }

    [Fact]
    public void GolfPlaysTheInHoleSoundOnceForAPerfectSwing() {
        StartTraining(Golf);
        IGame game = GM.GetGame(Golf);
        while (State(game, "_gameState") != "Play") {
            Program.Run(1 / 60f);
        }
        // wind up, aim the bar's mark on its target (as tilting does), strike
        Program.Touch(new Vector2(960, 800), new Vector2(960, 300), 10 / 60f, false);
        var bar = GM.UI.GetHUD<AccuracyBarHUD>();
        GameScene.Get<RectTransform>(bar, "_mark").anchoredPosition = GameScene.Get<RectTransform>(bar, "_target").anchoredPosition;
        Program.Touch(new Vector2(960, 300), new Vector2(960, 1000), 10 / 60f);
        Assert.Equal("GoldPath0", GameScene.Get<Transform[]>(game, "_selectetPath")[0].name);

        while (State(game, "_golfState") != "EndAnimation") {
            Program.Run(1 / 60f);
        }
        Assert.Equal(1, Plays("Golf_InHole"));
    }

    [Fact]
    public void BasketballDragDownHeldTwoSecondsShootsWithNoPower() {
        StartTraining(Basketball);
        IGame game = GM.GetGame(Basketball);
        while (State(game, "_gameState") != "Play") {
            Program.Run(1 / 60f);
        }
        Program.Touch(new Vector2(960, 700), new Vector2(960, 400), 0.2f, false);
        Program.Run(2);
        Engine.SetTouch(0, new Vector2(960, 400), false);
        Program.Run(0.1f);

        Assert.Equal(global::Basketball.BasketballState.Shooting, ((global::Basketball)game)._basketballState);
        Assert.Equal(0, GameScene.Get<float>(game, "_swipeDistanceNormalized"));
    }

    [Fact]
    public void SoccerKeeperWhoLetAKickByCannotDiveBeforeTheNextRunUp() {
        StartTraining(Soccer);
        var game = (global::Soccer)GM.GetGame(Soccer);
        // the kicker reaches the ball (its run-up is an animation the stand-in does not play): the
        // kick; the keeper lets it by and the next kick comes
        while (game._kickState != global::Soccer.KickState.OpponentRunning) {
            Program.Run(1 / 60f);
        }
        GameScene.Get<PlayerModel>(game, "_opponent").Avatar.transform.position = GameScene.Get<Rigidbody>(game, "_ballRigidbody").position;
        while (game._kickState != global::Soccer.KickState.WaitForReset) {
            Program.Run(1 / 60f);
        }
        while (game._kickState != global::Soccer.KickState.OpponentRunning) {
            Program.Run(1 / 60f);
        }

        // the kicker is still far from the ball
        float side = State(game, "_kickDirection") == "Left" ? -1 : 1;
        Program.Touch(new Vector2(960, 540), new Vector2(960 + side * 500, 540), 4 / 60f);
        Assert.Equal("None", State(game, "_swipeDirection"));
        Assert.Equal(0, GameScene.Get<float>(game, "_shotScore"));
    }

    private static string State(object game, string field) {
        return GameScene.Get<object>(game, field).ToString();
    }

    // how many times that sound has been played (each play goes on until it is stopped)
    private static int Plays(string sound) {
        var playing = (IEnumerable)typeof(AudioController).GetField("_playing", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return playing.Cast<object>().Count(a => (string)a.GetType().GetField("audioID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a) == sound);
    }
}
