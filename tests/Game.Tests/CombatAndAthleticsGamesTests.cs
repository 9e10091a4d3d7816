using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Attack = Fencing.Attack;

/// <summary>
/// The fighting games: fencing's swipes against the opponent's attacks, judo's traced shapes.
/// </summary>
public class CombatAndAthleticsGamesTests : SceneTest {
    private const int Judo = 17;
    private const int Fencing = 23;

    [Fact]
    public void FencingIgnoresTheRightSwipeAfterAWrongOneAndScoresOneInTheAttacksFirstFrame() {
        StartTraining(Fencing);
        IGame game = GM.GetGame(Fencing);
        var center = new Vector2(960, 540);

        RunUntilOpponent(game, "Attack");
        Program.Touch(center, center + Swipe(CurrentAttack(game) == Attack.Middle ? Attack.High : Attack.Middle), 10 / 60f);
        Program.Touch(center, center + Swipe(CurrentAttack(game)), 10 / 60f);
        RunUntilOpponent(game, "Idle");
        Assert.Equal(0, game.GetScore());

        // the finger is down before the attack and reaches its swipe in the attack's first frame
        Engine.SetTouch(0, center, true);
        RunUntilOpponent(game, "PrepareAttack");
        Engine.SetTouch(0, center + Swipe(CurrentAttack(game)), true);
        Program.Run(1 / 60f);
        Engine.SetTouch(0, center + Swipe(CurrentAttack(game)), false);
        Program.Run(2 / 60f);
        Assert.True(game.GetScore() > 0 && game.GetScore() < 1500, "score " + game.GetScore());
    }

    private static Attack CurrentAttack(IGame game) {
        return GameScene.Get<Attack>(game, "_currentAttack");
    }

    // high attacks are met by a swipe up, middle ones to the right, low ones down
    private static Vector2 Swipe(Attack attack) {
        return attack == Attack.High ? new Vector2(0, 300) : attack == Attack.Middle ? new Vector2(300, 0) : new Vector2(0, -300);
    }

    private static void RunUntilOpponent(IGame game, string state) {
        for (int frame = 0; frame < 60 * 20 && GameScene.Get<object>(game, "_opponentState").ToString() != state; frame++) {
            Program.Run(1 / 60f);
        }
        Assert.Equal(state, GameScene.Get<object>(game, "_opponentState").ToString());
    }

    [Fact]
    public void JudoRoundFailedOnAWrongDotStaysFailedWhenTheFingerSlidesBackOntoATracedDot() {
        StartTraining(Judo);
        IGame game = GM.GetGame(Judo);
        for (int frame = 0; frame < 60 * 20 && GameScene.Get<bool>(game, "_patternHasToBeShown"); frame++) {
            Program.Run(1 / 60f);
        }
        int[] shape = GameScene.Get<int[]>(game, "_sequence");
        int wrong = Enumerable.Range(0, 9).First(dot => !shape.Contains(dot));
        JudoGridHandler[] sprites = Dots("JudoGridButtons"), colliders = Dots("JudoGridColliders");
        var data = new PointerEventData(EventSystem.current);

        // the dots' hit areas take the trace; the wider dot sprites under them take the finger
        // passing their edges
        colliders[shape[0]].OnPointerDown(data);
        Program.Run(0.1f);
        sprites[wrong].OnPointerEnter(data);
        Program.Run(0.1f);
        sprites[shape[0]].OnPointerEnter(data);
        Program.Run(0.1f);
        foreach (int dot in shape.Skip(1)) {
            colliders[dot].OnPointerEnter(data);
            Program.Run(0.1f);
        }
        colliders[shape[0]].OnPointerUp(data);
        Program.Run(1);

        Assert.True(GameScene.Get<bool>(game, "_isGameBetweenStages"));
        Assert.True(game.GetScore() < 250, "score " + game.GetScore()); // below a round's success
    }

    // the grid's dots by their index
    private static JudoGridHandler[] Dots(string tag) {
        return GameObject.FindGameObjectsWithTag(tag).OrderBy(dot => int.Parse(dot.name)).Select(dot => dot.GetComponent<JudoGridHandler>()).ToArray();
    }
}
