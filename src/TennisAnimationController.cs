/// <summary>
/// Controla las animaciones del modelo en el juego 'Tenis'
/// </summary>
public class TennisAnimationController : GameAnimatorController {
  private const int TENNIS_ID    = 10;

  /// <summary>
  /// These IDs select animator states through SetAux, so they must match the animator setup.
  /// </summary>
  private const int BACKHAND_ID    = 3;
  private const int FRONTHAND_ID    = 2;
  private const int WIN_ID    = 4;
  private const int LOOSE_ID    = 5;

  public TennisAnimationController() {
  }

  public override void Initialize(AvatarController avatar) {
    base.Initialize(avatar);
    GoTo(0, 0);
  }

  public override void SetGameState() {
    _avatarController.SetGame(TENNIS_ID);
  }
  /// <summary>
  /// Acción para mostrar que el avatar ha devuelto la pelota con el reves de la mano
  /// </summary>
  public void GoToBackHand() {
    // Hits use SetAux followed by the trigger, so the swing plays once. Win and lose only set the
    // state, which then persists.
    SetAux(BACKHAND_ID);
    SetAuxTrigger();
  }
  /// <summary>
  /// Acción para mostrar que el avatar ha devuelto la pelota con el derecho de la mano
  /// </summary>
  public void GoToFrontHand() {
    SetAux(FRONTHAND_ID);
    SetAuxTrigger();
  }
  /// <summary>
  /// El avatar ha ganado
  /// </summary>
  public void GoToWin() {
    SetAux(WIN_ID);
  }
  /// <summary>
  /// El avatar ha perdido
  /// </summary>
  public void GoToLoose() {
    SetAux(LOOSE_ID);
  }
}
