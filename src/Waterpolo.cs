/*
 * Runs a water polo shooting minigame of three shots against a defending opponent. Taps raise a
 * power value that keeps decaying. Once it holds at MIN_SHOOT_POWER, an upward swipe starts the
 * shot animation, and the ball is released halfway through. Whether the shot scores depends on
 * where the opponent is in its defend animation at release. Each shot adds points that fall as
 * more time passes in that attempt. The opponent alternates between idle and defend on timers that
 * advance only while the player charges. The game ends after the third shot or when time runs out.
 */
using UnityEngine;
using DG.Tweening;

public class Waterpolo : GameBase
{
    private enum OpponentState
    {
        idle,
        defend,
        win,
        loose
    }

    private enum PlayerState
    {
        idle,
        charge,
        finishCharge,
        startShooting,
        shooting,
        reset,
        win,
        loose
    }

    private PlayerState _playerState;
    private OpponentState _opponentState;

    [SerializeField]
    private PlayerModel _opponent;

    [SerializeField]
    private Transform _ballTransform;

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private ParticleSystem _splashParticles;


    private WaterpoloAnimationController _playerAnimation;
    private WaterpoloAnimationController _opponentAnimator;

    private TKTapRecognizer _tapRecognizer;
    private TKSwipeRecognizer _swipeRecognizer;

    //UI 
    private WaterPoloBarHUD _powerBar;
    private Tap _tapHUD;
    private Swipe _swipeHUD;
    private ResultTextHUD _resultHUD;

    private float _power;

	private AudioObject _playerLoopSfx;
	private AudioObject _opponentLoopSfx;

	/// <summary>
	/// Power decays at 0.25 per second while each tap adds 0.07, so roughly more than 3.6 taps per
	/// second are needed for power to rise.
	/// </summary>
	private const float POWERBAR_DECREASE = 0.25f;
    private const float POWERBAR_GAIN = 0.07f;
    private const float OPPONENT_IDLE_TIME = 1.0f;
    private const float OPPONENT_FIRST_IDLE_TIME = 1.5f;
    private const float FIXED_DEFEND_TIME = 1.0f;
    private const float MIN_DEFEND_TIME = 0.0f;
    private const float MAX_DEFEND_TIME = 0.5f;
    private const float MIN_SHOOT_POWER = 0.8f;
    /// <summary>
    /// Player height is blended between these two values by power, so a fuller bar lifts the player
    /// out of the water.
    /// </summary>
    private const float PLAYER_MIN_HEIGHT = 0.84f;
    private const float PLAYER_MAX_HEIGHT = 1.12f;
    private const float WATER_HEIGHT = 1.12f;
    /// <summary>
    /// Fraction of one defend loop during which a shot is blocked; shots outside this window score.
    /// </summary>
    private const float DEFEND_ANIM_START = 0.47f;
    private const float DEFEND_ANIM_END = 0.66f;
    private const float FAIL_SCORE_MULTIPLIER = 1.35f;
    private const float WIN_SCORE_MULTIPLIER = 2.7f;
    private const float RESET_POWERBAR_SPEED = 4f;

    private float _opponentTimer;
    private float _defendTime;

    private bool _canSwipe;

	private GameObject _ropeObject;


    private Vector3 _ballEndPosition;

    private float _score;

    /// <summary>
    /// Seconds spent on the current shot, from entering charge until the ball arrives; it sets that
    /// shot's points.
    /// </summary>
    private float _playerTime;

    private Vector3 _splashParticlesInitialPosition = new Vector3(0,0,0);

    private int _nShots;

    private bool _fail;

    public override string GetName()
    {
        return LM.game.waterpolo.title;
    }

    public override string GetTutorial()
    {
        return LM.game.waterpolo.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.waterpolo.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[] { typeof(TapVerticalBarTutorialHUD), typeof(SwipeUpTutorialHUD) };
    }

