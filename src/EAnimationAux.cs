/// <summary>
/// Values of the avatar Animator's "Aux" parameter in the 100m sprint: 1 and 2 are the countdown
/// poses, 5 the losing pose, 7 and 8 the podium poses.
/// </summary>
public enum EAnimationAux
{
    Run = 3,
    Cross1 = 4,
    Victory = 6
}
