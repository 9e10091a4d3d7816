using UnityEngine;
using Xunit;

/// <summary>
/// The games that move a body with forces and end when it reaches a trigger: sailing and canoeing.
/// </summary>
public class PhysicsGamesTests : SceneTest {
    private const int Sailing = 1;
    private const int Canoeing = 26;

    [Fact]
    public void SailingStraightThroughTheGatesBeatsSwervingPastThemAndBothReachTheFinish() {
        Engine.SetAcceleration(new Vector3(0, 0, -1));
        StartTraining(Sailing);
        float straight = PlaySailing(0);
        Program.Click("ScoreHUD.OnContinue", 0);
        Program.Run(1);
        Program.Click("GameButton._button", Sailing);
        float swerving = PlaySailing(0.2f);

        Assert.True(swerving > 0, "the swerving boat passed every gate and reached the finish");
        Assert.True(straight > swerving, straight + " > " + swerving);
    }

    // a swerve of that tilt to the right and back once the race is on, then straight on
    private float PlaySailing(float tilt) {
        Program.Run(8);
        Engine.SetAcceleration(new Vector3(tilt, 0, -1));
        Program.Run(1.5f);
        Engine.SetAcceleration(new Vector3(-tilt, 0, -1));
        Program.Run(1.5f);
        Engine.SetAcceleration(new Vector3(0, 0, -1));
        Program.Run(12);
        Assert.Contains("[ScoreHUD]", Program.Screen());
        Assert.True(((GameBase)GM.GetGame(Sailing)).GetTimeLeft() > 0, "the boat reached the finish before the timeout");
        return GM.GetGame(Sailing).GetScore();
    }

    [Fact]
    public void CanoeingReachesTheGoalDownTheRiverAndScores() {
        StartTraining(Canoeing);
        Program.Run(25);

        Assert.Contains("[ScoreHUD]", Program.Screen());
        Assert.True(((GameBase)GM.GetGame(Canoeing)).GetTimeLeft() > 0, "the canoe reached the goal before the timeout");
        Assert.True(GM.GetGame(Canoeing).GetScore() > 0);
    }
}