    public override void InitState()
    {
        base.InitState();

        GM.LoadEnviroment(Enviroments.SwimmingPool, _environment);
		
		// The pool's rope object is turned off for this game and turned back on in FinishState.
		_ropeObject = GameObject.FindGameObjectWithTag("SwimmingRope");
		Debug.Log((_ropeObject == null).ToString());
		if(_ropeObject != null){
			_ropeObject.SetActive(false);
		}
		
		LoadAvatars();
		
        RegisterRecognizers();

        _powerBar = UI.GetHUD<WaterPoloBarHUD>();
        _powerBar.Init();
        _powerBar.Hide();
        _powerBar.SetTargetPosition(MIN_SHOOT_POWER);
        _powerBar.UpdateBar(0);

        AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);

		_power = 0;
        _tapHUD = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
        _tapHUD.Init();
        _tapHUD.Hide();
        _swipeHUD = UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
        _swipeHUD.SetDirection(Direction.Up);

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();

        _opponentTimer = 0;
        _playerTime = 0;
        _nShots = 0;
        _score = 0;

        CountDown();

        // Power is 0 here, so the player starts at PLAYER_MIN_HEIGHT.
        SetPlayerheight();
        PlayWaterLoop(false);
        PlayWaterLoop(true);
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            // The opponent is updated first, so its timer reacts to the player state from the
            // previous frame.
            UpdateOpponent();
            UpdatePlayer();

