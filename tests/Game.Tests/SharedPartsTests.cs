using UnityEngine;
using Xunit;

/// <summary>
/// The parts the games share, in the scene: gesture chains, followers, player models.
/// </summary>
public class SharedPartsTests : SceneTest {
    [Fact]
    public void GestureChainRepeatsInOneDragAndRetriesFromWhereASegmentFailed() {
        Start();
        // right 2 cm, then up 2 cm (at 160 dpi 2 cm is 126 px); 1 cm off its way fails a segment
        var chain = new InternalGestureRecognizer(new[] {
            new InternalSwipeParameters(InternalSwipe.InternalSwipeDirection.Right, 2, 1),
            new InternalSwipeParameters(InternalSwipe.InternalSwipeDirection.Up, 2, 1)
        });
        chain.IsNeededTouchBetweenGestures = false;
        int completed = 0, failed = 0;
        chain.gestureCompleteEvent += c => completed++;
        chain.gestureFailedEvent += c => failed++;

        // one finger: twice right and up, then right and back left (up fails), then right and up
        Drag(new Vector2(300, 200), new Vector2(150, 0), new Vector2(0, 150), new Vector2(150, 0), new Vector2(0, 150),
            new Vector2(150, 0), new Vector2(-90, 0), new Vector2(150, 0), new Vector2(0, 150));

        Assert.Equal(3, completed);
        Assert.Equal(1, failed);
    }

    [Fact]
    public void SmoothFollowerKeepsItsStartingAngleOnItsRotationAxesOnly() {
        Start();
        var follower = Engine.Build("Camera", typeof(SmoothFollowObject)).GetComponent<SmoothFollowObject>();
        var target = new GameObject("Head").transform;
        target.position = new Vector3(0, 0, 10);
        follower.transform.rotation = Quaternion.Euler(30, 20, 0); // looking down and to the side

        follower.SetFollowObject(target);
        follower.StartFollowing(true, true);

        // the offset turns the way to the target onto the forward, both without their height
        Vector3 forward = follower.transform.forward;
        forward.Scale(follower.rotationAxis);
        Vector3 turned = (follower._rotationOffset * target.position).normalized;
        Assert.True((forward.normalized - turned).magnitude < 1e-4f, "expected " + forward.normalized + ", got " + turned);
    }

    [Fact]
    public void FollowerWithoutTargetAndModelsWithoutControllerRunQuietly() {
        Start();
        // as the swimmer's splash before its swim: a follower with no target yet
        new GameObject("Splash").AddComponent<FollowObject>();
        Engine.Build("Rider", typeof(PlayerModelCycling));
        Engine.Build("Swimmer", typeof(PlayerModelSwimming));

        Program.Run(0.5f);

        Assert.DoesNotContain("[Exception]", Log.ToString());
    }

    // one finger down at the start, along each leg in 10 frames; it stays down
    private static void Drag(Vector2 start, params Vector2[] legs) {
        foreach (Vector2 leg in legs) {
            Program.Touch(start, start + leg, 10 / 60f, false);
            start += leg;
        }
    }
}
