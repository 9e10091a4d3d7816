/*
 * Shared timed swipe step. InitState slows time to a tenth, picks a random target direction, shows
 * the prompt and subscribes to swipes. The first swipe, or a timeout after 2 s of unscaled time,
 * restores normal time and fixes _score. FinishState unsubscribes and always resets timeScale,
 * even when a subclass ends the phase before any swipe.
 */
using UnityEngine;

public abstract class PoleVaultTimedPlayPhase : PoleVaultPlayPhase {
    private const float PERFECT_TIMING_CIRCLE_SIZE = 0.666f;
    private const float MAX_WAIT_FOR_INPUT_TIME = 2.0f;

    private const float BULLET_TIME_FACTOR = 0.1f;

    protected float _score = 0.0f;

    Swipe _swipeHUD;
    Direction _swipeTargetDir;
    bool _gestureCompleted;
    float _timeLeftForInput;

    public PoleVaultTimedPlayPhase(PoleVault gameState, float cameraXSpeed) : base(gameState) {
        _gestureCompleted = false;
        _swipeHUD = _poleVaultGameState.UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
    }

	public override void InitState(){
		_swipeHUD.Init();
        _timeLeftForInput = MAX_WAIT_FOR_INPUT_TIME;

		_poleVaultGameState.SetEnableSwipeRecognition(true);
		_poleVaultGameState.OnSwipe += OnSwipe;

        // The random upper bound is exclusive, so the Count sentinel is never chosen as a target.
        _swipeTargetDir = (Direction)UnityEngine.Random.Range(0, (int)Direction.Count);
		EnterBulletTime(_swipeTargetDir);
	}

	public override bool UpdateState()
	{
        if (_gestureCompleted)
            return true;

        // Each update before the gesture consumes deltaTime / 0.1, which is the unscaled time.
        // Once time is back to normal, UpdateState returns before reaching this timer.
        if (UpdateSwipeTimer()){
            ExitBulletTime();
            _score = 0.0f;
            return true;
		}
		return false;
	}

	public override void FinishState()
	{
		_poleVaultGameState.OnSwipe -= OnSwipe;
		_poleVaultGameState.SetEnableSwipeRecognition(false);

		Time.timeScale = 1.0f;
	}


	private void OnSwipe(TKSwipeRecognizer swipe) {
        if (_gestureCompleted)
            return;

        Direction swipDir;
        switch (swipe.completedSwipeDirection) {
            case TKSwipeDirection.Left:
                swipDir = Direction.Left;
                break;
            case TKSwipeDirection.Right:
                swipDir = Direction.Right;
                break;
            case TKSwipeDirection.Down:
                swipDir = Direction.Down;
                break;
            case TKSwipeDirection.Up:
                swipDir = Direction.Up;
                break;
            default:
                Debug.LogWarning("Couldn't determine swipe direction");
                // An unknown direction maps to Count, which never equals the target, so it scores
                // zero.
                swipDir = Direction.Count;
                break;
        }

        ExitBulletTime();

        if (swipDir == _swipeTargetDir) {
            // The score peaks at 2.0 when the remaining-time fraction t is 0.666, about 1.33 s
            // left. At t = 1 it is about 0.88, and at t = 0.5 it is about 1.72. Below t ≈ 0.219,
            // roughly 0.44 s left, the value goes negative and is clamped to 0.
            _score = -10.0f * Mathf.Pow(this.NormalisedTimeLeftForInput - PERFECT_TIMING_CIRCLE_SIZE, 2) + 2.0f;
            if (_score < 0.0f) {
                _score = 0.0f;
            }
        }
        else {
            _score = 0.0f;
        }

	}

    private bool UpdateSwipeTimer() {
        _timeLeftForInput -= Time.deltaTime / BULLET_TIME_FACTOR;
        if (_timeLeftForInput < 0.0f) {
            _timeLeftForInput = 0.0f;
        }

        return _timeLeftForInput == 0.0f;
	}

    protected void EnterBulletTime(Direction dir) {
        Time.timeScale = BULLET_TIME_FACTOR;

        _swipeHUD.Show(dir);
        _swipeHUD.SetTimeout(MAX_WAIT_FOR_INPUT_TIME);

        AudioController.Stop("Shared_RunLoop1");
	}

    private void ExitBulletTime() {
		Time.timeScale = 1;

        _swipeHUD.Finish();
       
		_gestureCompleted = true;
	}

    public float NormalisedTimeLeftForInput { get { return _timeLeftForInput / MAX_WAIT_FOR_INPUT_TIME; } }
}
