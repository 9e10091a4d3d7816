/// <summary>
/// Drives the judo avatar animations. SetGameState selects the judo game on the avatar. The throw
/// and get-thrown methods set opposite aux values and fire the aux trigger, so one avatar can throw
/// while the other is thrown.
/// </summary>
public class JudoAnimatorController : GameAnimatorController
{
    private const int JUDO_GAME_TRIGGER = 15;
    private const int PLAY_FINAL_THROW = 10;
    private const int PLAY_FINAL_GETTHROWN = -10;
    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(JUDO_GAME_TRIGGER);
    }

    public void PlayThrowSequence()
    {
        _avatarController.SetAux(PLAY_FINAL_THROW);
        _avatarController.SetAuxTrigger();
    }

    public void PlayGetThrownSequence()
    {
        _avatarController.SetAux(PLAY_FINAL_GETTHROWN);
        _avatarController.SetAuxTrigger();
    }
}