            if (GetTimeLeft() <= 0)
            {
                FinishGame();
            }
        }
        return base.UpdateState();
    }
	
    public override void FinishState()
    {
        if (_ropeObject != null) _ropeObject.SetActive(true);
		// Moves the ball back under this object, because it may still be attached to the avatar's
		// hand bone.
		_ballTransform.SetParent(transform);
		_power = 0;
        base.FinishState();
    }

    public override float GetScore()
    {
        return _score;
    }

    protected override void FinishGame()
    {
        _swipeHUD.Finish();
        _swipeHUD.Hide();
        _tapHUD.Finish();
        _tapHUD.Hide();
        _powerBar.Hide();
        _resultHUD.Hide();

        if (HasWon())
        {
            _playerAnimation.GoToWin();
            _opponentAnimator.GoToLoose();
        }
        else
        {
            _playerAnimation.GoToLoose();
            _opponentAnimator.GoToWin();
        }

        base.FinishGame();
    }

    protected override void StartGame()
    {
        base.StartGame();
        SetPlayerState(PlayerState.charge);
        SetOpponentState(OpponentState.idle);
    }

    private void LoadAvatars()
    {
        GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);

        _playerAnimation = new WaterpoloAnimationController();
        _opponentAnimator = new WaterpoloAnimationController();

        _playerAnimation.Initialize(_model.Avatar);
        _opponentAnimator.Initialize(_opponent.Avatar);

        _playerAnimation.GoToIdle(false);
        _opponentAnimator.GoToIdle(true);

        ResetBall();
    }

    private void ResetBall()
    {
        _model.Avatar.Attach(_ballTransform, Bones.RightHand, false);
        // Offset that places the ball in the right hand bone's local space.
        _ballTransform.localPosition = new Vector3(0.039f, -0.098f, -0.031f);
    }

    private void UpdatePlayer()
    {
        if (_playerState == PlayerState.charge)
        {
            _powerBar.UpdateBar(_power);
            _tapHUD.Show();

            SetPlayerheight();
            // The charge pose stops at MIN_SHOOT_POWER, so extra power past the threshold does not
            // change the pose.
            _playerAnimation.PlayCharge(Mathf.Clamp(_power, 0, MIN_SHOOT_POWER));
            _playerAnimation.SetLegsSpeed(1 + _power);
            _power -= Time.deltaTime * POWERBAR_DECREASE;
            _power = Mathf.Clamp(_power, 0, 1);

            //Show Swipe Gesture When Player Reached Minimum Power
            if (!_canSwipe && _power >= MIN_SHOOT_POWER)
            {
                _swipeHUD.SetTimeout(99999);
                _swipeHUD.Show();
                _tapHUD.Hide();
            }
            else if (!_canSwipe)
            {
                _tapHUD.Show();
                if (_swipeHUD.IsShowing())
                {
                    _swipeHUD.Hide(false); // Hides the swipe object if the player could not swipe on time
                }
            }

            else
            {
                _tapHUD.Hide(); //Hides the tap gesture when the player is able to swipe
            }

            _playerTime += Time.deltaTime;
            // Recomputed each frame after the prompts; OnSwipe checks this value, so a swipe
            // counts only while power stays at or above the threshold.
            _canSwipe = _power >= MIN_SHOOT_POWER;
        }
        else if (_playerState == PlayerState.finishCharge)
        {
            AnimatorStateInfo info = _playerAnimation.GetAnimationState();

            // The shot animation starts only after the charge clip has fully played.
            if (info.normalizedTime >= 1)
            {
                SetPlayerState(PlayerState.startShooting);
            }
            _playerTime += Time.deltaTime;
        }
        else if (_playerState == PlayerState.startShooting)
        {
            AnimatorStateInfo info = _playerAnimation.GetAnimationState();

            // The ball leaves halfway through the shoot clip.
            if (info.normalizedTime >= 0.5f)
            {
                SetPlayerState(PlayerState.shooting);
            }

            _playerTime += Time.deltaTime;
        }
        else if (_playerState == PlayerState.shooting)
        {
            // The ball is tweened over 0.4 s. Arrival is detected within a distance of about 0.32
            // (squared distance 0.1), and then the ball bounces on to a second point.
            float distSqr = (_ballEndPosition - _ballTransform.position).sqrMagnitude;

            if (distSqr < 0.1f)
            {
                if (_fail)
                {
                    _ballEndPosition = new Vector3(16, WATER_HEIGHT, (Random.Range(0, 1f) > 0.5f ? 1 : -1) * Random.Range(0.9f, 1.4f));
                    _ballTransform.DOMove(_ballEndPosition, 0.4f);
                }
                else
                {
                    _ballEndPosition = new Vector3(20.2f, WATER_HEIGHT, Mathf.Clamp(_ballEndPosition.z + Random.Range(-0.5f, 0.5f), -1.3f, 1.3f));
                    _ballTransform.DOMove(_ballEndPosition, 0.4f);
                }


				_resultHUD.ShowResult(_fail ? ResultTextHUD.Result.Miss : ResultTextHUD.Result.Perfect, true);

                _nShots++;

                

                // Example: a goal after 5 s gives (15 − 5)² × 2.7 = 270, and a blocked shot at the
                // same time gives 135.
                float points = (15 - _playerTime);
                points *= points;
                points *= _fail ? FAIL_SCORE_MULTIPLIER : WIN_SCORE_MULTIPLIER;
                _score += points;
                if (_nShots == 3)
                {
                    FinishGame();
                }
                else
                {
                    // The opponent restarts its idle cycle, and the player drains power in reset
                    // before charging again.
                    SetOpponentState(OpponentState.idle);
                    SetPlayerState(PlayerState.reset);
                }
            }
            else
            {
                _playerTime += Time.deltaTime;
            }

            return;
        }
        else if (_playerState == PlayerState.reset)
        {
            // Reset drains power four times faster, 1.0 per second, and the player state returns
            // to charge once power is near zero.
            _power -= Time.deltaTime * POWERBAR_DECREASE * RESET_POWERBAR_SPEED;
            _power = Mathf.Clamp(_power, 0, 1);
            SetPlayerheight();
            _playerAnimation.SetLegsSpeed(1 + _power);
            if (_power <= .001f)
            {
                SetPlayerState(PlayerState.charge);
            }

            return;
        }

    }

    private void UpdateOpponent()
    {
        if (_opponentState == OpponentState.idle)
        {
            if (_opponentTimer >= OPPONENT_IDLE_TIME)
            {
                SetOpponentState(OpponentState.defend);
            }
        }
        else if (_opponentState == OpponentState.defend)
        {
            // Moves the opponent forward while defending to keep it as close to the player as possible when throwing the ball
            AnimatorStateInfo info = _opponentAnimator.GetAnimationState();
            // Only the fractional part of normalizedTime is used, so this is the progress within
            // the current loop. The opponent slows its forward motion to 0.4 around mid-loop.
            float currentProgress = info.normalizedTime - Mathf.Floor(info.normalizedTime);
            if (currentProgress > 0.45f && currentProgress < 0.55f)
            {
                _opponentAnimator.GoForward(.4f);
            }
            else if (currentProgress < 0.45f || currentProgress > 0.55f)
            {
                _opponentAnimator.GoForward(1f);
            }

            if (_opponentTimer >= _defendTime)
            {
                SetOpponentState(OpponentState.idle);
            }
        }

        // Opponent timers advance only during charge, so the opponent keeps its state while a shot
        // plays out or power resets.
        if (_playerState == PlayerState.charge)
        {
            _opponentTimer += Time.deltaTime;
        }
    }

    private void SetPlayerState(PlayerState state)
    {
        switch (state)
        {
            case PlayerState.idle:
                _playerAnimation.GoToIdle(false);
                SetPlayerheight();
                break;
            case PlayerState.charge:
                _playerTime = 0;
                _powerBar.Show();
                ResetBall();
                _playerAnimation.GoToJump();

                break;
            case PlayerState.startShooting:
                _playerAnimation.GoToShoot();
                break;
            case PlayerState.shooting:
                // Detaches the ball so it can fly in world space, and attaches the splash to the
                // ball so it starts where the ball is.
                _ballTransform.SetParent(transform);
                _ballTransform.localRotation = Quaternion.identity;
                _splashParticles.transform.SetParent(_ballTransform, false);
                _splashParticles.transform.localPosition = _splashParticlesInitialPosition;

                float defendProgress = _opponentAnimator.GetDefendProgress();
                float currentProgress = defendProgress % 1.0f;
                // The integer part counts completed defend loops. Example: progress 0.5 is inside
                // the 0.47–0.66 window with no loops, so the shot is blocked. Progress 1.5 has one
                // completed loop, so the shot scores.
                int loops = (int)Mathf.Floor(defendProgress);
                // The ball will go to the goal if the opponent is idle or if the opponent is defending but too late
                if (_opponentState == OpponentState.idle || (_opponentState == OpponentState.defend && (loops > 0 || (currentProgress < DEFEND_ANIM_START || currentProgress > DEFEND_ANIM_END))))
                {
                    _ballEndPosition = new Vector3(20.7f, WATER_HEIGHT, (Random.Range(0, 1f) > 0.5f ? 1 : -1) * Random.Range(0.9f, 1.4f));
                    _ballTransform.DOMove(_ballEndPosition, 0.4f);
                    _fail = false;
					AudioController.Play("WaterPolo_ShotBallGoalNet", 1, 0.4f, 0);
					// The splash starts 0.35 s in, just before the 0.4 s tween brings the ball to
					// the net.
					DOVirtual.DelayedCall(0.35f, StartBallSplash);
                }
                else
                {                    
                    Transform target = _opponent.Avatar.GetBone(Random.value > 0.5f? Bones.LeftHand : Bones.RightHand);
                    // The hand's position is read once at release, so the ball flies to where the
                    // hand was then.
                    _ballEndPosition = target.position;
                    _ballTransform.DOMove(_ballEndPosition, 0.4f);
                    _fail = true;
					AudioController.Play("Shared_ShotBallBlocked", 1, 0.4f, 0);
                }
				AudioController.Play("WaterPolo_Shoot");
				StopWaterLoop(false);
                break;
            case PlayerState.win:
                _playerAnimation.GoToWin();
                break;
            case PlayerState.loose:
                _playerAnimation.GoToLoose();
                break;
        }
        // States without a case, such as finishCharge and reset, only record the new state.
        _playerState = state;
    }

    private void StartBallSplash()
    {
        // Unparents the splash while keeping its world position, so it stays where the ball
        // landed.
        _splashParticles.transform.SetParent(null, true);
        _splashParticles.Play();
		DOVirtual.DelayedCall(.35f, _splashParticles.Stop);
    }

    private void SetOpponentState(OpponentState state)
    {
        switch (state)
        {
            case OpponentState.idle:
                _opponentAnimator.GoToIdle(true);
				PlayWaterLoop(true);
                break;
            case OpponentState.defend:
                _opponentAnimator.GoToDefend();
                // Each defend lasts between 1.0 and 1.5 seconds.
                _defendTime = FIXED_DEFEND_TIME + Random.Range(MIN_DEFEND_TIME, MAX_DEFEND_TIME);
				AudioController.Play("Shared_Splash1", 1, 0.2f, 0);
				StopWaterLoop(true);
                break;
            case OpponentState.win:
                _opponentAnimator.GoToWin();
                break;
            case OpponentState.loose:
                _opponentAnimator.GoToLoose();
                break;
        }
        // Every state change restarts the opponent timer, including a change to the same state.
        _opponentTimer = 0;
        _opponentState = state;
    }
    private void SetPlayerheight()
    {
        Vector3 position = _model.transform.localPosition;
      
        // Linear blend: power 0.5 gives 0.5 × 1.12 + 0.5 × 0.84 = 0.98.
        position.y = _power * PLAYER_MAX_HEIGHT + (1 - _power) * PLAYER_MIN_HEIGHT;
        _model.transform.localPosition = position;
    }

    private void RegisterRecognizers()
    {
        _tapRecognizer = new TKTapRecognizer();
        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Up, 0.5f, OPPONENT_FIRST_IDLE_TIME);
        _tapRecognizer.gestureRecognizedEvent += OnTap;
        _swipeRecognizer.gestureRecognizedEvent += OnSwipe;
        TouchKit.addGestureRecognizer(_tapRecognizer);
        TouchKit.addGestureRecognizer(_swipeRecognizer);
    }

    private void OnTap(TKTapRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            if (_playerState == PlayerState.charge)
            {
                // Taps count only during play while charging, and power is capped at 1.
                _power += POWERBAR_GAIN;
                _power = Mathf.Clamp(_power, 0, 1);
            }
        }
    }

    private void OnSwipe(TKSwipeRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            if (_playerState == PlayerState.charge && _canSwipe)
            {
                // Clearing _canSwipe allows only one shot per charge, even if more swipes are
                // recognized.
                _canSwipe = false;
                _swipeHUD.Hide(true);
                SetPlayerState(PlayerState.finishCharge);
                _playerAnimation.PlayCharge(Mathf.Clamp(_power, 0, MIN_SHOOT_POWER));
            }
        }
    }

    private bool HasWon()
    {
        return GetScore() >= WIN_TRESHOLD;
    }
	
	private void PlayWaterLoop(bool isOpponent)
	{
		if(isOpponent)
		{
			// A loop is started only if none is held, so repeated calls do not stack sounds.
			if(_opponentLoopSfx == null)
			{
				_opponentLoopSfx = AudioController.Play("WaterLoop", _opponent.transform, 0.5f, 0, 0);
			}
		}
		else
		{
			if(_playerLoopSfx == null)
			{
				_playerLoopSfx = AudioController.Play("WaterLoop", _model.transform, 0.5f, 0, 0);
			}
		}
	}

	private void StopWaterLoop(bool isOpponent)
	{
		if(isOpponent)
		{
			if(_opponentLoopSfx != null)
			{
				_opponentLoopSfx.Stop();
				// Clearing the reference lets the next PlayWaterLoop call start a new loop.
				_opponentLoopSfx = null;
			}
		}
		else
		{
			if(_playerLoopSfx != null)
			{
				_playerLoopSfx.Stop();
				_playerLoopSfx = null;
			}
		}
	}
}
