using UnityEngine;
using Xunit;

/// <summary>
/// Games that run on animation curves (hurdling) and on two fingers at once (rowing).
/// </summary>
public class CurveAndTouchGamesTests : SceneTest {
    private const int Rowing = 4;
    private const int Hurdling = 7;

    [Fact]
    public void HurdlingEndsAtTheLineAndWellTimedJumpsScoreWhereHurdlesNotJumpedFall() {
        StartTraining(Hurdling);
        Assert.True(PlayHurdling(true) > 1000);
        Program.Click("ScoreHUD.OnRetry", 0);
        Program.Run(1);
        Assert.Equal(0, PlayHurdling(false));
    }

    [Fact]
    public void RowingStrokesOfTwoFingersAtOnceScoreMoreThanWeakOnesAndEachRoundStartsClean() {
        StartTraining(Rowing);
        float strong = PlayRowing(20, 650); // the round ends mid-stroke
        Program.Click("ScoreHUD.OnRetry", 0);
        float weak = PlayRowing(3, 200);
        Program.Click("ScoreHUD.OnRetry", 0);
        Assert.Equal(weak, PlayRowing(3, 200)); // as after a round that ends at rest
        Assert.True(strong > weak);
    }

    // the score after that many strokes from the start: both thumbs drag down that far at once,
    // one on each half
    private float PlayRowing(int strokes, float length) {
        while (!GM.UI.GetHUD<RowingHUD>().IsActive) {
            Program.Run(1 / 60f);
        }
        for (int i = 0; i < strokes; i++) {
            Program.Touch(new[] { new Vector2(480, 900), new Vector2(1440, 900) }, new[] { new Vector2(480, 900 - length), new Vector2(1440, 900 - length) }, 10 / 60f);
            Program.Run(0.3f);
        }
        Program.Run(20);
        Assert.Contains("[ScoreHUD]", Program.Screen());
        return GM.GetGame(Rowing).GetScore();
    }

    // the score; with jumps, a tap 0.28 s before each hurdle (the jump comes as the finger lifts)
    private float PlayHurdling(bool jump) {
        IGame game = GM.GetGame(Hurdling);
        PlayerModel runner = GameScene.Get<PlayerModel>(game, "_model");
        Transform[] hurdles = System.Array.ConvertAll(GameScene.Get<HurdleDropper[]>(game, "_playerHurdles"), h => h.transform);
        int next = 0;
        for (int frame = 0; frame < 60 * 30 && !GM.UI.GetHUD<ScoreHUD>().IsActive; frame++) {
            if (jump && next < hurdles.Length && hurdles[next].position.x - runner.transform.position.x <= 0.28f * runner._movement.speed.x) {
                Program.Touch(new Vector2(960, 540), new Vector2(960, 540), 3 / 60f);
                next++;
            }
            Program.Run(1 / 60f);
        }
        Assert.Contains("[ScoreHUD]", Program.Screen());
        Assert.True(runner.transform.localPosition.x >= GameScene.Get<Transform>(game, "_goal").localPosition.x);
        return game.GetScore();
    }
}
