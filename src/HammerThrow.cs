/*
 * Runs a hammer-throw minigame as a state machine: SetHammerState does each state's entry work and
 * resets the state clock, and UpdateState does the per-frame work and moves between states. After
 * the countdown the player taps to raise a spin speed that decays and is shown on the power bar.
 * Holding power above the threshold for two seconds starts a slow-motion phase. A press-and-hold
 * then locks the bar, and a release throws along an arrow that follows the avatar's hips. A
 * release outside the accuracy arc becomes a failure; otherwise angle and spin speed set a
 * distance and a parabolic flight, scored as the cube of distance.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class HammerThrow : GameBase
{
    /// <summary>
    /// Phases of one attempt. The normal path is StartSpin, Spin, SpinSlowDown, Aim, Throw, then
    /// Fly, FocusHammer, FocusAvatar and Win or Loose. A missed release goes from Fly to Fail
    /// instead, which ends in Loose.
    /// </summary>
    private enum HammerThrowState
    {
        StartSpin,
        Spin,
        Throw,
        Fly,
        Loose,
        Win,
        FocusAvatar,
        FocusHammer,
        SpinSlowDown,
        Aim,
        Fail
    }

    /// <summary>
    /// Spin speed range mapped onto the power bar: 0.5 is an empty bar and 1.5 a full one.
    /// </summary>
    private const float MIN_SPEED = 0.5f;
    private const float MAX_SPEED = 1.5f;
    /// <summary>
    /// Width in degrees of the accuracy arc. It narrows from MAX_ANGLE at zero power to MIN_ANGLE
    /// at full power.
    /// </summary>
    private const float MIN_ANGLE = 50.0f;
    private const float MAX_ANGLE = 90.0f;
    /// <summary>
    /// Spin speed added per tap.
    /// </summary>
    private const float SPEED_GAIN = 0.1f;
    /// <summary>
    /// Spin speed lost per second while spinning, so the player must keep tapping.
    /// </summary>
    private const float POWERBAR_DECREASE = 0.45f;
    /// <summary>
    /// Arrow z rotation that counts as a dead-centre release; GetDeltaAngle measures the error from
    /// it.
    /// </summary>
    private const float PERFECT_ROTATION = 130f;

    /// <summary>
    /// Launch speed of the hammer, split into horizontal and vertical parts by the release angle.
    /// </summary>
    private const float HAMMER_MOVEMENT_SPEED = 35.0f;

    private const float AVATAR_FOCUS_TIME = 1.0f;
    private const float HAMMER_FOCUS_TIME = 1.0f;

    /// <summary>
    /// Power bar fraction that must be exceeded for longer than SPIN_TIMER_THRESHOLD seconds to
    /// leave the spin phase.
    /// </summary>
    private const float POWER_THRESHOLD = .75f;
    private const float SPIN_TIMER_THRESHOLD = 2.0f;
    /// <summary>
    /// Real seconds of slow motion before aiming, counted on unscaled time.
    /// </summary>
    private const float SLOWDOWN_TIME = 2.0f;

    /// <summary>
    /// Starting yaw speed of the flying hammer in degrees per second. Each frame it drifts by up to
    /// HAMMER_ROTATION_RANDOM_WINDOW either way.
    /// </summary>
    private const float HAMMER_ROTATION_SPEED = 400f;
    private const float HAMMER_ROTATION_RANDOM_WINDOW = 50f;

    /// <summary>
    /// Yaw of the hammer parent for a centred release; a failed throw subtracts the aiming error
    /// from it.
    /// </summary>
    private const float DEFAULT_HAMMER_PARENT_ROTATION = -119f;

    private readonly Vector3 _cameraStartPosition = new Vector3(3.05f, 3.0f, -1.49f);
    private readonly Quaternion _cameraStartRotation = Quaternion.Euler(24.25f, 297.28f, 0);
    private readonly Quaternion _hammerSpinRotation = Quaternion.Euler(68.63f, 122.91f, 201.92f);
    private readonly Quaternion _hammerFlyRotation = Quaternion.Euler(0f, 0f, 90f);
    private readonly Vector3 _hammerSpinPosition = new Vector3(.043f, -.026f, -.034f);

    private TKTapRecognizer _tapRecognizer;
    private TKLongPressRecognizer _longRecognizer;

    private HammerThrowAnimationController _playerAnimator;
    private PowerBarHUD _powerBar;

    private Tap _tap;
    private TapHoldRelease _holdIndicator;

    private Vector3 _initialAccuracyRotation;
    private Transform _accuracyIndicatorTransform;

    private Transform _hipsTransform;

    private bool _audioOn = false;

    /// <summary>
    /// Launch height, and the gravity chosen so the flight returns to that height after _t seconds.
    /// </summary>
    private float _yOffset, _g;

    /// <summary>
    /// Horizontal and vertical launch speeds, planned throw distance, and elapsed flight time.
    /// </summary>
    private float _speedX, _speedY, _distance, _hammerT;

    private float _spinSpeed = 0.5f;

    /// <summary>
    /// Seconds in the current state, time spent above the power threshold, real time in slow
    /// motion, and the drifting flight yaw speed.
    /// </summary>
    private float _hammerStateTime, _spinTimer, _slowDownTimer, _hammerRotationSpeed;

    /// <summary>
    /// Accumulated flight yaw, applied to the hammer's y-rotation transform.
    /// </summary>
    private Vector3 _hammerAcumRotation;

    /// <summary>
    /// Current accuracy arc width, kept within MIN_ANGLE and MAX_ANGLE by SetAccuracyIndicator.
    /// </summary>
    private float _angle = 50.0f;

    [SerializeField]
    private Canvas _hammerUI;

    [SerializeField]
    private Image _accuracyUI;

    [SerializeField]
    private Transform _arrowUITransform;

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private Transform _hammer;
    [SerializeField]
    private Transform _hammerRotationTransform;
    [SerializeField]
    private Transform _hammerYRotationTransform;
    [SerializeField]
    private Transform _hammerRotationSubTransform;
    [SerializeField]
    private Transform _hammerChildTransform;

    [SerializeField]
    private Transform _cameraParentTransform;

    [SerializeField]
    private ParticleSystem _grassParticles;

    [SerializeField]
    private Sway _sway;

    [SerializeField]
    private Transform _hammerParent;

    [SerializeField]
    private Transform _lookAtTransform;

    [SerializeField]
    private HammerColliderTrigger _hammerTrigger;

    private HammerThrowState _hammerState;

    /// <summary>
    /// Planned flight duration: the time at which the trajectory comes back to launch height.
    /// </summary>
    private float _t;

    /// <summary>
    /// Set by the collider callback during a failed throw. It switches the hammer from sliding
    /// sideways to falling.
    /// </summary>
    private bool _hammerFall;

    #region GameBase implementation

    public override string GetName()
    {
        return LM.game.hammerthrow.title;
    }

    public override string GetTutorial()
    {
        return LM.game.hammerthrow.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.hammerthrow.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[]{ typeof(TapTutorialHUD), typeof(TapHoldTutorialHUD), typeof( AimHammerTutorialHUD ) };
    }

    public override void InitState()
    {
        base.InitState();

        _hammerParent.localPosition = Vector3.zero;

        _audioOn = false;

        GM.LoadEnviroment(Enviroments.Stadium, _environment);

        AudioController.Play("UI_AmbianceLoop_Stadium").FadeIn(0.5f);

        // A new animation controller is created for each attempt and bound to the current avatar.
        _playerAnimator = new HammerThrowAnimationController();
        _playerAnimator.Initialize(_model.Avatar);

        _powerBar = UI.GetHUD<PowerBarHUD>();

        _powerBar.EnableTarget(true);
        _powerBar.Lock(false);

        _tap = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
        _tap.Init();
        _tap.Hide();

        _holdIndicator = UI.GetHUD<GesturesHUD>().GetGesture<TapHoldRelease>();
        _holdIndicator.Init();
        _holdIndicator.Hide();
        _holdIndicator.loop = true;
        _spinSpeed = 0.5f;

        // Both recognizers are registered here, but the long press stays disabled until the Aim
        // state.
        SetupGestures();
        // CountDown queues the intro. StartSpin fires on its last tick and StartGame runs when it
        // ends.
        CountDown();

        // The hammer UI canvas renders through the model's camera and stays hidden until the Throw
        // state.
        _hammerUI.worldCamera = _cameraModel.GetComponentInChildren<Camera>();
        _hammerUI.gameObject.SetActive(false);

        _accuracyIndicatorTransform = _accuracyUI.transform;
        // Stores the indicator's authored rotation. SetAccuracyIndicator adds its offset to it,
        // and FinishState restores it.
        _initialAccuracyRotation = _accuracyIndicatorTransform.localRotation.eulerAngles;
        SetAccuracyIndicator( MAX_ANGLE );

        _hipsTransform = _model.Avatar.GetBone(Bones.Hips);

        //Attach hammer and make get camera out
        _model.Avatar.Attach(_hammer, Bones.RightHand, false);

        // The camera rig is placed here at a fixed start pose. Fly later parents it to the hammer,
        // and FocusAvatar brings it back.
        _cameraParentTransform.SetParent(transform);
        _cameraParentTransform.localPosition = _cameraStartPosition;
        _cameraParentTransform.localRotation = _cameraStartRotation;

        SetupHammerSpin();

        // The hammer trigger waits under this object until a failed throw moves it onto the
        // hammer.
        _hammerTrigger.SetParent(transform);
        _hammerParent.localRotation = Quaternion.Euler(0f, DEFAULT_HAMMER_PARENT_ROTATION, 0f);
        // Spin speed starts at zero; the Spin branch of UpdateState raises it to MIN_SPEED on its
        // first frame.
        _spinSpeed = 0f;
    }

    /// <summary>
    /// Does the current state's per-frame work only during play. It then forces a loss when time
    /// runs out, and finally defers to the base update.
    /// </summary>
    public override bool UpdateState()
    {
        if(_gameState == GameState.Play)
        {
            if(_hammerState == HammerThrowState.Spin)
            {
                // Power fraction: a spin speed of 1.3 gives (1.3 - 0.5) / 1.0 = 0.8. Taps can push
                // the speed to 1.6, so the fraction can reach 1.1.
                float factor = (_spinSpeed - MIN_SPEED) / (MAX_SPEED - MIN_SPEED);
                _powerBar.UpdateBar( factor );
                // Decay is scaled by frame time and floored at MIN_SPEED. At 0.45 per second, a
                // full bar empties in about 2.2 seconds without taps.
                _spinSpeed -= POWERBAR_DECREASE * Time.deltaTime;

                if(_spinSpeed < MIN_SPEED)
                {
                    _spinSpeed = MIN_SPEED;
                }

                _playerAnimator.SetSpinSpeed(_spinSpeed);

                SetHammerUI( factor );

                // Plays the spin whoosh once per turn: it fires as hip yaw enters 0–40 degrees and
                // is re-armed once yaw reaches 40 or more.
                if (_hipsTransform.localEulerAngles.y >= 0 && _hipsTransform.localEulerAngles.y <= 40 && !_audioOn)
                {
                    AudioController.Play("HammerThrow_Spin", _model.transform);
                    _audioOn = true;
                }
                else if (_hipsTransform.localEulerAngles.y <= 360 && _hipsTransform.localEulerAngles.y >= 40)
                {
                    _audioOn = false;
                }

                _tap.Show();

                // Only an unbroken stretch above the threshold counts; dropping below it resets
                // the timer.
                if(factor > POWER_THRESHOLD)
                {
                    _spinTimer += Time.deltaTime;

                    if(_spinTimer > SPIN_TIMER_THRESHOLD)
                    {
                        SetHammerState(HammerThrowState.SpinSlowDown);
                    }
                }
                else
                {
                    _spinTimer = 0;

                    _tap.Show();
                    _holdIndicator.Hide();
                }
            }
            else if(_hammerState == HammerThrowState.Throw)
            {
                // Same once-per-turn whoosh as in Spin, so the sound keeps going while the player
                // holds.
                if (_hipsTransform.localEulerAngles.y >= 0 && _hipsTransform.localEulerAngles.y <= 40 && !_audioOn)
                {
                    AudioController.Play("HammerThrow_Spin", _model.transform);
                    _audioOn = true;
                }
                else if (_hipsTransform.localEulerAngles.y <= 360 && _hipsTransform.localEulerAngles.y >= 40)
                {
                    _audioOn = false;
                }

                // The arrow keeps tracking the hips until release, and its angle at release
                // decides accuracy.
                UpdateUIDirection();
            }
            else if(_hammerState == HammerThrowState.Fly)
            {
                UpdateHammer();

                // Landing is detected at local height 0.075. The hammer is pinned there, given a
                // fixed yaw, and handed to the hammer close-up.
                if(_hammer.localPosition.y < 0.075f)
                {
                    Vector3 position = _hammer.localPosition;
                    position.y = 0.075f;
                    _hammer.localPosition = position;

                    _hammerYRotationTransform.localRotation = Quaternion.Euler(new Vector3(0f, 349f, 0f));
                    SetHammerState(HammerThrowState.FocusHammer);

                    AudioController.Stop("Shared_Airtime");
                    AudioController.Play("Shared_Impact");

                    // Flattens the flight tilt over 0.1 seconds as the hammer lands.
                    _hammerRotationTransform.DOLocalRotate(Vector3.zero, .1f);
                    _grassParticles.Emit(10);
                }
            }
            else if( _hammerState == HammerThrowState.FocusAvatar )
            {
                // After one second on the avatar, the score decides between Win and Loose.
                if( _hammerStateTime >= AVATAR_FOCUS_TIME )
                {
                    if(HasWon())
                    {
                        SetHammerState(HammerThrowState.Win);
                    }
                    else
                    {
                        SetHammerState(HammerThrowState.Loose);
                    }
                }
            }
            else if(_hammerState == HammerThrowState.FocusHammer)
            {
                if( _hammerStateTime >= HAMMER_FOCUS_TIME )
                {
                    SetHammerState(HammerThrowState.FocusAvatar);
                }
            }
            else if(_hammerState == HammerThrowState.Fail)
            {
                // Until the trigger reports a hit, the hammer slides along its parent's x axis at
                // 10 units per second. After the hit it drops at the same rate until its child is
                // below 0.15 world height.
                if(!_hammerFall)
                {
                    Vector3 position = _hammer.localPosition;
                    position.x += Time.deltaTime * 10f;

                    _hammer.localPosition = position;
                }
                else
                {
                    Vector3 position = _hammer.localPosition;
                    position.y -= Time.deltaTime * 10f;

                    _hammer.localPosition = position;

                    if(_hammerChildTransform.position.y < .15f)
                    {
                        SetHammerState(HammerThrowState.Loose);
                    }
                }
            }
            else if(_hammerState == HammerThrowState.Win || _hammerState == HammerThrowState.Loose)
            {
                // Win and Loose are held for just over one second before the game finishes.
                if(_hammerStateTime > 1f)
                {
                    FinishGame();
                }
            }
            else if(_hammerState == HammerThrowState.SpinSlowDown)
            {
                // Uses unscaled time because SpinSlowDown sets timeScale to 0.2; scaled time would
                // stretch the pause fivefold.
                _slowDownTimer += Time.unscaledDeltaTime;

                if(_slowDownTimer > SLOWDOWN_TIME)
                {
                    SetHammerState(HammerThrowState.Aim);
                }
            }

            // Added after the branches, so a state entered this frame already counts this frame's
            // time.
            _hammerStateTime += Time.deltaTime;

            // Running out of time loses in any state before the hammer is airborne, including
            // Fail. Flight and result states are left to finish.
            if(GetTimeLeft() <= 0 &&
                _hammerState != HammerThrowState.Fly &&
                _hammerState != HammerThrowState.FocusAvatar &&
                _hammerState != HammerThrowState.Win &&
                _hammerState != HammerThrowState.Loose &&
                _hammerState != HammerThrowState.FocusHammer)
            {
                SetHammerState( HammerThrowState.Loose );
            }
        }

        return base.UpdateState();
    }

    /// <summary>
    /// Narrows the arc as power rises, so more power demands a more precise release. A factor of 0
    /// gives 90 degrees, 0.8 gives 0.2 * 40 + 50 = 58, and anything above 1 is clamped to 50.
    /// </summary>
    private void SetHammerUI(float factor)
    {
        float angle = (1 - factor) * (MAX_ANGLE - MIN_ANGLE) + MIN_ANGLE;

        SetAccuracyIndicator(angle);

        UpdateUIDirection();
    }

    public override void FinishState()
    {
        // Restores normal time in case the game ended during slow motion, and puts the hammer back
        // under this object.
        Time.timeScale = 1f;
        _hammer.SetParent(transform);
        _hammer.position = Vector3.zero;
        _hammer.rotation = Quaternion.identity;

        _accuracyIndicatorTransform.localRotation = Quaternion.Euler( _initialAccuracyRotation );

        _cameraParentTransform.position = _cameraStartPosition;
        _cameraParentTransform.rotation = _cameraStartRotation;

        _powerBar.EnableTarget(false);
        _powerBar.Lock(false);
        _powerBar.Hide();
        _holdIndicator.Hide();
        _holdIndicator.loop = false;
        base.FinishState();
    }

    /// <summary>
    /// Score is cubic in distance: a distance of 60 gives 216000 / 350 ≈ 617, and a throw must
    /// reach about 52 to pass HasWon's 400. A Loose state scores zero whatever the distance.
    /// </summary>
    public override float GetScore()
    {
        if(_hammerState == HammerThrowState.Loose)
        {
            return 0;
        }

        return ((_distance * _distance * _distance) / 350f);
    }

    protected override void FinishGame()
    {
        _powerBar.Hide();
        _tap.Hide();
        _holdIndicator.Hide();
        _sway.StopSway();
        _sway.ResetPosition();
        base.FinishGame();
    }

    protected override void StartGame()
    {
        base.StartGame();

        // Entering Spin shows the power bar. The arc is then reset to its widest.
        SetHammerState(HammerThrowState.Spin);
        SetAccuracyIndicator(MAX_ANGLE);
    }

    protected override void CountDown()
    {
        // Three-tick intro; the avatar starts its spin wind-up on tick One, before play begins.
        IntroState state = new IntroState(this, 3);
        state.OnTick(IntroState.Tick.One, () =>
        {
            SetHammerState(HammerThrowState.StartSpin);
        });

        state.OnFinish(StartGame);

        _gameSM.SendState(state);

        _gameState = GameState.CountDown;
    }

    #endregion

    #region Story

    private bool HasWon()
    {
        return GetScore() >= 400f;
    }

    #endregion

    #region UI

    private void UpdateUIDirection()
    {
        // The arrow's z rotation is the negated hip yaw minus 80. Hip yaw 150 gives -230, which
        // GetDeltaAngle reads back as 130, exactly PERFECT_ROTATION.
        _arrowUITransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -_hipsTransform.localRotation.eulerAngles.y - 80f));
    }

    /// <summary>
    /// Clamps the width and fills angle/360 of the radial image, so 90 degrees fills a quarter. It
    /// then turns the image by half the width on top of the stored initial rotation.
    /// </summary>
    private void SetAccuracyIndicator(float angle)
    {
        _angle = Mathf.Clamp( angle, MIN_ANGLE, MAX_ANGLE );
        _accuracyUI.fillAmount = _angle / 360f;
        _accuracyUI.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (_angle/2)) + _initialAccuracyRotation);
    }

    #endregion

    #region Avatar

    private void RotateAvatar()
    {
        // Yaws the model by _spinSpeed degrees per second of frame time.
        _model.transform.Rotate(new Vector3(0, _spinSpeed * Time.deltaTime, 0));
    }

    #endregion

    #region Hammer

    /// <summary>
    /// Runs the entry work for the new state, then records it and zeroes the state clock. The Fly
    /// case can divert to Fail and return early, so the nested call's Fail is not overwritten with
    /// Fly.
    /// </summary>
    private void SetHammerState(HammerThrowState state)
    {
        switch(state)
        {
            case HammerThrowState.StartSpin:
                _playerAnimator.GoToStartSpin();
                break;

            case HammerThrowState.Spin:
                _spinTimer = 0;
                _powerBar.Show();
                _playerAnimator.GoToSpinFast();
                break;

            case HammerThrowState.Fly:
                _playerAnimator.GoToThrow();
                // World height at release becomes the trajectory's launch height.
                _yOffset = _hammer.position.y;

                float deltaAngle = GetDeltaAngle();

                // Fails when the arrow misses the perfect rotation by more than half the arc; with
                // a 58-degree arc the tolerance is 29 degrees.
                if(Mathf.Abs(deltaAngle) > _angle * .5f)
                {
                    SetHammerState(HammerThrowState.Fail);
                    return;
                }
                else
                {
                    AudioController.Play("Shared_Airtime");

                    SetupHammerFly();
                    // Removes the extra 0.1 that taps allow, so power tops out at MAX_SPEED.
                    _spinSpeed = Mathf.Clamp(_spinSpeed, MIN_SPEED, MAX_SPEED);
                    // The camera rides on the hammer for the flight.
                    _cameraParentTransform.SetParent(_hammer);
                    _cameraParentTransform.localPosition = new Vector3(1f, 1.265f, -1.19f);
                    _cameraParentTransform.localRotation = Quaternion.Euler(37.66f, 317.3f, 240f);
                    _sway.StartSway(false);

                    // Release angle: a delta of 0 gives 45 degrees, and the accuracy check keeps
                    // it between 0 and 90.
                    float realAngle = GetAngleFromDelta(deltaAngle);

                    _distance = GetDistance(realAngle, _spinSpeed);
                    ComputeMovementParameters(realAngle, _distance);
                }

                break;

            case HammerThrowState.Fail:
                _powerBar.Hide();
                _tap.Hide();
                _holdIndicator.Hide();

                // The trigger is moved onto the hammer, so a collision switches the slide to a
                // fall.
                _hammerTrigger.SetParent(_hammerChildTransform);
                _hammerTrigger.OnHammerCollide = OnHammerCollide;

                float deltaAngle2 = GetDeltaAngle();
                // The parent is yawed away from its default by the aiming error, so the sideways
                // slide follows the missed direction.
                _hammerParent.localRotation = Quaternion.Euler(0f, DEFAULT_HAMMER_PARENT_ROTATION - deltaAngle2, 0f);
                _hammerParent.localPosition = new Vector3(0f, 1.5f, 0f);
                _hammer.SetParent(_hammerParent);

                _hammerFall = false;

                break;

            case HammerThrowState.Loose:
                _powerBar.Hide();
                _tap.Hide();
                _holdIndicator.Hide();
                _playerAnimator.GoToLoose();
                break;

            case HammerThrowState.Win:
                _playerAnimator.GoToWin();
                break;

            case HammerThrowState.FocusAvatar:
                _sway.StopSway();
                // The camera leaves the hammer for a fixed look-at pose.
                _cameraParentTransform.SetParent(transform);
                _cameraParentTransform.position = _lookAtTransform.position;
                _cameraParentTransform.rotation = _lookAtTransform.rotation;
                break;

            case HammerThrowState.Throw:
                _tap.Hide();
                _hammerUI.gameObject.SetActive(true);
                _holdIndicator.Hide();

                // The bar locks at the speed held since slow motion began, because only the Spin
                // branch decays it.
                float factor = (_spinSpeed - MIN_SPEED) / (MAX_SPEED - MIN_SPEED);
                _powerBar.UpdateBar( factor );

                _powerBar.Show();
                _powerBar.Lock(true);

                // Restores normal speed after the slow-motion phase.
                Time.timeScale = 1f;

                break;
            case HammerThrowState.SpinSlowDown:
                // Slow motion at a fifth of normal speed.
                Time.timeScale = .2f;
                _slowDownTimer = 0f;
                _powerBar.Hide();
                _tap.Hide();
                break;
            case HammerThrowState.Aim:
                _holdIndicator.SetTime(SPIN_TIMER_THRESHOLD, 0f);
                _holdIndicator.Show();
                // Only from here on can a press reach OnHold.
                _longRecognizer.enabled = true;
                break;
        }

        _hammerState = state;
        _hammerStateTime = 0f;
    }

    void SetupGestures()
    {
        _tapRecognizer = new TKTapRecognizer();
        _tapRecognizer.gestureRecognizedEvent += OnTap;

        // The long press moves Aim to Throw when recognized and Throw to Fly when completed.
        _longRecognizer = new TKLongPressRecognizer(0.001f, 1f, -1);
        _longRecognizer.gestureRecognizedEvent += OnHold;
        _longRecognizer.gestureCompleteEvent += OnRelease;

        TouchKit.addGestureRecognizer(_tapRecognizer);
        TouchKit.addGestureRecognizer(_longRecognizer);

        _longRecognizer.enabled = false;
    }

    void OnTap(TKTapRecognizer r)
    {
        // Taps count only while spinning. The cap of MAX_SPEED + 0.1 lets the bar overshoot full.
        if(_hammerState == HammerThrowState.Spin)
        {
            _spinSpeed += SPEED_GAIN;
            _spinSpeed = Mathf.Clamp(_spinSpeed, MIN_SPEED, MAX_SPEED + .1f);
        }
    }

    void OnHold(TKLongPressRecognizer r)
    {
        if(_hammerState == HammerThrowState.Aim)
        {
            // Unsubscribes taps for the rest of the attempt once the throw begins.
            _tapRecognizer.gestureRecognizedEvent -= OnTap;
            SetHammerState(HammerThrowState.Throw);
        }
    }

    void OnRelease(TKLongPressRecognizer r)
    {
        if(_hammerState == HammerThrowState.Throw)
        {
            // Release launches or fails the throw, then hides the aiming UI.
            SetHammerState(HammerThrowState.Fly);
            UpdateUIDirection();
            _hammerUI.gameObject.SetActive(false);
        }
    }

    private float GetDeltaAngle()
    {
        // Signed aiming error in degrees. Euler z lies in 0–360, so an arrow at 100 gives -30.
        return _arrowUITransform.localRotation.eulerAngles.z - PERFECT_ROTATION;
    }

    private float GetAngleFromDelta(float delta)
    {
        return delta + 45f;
    }

    /// <summary>
    /// Adds an angle term and a power term. The angle term is worth up to 30 at 45 degrees and
    /// falls linearly to 0 at 0 or 90; the power term is worth up to 50. Example: angle 55 with
    /// power 1.3 gives (1 - 10/45) * 30 ≈ 23.3 plus 0.8 * 50 = 40, about 63.3.
    /// </summary>
    private float GetDistance(float angle, float power)
    {
        float angleFactor = 1 - (Mathf.Abs(angle - 45f) / 45f);
        float angleDistance = angleFactor * 30f;

        float powerFactor = (power - MIN_SPEED) / (MAX_SPEED - MIN_SPEED);

        float powerDistance = powerFactor * 50f;
        return angleDistance + powerDistance;
    }

    /// <summary>
    /// Alpha is measured from vertical: its sine gives horizontal speed and its cosine vertical.
    /// Flight time is 90% of the distance over horizontal speed, and gravity is set so height
    /// returns to launch level at that time. Example: alpha 45 and d 60 give both speeds ≈ 24.75,
    /// _t = 54 / 24.75 ≈ 2.18 s and _g ≈ 22.7.
    /// </summary>
    private void ComputeMovementParameters(float alpha,float d)
    {
        _speedX = HAMMER_MOVEMENT_SPEED * Mathf.Sin(alpha * Mathf.Deg2Rad);
        _speedY = HAMMER_MOVEMENT_SPEED * Mathf.Cos(alpha * Mathf.Deg2Rad);
        d *= .9f;
        _t = d/_speedX;

        _g = 2.0f*_speedY / _t;

        _hammerT = 0f;
    }

    private void UpdateHammer()
    {
        // Evaluates the parabola at the elapsed flight time along the parent's local x axis.
        float x = _speedX * _hammerT;
        float y = _speedY * _hammerT - 0.5f * _g * _hammerT * _hammerT + _yOffset;

        _hammer.localPosition = new Vector3(x, y, 0f);

        // Tilt eases from 50 to 0 degrees over the first half of the flight, then from 360 to 310
        // (0 to -50) over the second.
        if(_hammerT < _t / 2)
        {
            _hammerRotationTransform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(50f, 0f, _hammerT / (_t / 2f)) );
        }
        else
        {
            _hammerRotationTransform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(360f, 310f, (_hammerT - (_t/2))/(_t / 2f)));
        }
        // Random-walks the yaw speed each frame around its starting 400 degrees per second.
        _hammerRotationSpeed += UnityEngine.Random.Range(-HAMMER_ROTATION_RANDOM_WINDOW, HAMMER_ROTATION_RANDOM_WINDOW);
        _hammerAcumRotation.y += Time.deltaTime * _hammerRotationSpeed;

        _hammerYRotationTransform.localRotation = Quaternion.Euler(_hammerAcumRotation);
        _hammerT += Time.deltaTime;
    }

    private void SetupHammerSpin()
    {
        // Restores the held pose in the hand using fixed rotation and offset values.
        _hammer.localRotation = _hammerSpinRotation;

        _hammer.localPosition = _hammerSpinPosition;

        _hammerRotationTransform.localPosition = new Vector3(0f, -1.314f, 0f);
        _hammerRotationTransform.localRotation = Quaternion.Euler(Vector3.zero);
        _hammerChildTransform.localRotation = Quaternion.Euler(Vector3.zero);

        _hammerRotationSubTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
    }

    private void SetupHammerFly()
    {
        // Moves the hammer from the hand onto the throw parent and clears the spin-pose offsets.
        // The flight yaw restarts from zero at HAMMER_ROTATION_SPEED.
        _hammer.SetParent(_hammerParent);
        _hammer.localRotation = _hammerFlyRotation;

        _hammerRotationTransform.localPosition = new Vector3(0, 0, 0);
        _hammerRotationTransform.localRotation = Quaternion.Euler(Vector3.zero);

        _hammerYRotationTransform.localPosition = new Vector3(0f, 0f, 0f);
        _hammerYRotationTransform.localRotation = Quaternion.Euler(Vector3.zero);

        _hammerRotationSubTransform.localRotation = Quaternion.Euler(new Vector3(20f, 0f, 0f));
        _hammerChildTransform.localRotation = Quaternion.Euler(new Vector3(0f, MAX_ANGLE, 0f));

        _hammerAcumRotation = Vector3.zero;
        _hammerRotationSpeed = HAMMER_ROTATION_SPEED;
    }

    private void OnHammerCollide()
    {
        // Callback given to the hammer trigger in the Fail state.
        _hammerFall = true;
    }

    #endregion
}
