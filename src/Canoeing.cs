/*
 * Runs the canoe slalom minigame. The player's boat is a physics body pushed forward by a constant
 * water force and a rowing force on every fixed step, and holding the left or right third of the
 * screen adds yaw torque. InitState wires the pole, goal, tutorial-path and gesture callbacks, and
 * StartGame turns on the forces and rowing animations. During play, UpdateState adds up elapsed
 * time, plus 3 seconds per missed pole, and syncs paddle splashes to the animation cycle. Reaching
 * the goal or running out of time starts a one-second delay before FinishGame reports whether any
 * pole was missed or touched.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Canoeing : GameBase
{
    /// <summary>
    /// Speed and spin caps applied in every FixedUpdate; after the clamp the boat's linear speed is
    /// at most 8.5 units per second.
    /// </summary>
    private const float MAX_VELOCITY = 8.5f;
    private const float MAX_ANGULAR_VELOCITY = 0.9f;
    /// <summary>
    /// Yaw limits in degrees as read from eulerAngles.y (0 to 360): 80 allows 80 degrees to one
    /// side and 280 is -80 on the other, so the heading stays within 80 degrees of straight ahead.
    /// </summary>
    private const float MAX_ROTATION = 80f;
    private const float MIN_ROTATION = 280f;
    private const float WATER_CONSTANT_FORCE = 70;
    private const float ROWING_FORCE = 70;
    private const float ROWING_TORQUE = 25;
    /// <summary>
    /// Seconds between reaching the goal or running out of time and the call to FinishGame.
    /// </summary>
    private const float FINISH_TIME = 1f;
    
    /// <summary>
    /// Time.time of the last wall impact that played sounds; OnCollideWall plays impact audio at
    /// most once every 2 seconds.
    /// </summary>
    private float _lastTimeImpacted = 0;

    [SerializeField]
    private Transform _environment;
    [SerializeField]
    private FollowObject _followObject;
    [SerializeField]
    private PlayerModel _opponent;
    [SerializeField]
    private Transform _playerOar;
    [SerializeField]
    private Transform _opponentOar;
    [SerializeField]
    private ColliderTrigger _goal;
    [SerializeField]
    private PoleTrigger[] _poles;
    [SerializeField]
    private BorderTrigger _tutorialPaths;

    private ResultTextHUD _resultHUD;
    private Tap _tapHUD;
    private CanoeingAnimationController _playerAnimator;
    private CanoeingAnimationController _opponentAnimator;
    private PlayerModelPhysics _modelPhysics;
    private float _screenWidth;
    private float _screenHeight;
    private bool _leftOn;
    private bool _rightOn;
    /// <summary>
    /// Seconds of play elapsed, plus 3 per missed pole; GetScore divides by its cube.
    /// </summary>
    private float _timeCounter;
    /// <summary>
    /// _penaltyTimer and _holdLeftGestureTime hold Time.time stamps where zero means unset;
    /// UpdateState clears them after 1 and 2 seconds.
    /// </summary>
    private float _penaltyTimer;
    private float _holdLeftGestureTime;
    /// <summary>
    /// True during the FINISH_TIME countdown held in _finishTimer; it keeps UpdateUI from starting
    /// a second finish and stops the time count.
    /// </summary>
    private bool _isFinishing;
    /// <summary>
    /// Starts true each round and turns false on any pole miss or touch; it is the value sent with
    /// PrecissionResult.
    /// </summary>
    private bool _clearRun;
    private float _finishTimer;
    private Vector3 _cameraDistance = new Vector3(0, 2.5f, -5.5f);
    private Vector3 _cameraRotation = new Vector3(10, 0, 0);
    /// <summary>
    /// Tap hint sequence: the hint starts on the left, moves right after the first left-third hold,
    /// and hides on the next right-third hold.
    /// </summary>
    private bool _leftTapHUDShown;

    [SerializeField]
    private ParticleSystem _rowRight;
    [SerializeField]
    private ParticleSystem _rowLeft;
    [SerializeField]
    private GameObject _trailParticles;

    /// <summary>
    /// Keep the splash sound to once per stroke window; each flag clears when its animation leaves
    /// the 0.2 to 0.6 window.
    /// </summary>
    private bool _rightPaddleAudio;
    private bool _leftPaddleAudio;

    /// <summary>
    /// Raised from FinishGame with true when no pole was missed or touched during the run.
    /// </summary>
    public static event Action<bool> PrecissionResult;

    protected void OnPrecissionResult(bool value)
    {
        if (PrecissionResult != null)
        {
            PrecissionResult(value);
        }
    }

    public override float GetScore()
    {
        // Score is 1989000 divided by the cubed time, so faster runs score far higher: 30 s gives
        // 1989000/27000 ≈ 73.7 and 20 s gives ≈ 248.6. With 0.1 s or less left on the clock the
        // score is 0.
        return GetTimeLeft() <= 0.1f ? 0 : 1989000f / (_timeCounter * _timeCounter * _timeCounter);
    }

    public override string GetName()
    {
        return LM.game.canoeing.title;
    }
    
    public override string GetTutorial()
    {
        return LM.game.canoeing.tutorial;
    }
 
    public override string GetTip()
    {
        return LM.game.canoeing.tip;
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] { typeof (TapHoldTutorialHUD) };
    }

    public override void InitState()
    {
        // Set before base.InitState so every run starts as clear.
        _clearRun = true;

		base.InitState ();

        // Resets the time of the last wall impact used to space out the grunt audio
        _lastTimeImpacted = 0;
        
        _trailParticles.SetActive(false);

        _rowLeft.Stop();
        _rowRight.Stop();

        // The player model is used as a PlayerModelPhysics; its rigidbody and constant force move
        // the boat.
        _modelPhysics = _model as PlayerModelPhysics;
        _cameraModel.transform.localPosition = _cameraDistance;
        _cameraModel.transform.eulerAngles = _cameraRotation;
        // Follow only X and Z so the camera tracks the boat across the water without following its
        // height.
        _followObject.AxisToFollow = new Vector3(1, 0, 1);
        _followObject.SetPositions();

        // Picks a random opponent by shuffling a list of 10 avatars and taking the first.
        var avatars = GM.Avatar.GetAvatars(10);
        Utils.Shuffle(avatars);
        _opponent.Reset();
        _opponent.Init(avatars[0]);

        _playerAnimator = new CanoeingAnimationController();
        _opponentAnimator = new CanoeingAnimationController();
        // The player takes the front seat and the opponent the rear, which selects the animation
        // ids each controller uses.
        _playerAnimator.Initialize(_model.Avatar, true);
        _opponentAnimator.Initialize(_opponent.Avatar, false);
        
        _playerAnimator.SetAnimationSpeed(1f);
        _opponentAnimator.SetAnimationSpeed(1f);

        _goal.SetCallback(GoalReached);
        for (int i = 0; i < _poles.Length; i++)
        {
            _poles[i].SetStateCallback(PoleReached, PoleTouched);
        }

        _leftOn = false;
        _rightOn = false;
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

        // Holds in the left third of the screen set _leftOn through OnHoldRightStarted and
        // OnHoldRightEnded; the tiny minimum duration makes a hold register almost at once.
        var holdRecognizerLeft = new TKLongPressRecognizer();
        holdRecognizerLeft.boundaryFrame = new TKRect(0, 0, _screenWidth / 3, _screenHeight);
        holdRecognizerLeft.minimumPressDuration = 0.001f;
        holdRecognizerLeft.gestureRecognizedEvent += OnHoldRightStarted;
        holdRecognizerLeft.gestureCompleteEvent += OnHoldRightEnded;
        TouchKit.addGestureRecognizer(holdRecognizerLeft);
        
        // Holds in the right third, from two thirds of the width, set _rightOn through
        // OnHoldLeftStarted and OnHoldLeftEnded; the middle third has no recognizer.
        var holdRecognizerRight = new TKLongPressRecognizer();
        holdRecognizerRight.boundaryFrame = new TKRect(_screenWidth / 3 * 2, 0, _screenWidth / 3, _screenHeight);
        holdRecognizerRight.minimumPressDuration = 0.001f;
        holdRecognizerRight.gestureRecognizedEvent += OnHoldLeftStarted;
        holdRecognizerRight.gestureCompleteEvent += OnHoldLeftEnded;
        TouchKit.addGestureRecognizer(holdRecognizerRight);

        _timeCounter = 0;
        _penaltyTimer = 0;

        _tutorialPaths.SetCallback(EnableTutorial);
        
        // Oars are parented to the avatars' hands with fixed local offsets; FinishState moves them
        // back under this object.
        _model.Avatar.Attach(_playerOar, Bones.LeftHand);
        _opponent.Avatar.Attach(_opponentOar, Bones.RightHand);
        _playerOar.localPosition = new Vector3(-0.056f, -0.0312f, 0.165f);
        _playerOar.localRotation = Quaternion.Euler(new Vector3(319.22f, 270.621f, 358.637f));
        _opponentOar.localPosition = new Vector3(0.058f, -0.0296f, 0.1795f);
        _opponentOar.localRotation = Quaternion.Euler(new Vector3(319.217f, 270.67f, 358.6137f));

        GM.LoadEnviroment(Enviroments.Rainforest, _environment);

        AudioController.Play("UI_AmbianceLoop_River").FadeIn(0.5f);

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();

        _tapHUD = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
        _tapHUD.Init();
        _tapHUD.Hide();
        _tapHUD.SetOnLeftSide();

        _leftTapHUDShown = false;

        CountDown();
    }

    public override void FinishState()
    {
        // Detach the oars from the avatars' hands so they stay under this object after the round.
        _opponentOar.SetParent(transform);
        _playerOar.SetParent(transform);

        _playerAnimator.SetAnimationSpeed(1f);
        _opponentAnimator.SetAnimationSpeed(1f);

        _resultHUD.Hide();

        _trailParticles.SetActive(false);

		base.FinishState();
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            if (!_isFinishing)
            {
                // Clears the stamp set by EnableTutorial once more than 2 seconds have passed.
                if (_holdLeftGestureTime != 0 && Time.time - _holdLeftGestureTime > 2)
                {
                    _holdLeftGestureTime = 0;
                }

                // Clears the miss stamp 1 second after a missed pole.
                if (_penaltyTimer != 0 && Time.time - _penaltyTimer > 1)
                {
                    _penaltyTimer = 0;
                }

                // Obtenemos el estado actual
                var playerState = _playerAnimator.GetCurrentState();
                // Keep only the fractional part, since normalizedTime also counts completed loops:
                // 3.45 becomes 0.45, the position within the current stroke.
                var playerNormalizedTime = playerState.normalizedTime;
                playerNormalizedTime -= Mathf.Floor(playerNormalizedTime);

                var opponentState = _opponentAnimator.GetCurrentState();
                var opponentNormalizedTime = opponentState.normalizedTime;
                opponentNormalizedTime -= Mathf.Floor(opponentNormalizedTime);

                // Play del animador de particulas
                if (_gameState == GameState.Play)
                {
                    // Right splash while the player's front rowing animation is between 20% and
                    // 60% of its cycle; the sound plays once on entering that window.
                    if (playerNormalizedTime > 0.2f && playerNormalizedTime < 0.6f && playerState.shortNameHash == _playerAnimator.RowFrontHash)
                    {
                        _rowRight.Play();
                        if (!_rightPaddleAudio)
                        {
                            _rightPaddleAudio = true;
                            AudioController.Play("Shared_PadleInWater");
                        }
                    }
                    else
                    {
                        _rowRight.Stop();
                        _rightPaddleAudio = false;
                    }

                    // Same window for the opponent's rear rowing animation, which drives the left
                    // splash.
                    if (opponentNormalizedTime > 0.2f && opponentNormalizedTime < 0.6f && opponentState.shortNameHash == _opponentAnimator.RowRearHash)
                    {
                        _rowLeft.Play();
                        if (!_leftPaddleAudio)
                        {
                            _leftPaddleAudio = true;
                            AudioController.Play("Shared_PadleInWater");
                        }
                    }
                    else
                    {
                        _rowLeft.Stop();
                        _leftPaddleAudio = false;
                    }
                    
                }

                // Counted only while not finishing, so the finishing delay adds nothing to the
                // scored time.
                _timeCounter += Time.deltaTime;
            }
            else
            {
                // Counts down FINISH_TIME; once it reaches zero FinishGame runs and the flag is
                // cleared.
                _finishTimer -= Time.deltaTime;
                if (_finishTimer <= 0)
                {
                    FinishGame();
                    _isFinishing = false;
                }
            }
        }

        return base.UpdateState();
    }

    protected override void StartGame()
    {
        base.StartGame();
        _trailParticles.SetActive(true);
        // Constant push of 70 along the force's Z axis while the game runs; FinishGame sets it
        // back to zero.
        _modelPhysics.ConstForce.force = new Vector3(0, 0, WATER_CONSTANT_FORCE);

        _playerAnimator.GoToRowing();
        _opponentAnimator.GoToRowing();

        _isFinishing = false;

        _tapHUD.Show();
    }

    protected override void FinishGame()
    {
        base.FinishGame();

        _modelPhysics.ConstForce.force = new Vector3(0, 0, 0);

        _trailParticles.SetActive(false);
        _rowLeft.Stop();
        _rowRight.Stop();

        _resultHUD.Hide();
        _tapHUD.Hide();

        OnPrecissionResult(_clearRun);
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // When the clock runs out before the goal, start the same one-second finish with lose
        // animations; the flag keeps this from repeating on each frame.
        if (GetTimeLeft() <= 0 && !_isFinishing)
        {
            _isFinishing = true;
            _finishTimer = FINISH_TIME;
            _playerAnimator.GoToLoose();
            _opponentAnimator.GoToLoose();
        }
    }

    #region GameCallbacks

    private bool HasWon()
    {
        // Compares GetScore with the threshold from the base class; a timed-out run scores 0.
        return GetScore() > WIN_TRESHOLD;
    }

    private void EnableTutorial(Collider collider)
    {
        _holdLeftGestureTime = Time.time;
    }

    private void PoleReached(bool state)
    {
        if (_gameState == GameState.Play)
        {
            // False means the boat left the gate without passing between its poles: show Miss and
            // add 3 seconds. Example: 25 s with one miss scores as 28 s, 1989000/21952 ≈ 90.6
            // instead of ≈ 127.3.
            if (!state)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
                _penaltyTimer = Time.time;
                _timeCounter += 3;
                _clearRun = false;
            }
            else
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
            }
        }
    }

    private void PoleTouched()
    {
        // Any collision with a pole post spoils the clear run but adds no time.
        _clearRun = false;
    }

    private void GoalReached(Collider collider)
    {
        // Entering the goal starts the one-second finish, and the score at that moment picks the
        // win or lose animation.
        _isFinishing = true;
        _finishTimer = FINISH_TIME;
        if (HasWon())
        {
            _playerAnimator.GoToWin();
            _opponentAnimator.GoToWin();
        }
        else
        {
            _playerAnimator.GoToLoose();
            _opponentAnimator.GoToLoose();
        }
    }

    /// <summary>
    /// Calculates the player's move.
    /// </summary>
    private void CalculatePlayerMove ()
    {
        if (_gameState == GameState.Play)
        {
            // Forward force along the boat's local Z on every fixed step of play, whether or not
            // the player is holding.
            _modelPhysics.rigidbody.AddRelativeForce(new Vector3 (0, 0, ROWING_FORCE));

            // Holding only the right third adds positive Y torque and sets the opponent's
            // animation speed to 2; holding only the left third turns the other way and speeds up
            // the player's. Holding both adds no torque and keeps the last speeds; holding neither
            // resets both to 1.
            if (_rightOn && !_leftOn)
            {
                _modelPhysics.rigidbody.AddTorque(new Vector3(0, ROWING_TORQUE, 0));
                _playerAnimator.SetAnimationSpeed(1f);
                _opponentAnimator.SetAnimationSpeed(2f);
            }

            if (_leftOn && !_rightOn)
            {
                _modelPhysics.rigidbody.AddTorque(new Vector3(0, -ROWING_TORQUE, 0));
                _playerAnimator.SetAnimationSpeed(2f);
                _opponentAnimator.SetAnimationSpeed(1f);
            }

            if (!_leftOn && !_rightOn)
            {
                _playerAnimator.SetAnimationSpeed(1f);
                _opponentAnimator.SetAnimationSpeed(1f);
            }
        }
    }

    #endregion

    #region Gestures

    /// <summary>
    /// Right-third hold start: sets _rightOn and hides the tap hint once it has moved to the right
    /// side.
    /// </summary>
    private void OnHoldLeftStarted(TKLongPressRecognizer hold)
    {
        _rightOn = true;

        if (_leftTapHUDShown)
        {
            _tapHUD.Hide();
        }
    }
    /// <summary>
    /// Left-third hold start: sets _leftOn and moves the tap hint to the right side the first time.
    /// </summary>
    private void OnHoldRightStarted(TKLongPressRecognizer hold)
    {
        _leftOn = true;
        if (!_leftTapHUDShown)
        {
            _leftTapHUDShown = true;
            _tapHUD.SetOnRightSide();
        }
    }

    private void OnHoldLeftEnded(TKLongPressRecognizer hold)
    {
        _rightOn = false;
    }

    private void OnHoldRightEnded(TKLongPressRecognizer hold)
    {
        _leftOn = false;
    }

    /// <summary>
    /// Keyboard input compiled only when UNITY_EDITOR is defined: A follows the right-third hold
    /// path and D the left-third one, and releasing a key ends its hold.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void GetInput()
    {
        if (Input.GetKey(KeyCode.A))
        {
            OnHoldLeftStarted(null);
        }
        if (Input.GetKey(KeyCode.D))
        {
            OnHoldRightStarted(null);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            OnHoldLeftEnded(null);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            OnHoldRightEnded(null);
        }
    }

    #endregion

    private void FixedUpdate()
    {
        if (_gameState == GameState.Play)
        {
            CalculatePlayerMove();
        }

        // Applied on every fixed step, even outside play. Example: velocity (0,0,10) becomes
        // (0,0,8.5).
        _modelPhysics.rigidbody.velocity = Vector3.ClampMagnitude(_modelPhysics.rigidbody.velocity, MAX_VELOCITY);
        _modelPhysics.rigidbody.angularVelocity = Vector3.ClampMagnitude(_modelPhysics.rigidbody.angularVelocity, MAX_ANGULAR_VELOCITY);

        // Keeps the yaw within 80 degrees either way: 95 snaps to 80 and 265 snaps to 280, and
        // spin is zeroed so the boat does not keep turning into the limit.
        if (_model.transform.eulerAngles.y > MAX_ROTATION && _model.transform.eulerAngles.y < 180)
		{
            _modelPhysics.rigidbody.rotation = Quaternion.Euler(new Vector3(_model.transform.eulerAngles.x, MAX_ROTATION, _model.transform.eulerAngles.z));
            _modelPhysics.rigidbody.angularVelocity = Vector3.zero;
        }
        else if (_model.transform.eulerAngles.y < MIN_ROTATION && _model.transform.eulerAngles.y > 180)
		{
            _modelPhysics.rigidbody.rotation = Quaternion.Euler(new Vector3(_model.transform.eulerAngles.x, MIN_ROTATION, _model.transform.eulerAngles.z));
            _modelPhysics.rigidbody.angularVelocity = Vector3.zero;
        }
    }
    
    public void OnCollideWall()
    {
        // Both paddlers play the hit animation on every impact, but the sounds play only if more
        // than 2 seconds have passed since the last impact that played them.
        _playerAnimator.GoToHitWall();
        _opponentAnimator.GoToHitWall();
        if (Time.time - _lastTimeImpacted > 2)
        {
            // Inicia y reproduce el sonido generico de choque
            AudioController.Play("Shared_Impact", _modelPhysics.transform);
            // Verifica el genero del avatar para asignarle el sonido de queja.
            if (_model.Avatar.Gender == Gender.Male)
            {
                AudioController.Play("Shared_Grunt_male", _model.transform);
            } else if (_model.Avatar.Gender == Gender.Female)
            {
                AudioController.Play("Shared_Grunt_female", _model.transform);
            }
            _lastTimeImpacted = Time.time;
        }
    }
}
