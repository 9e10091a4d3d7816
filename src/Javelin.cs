/*
 * Runs a javelin minigame as a phase machine that UpdateState advances each frame: Run, Run2Throw,
 * Throw, Flight and Result. RunPhase sets the avatar's speed while it runs. Crossing the stop
 * trigger point fixes the throw force and starts a timed camera move. The Throw phase then slows
 * time so a rightward swipe can set the angle before the spear is launched. The spear's forward
 * travel from its release point becomes the score. JavelinSpear reports landing through
 * CanTriggerResults and TriggerFinalAnimationPhase, which schedules TriggerResultPhase and then
 * FinishGame. Reset restores the camera, avatar, spear and time scale, and both InitState and
 * FinishState call it.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Javelin : GameBase
{
    /// <summary>
    /// Every 0.5 seconds CalculateSway picks a new random drift rate per axis, up to ±0.65 units
    /// per second.
    /// </summary>
    private const float SWAY_VARIATION_TIME = .5f;
    private const float SWAY_VALUE = .65f;
    /// <summary>
    /// Length in seconds of the Run2Throw camera lerp. It is also used to predict how far ahead the
    /// avatar will be when that lerp ends.
    /// </summary>
    private const float RUN_TO_THROW_WAIT = 1f;
    private const float FLIGHT_TO_END_WAIT = 1f;
    /// <summary>
    /// Throw force is the normalised run speed × 1050 + 350, so a speed of 7.5 gives 350 and a
    /// speed of 16 gives 1400.
    /// </summary>
    private const float BASE_THROW_FORCE = 1050f;
    private const float MIN_THROW_FORCE = 350f;
    /// <summary>
    /// Once half of the throw animation has played, flight starts whether or not a swipe was
    /// accepted.
    /// </summary>
    private const float THROW_ACTION_THRESHOLD_NORM = .5f;
    private const float MAX_THROW_TIME = 3f;
    private const float MAX_THROW_ANGLE = 90f;

    private const float SCORE_THRESHOLD_GOLD = 1000f;
    private const float SCORE_THRESHOLD_SILVER = 600f;

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private JavelinSpear _spear;

    [SerializeField]
    private Transform _stopRunTriggerPoint;

    [SerializeField]
    private FollowObject _camFollowObject;

    [SerializeField]
    private TrailRenderer _javelinTrail;

    /// <summary>
    /// Lower bound for an accepted swipe angle and for the angle HUD. Without a swipe, the throw
    /// uses this value + 1.
    /// </summary>
    [SerializeField]
    private float _minThrowAngle;

    /// <summary>
    /// Lower clamp on the throw force, applied only when no swipe was accepted.
    /// </summary>
    [SerializeField]
    private float _minThrowForce = 1000f;

    [SerializeField]
    private float _maxThrowAngle = 55f;

    [SerializeField]
    private ParticleSystem _dirtyParticles;

    [SerializeField]
    private ParticleSystem _speedLinesParticles;

    private float _lastSwayTime;

    private AngleHUD _angleHUD;
    private Tap _tapHUD;
    private TKSwipeRecognizer _swipeRecognizer;
    private float _touchDelta;
    private float _transitionStartTime;
    private Vector3 _transitionStartPos, _transitionStartRot;
    private float _endSpeed;
    private float _throwForce;
    private float _throwAngle;
    /// <summary>
    /// Set when the swipe is recognised. It is the origin of every angle measured during the throw.
    /// </summary>
    private Vector2 _swipeStartPoint;
    /// <summary>
    /// Forward travel of the spear × 1.18, which GetScore turns into points.
    /// </summary>
    private float _spearDistanceReached;
    private Vector3 _spearThrowPos;
    /// <summary>
    /// Becomes true on the first accepted swipe. From then on the throw angle no longer follows the
    /// finger.
    /// </summary>
    private bool _swipeForThrowPerformed;
    private Vector3 _lateralCamPos;
    /// <summary>
    /// Accumulated camera sway, each axis clamped to ±0.5. _offset is the drift per second
    /// currently added to it.
    /// </summary>
    private Vector3 _totalOffset = Vector3.zero;
    private Vector3 _offset = Vector3.zero;
    /// <summary>
    /// Side-on camera rotation reached at the end of the Run2Throw transition.
    /// </summary>
    private Vector3 _lateralCamRot = new Vector3(0f, 270f, 0f);
    private Vector3 _targetOffset, _fromOffset;
    private Vector3 _camOriginalPos, _camOriginalRot;
    private JavelinAnimatorController _modelAnimator;
    private RunPhase _runPhase;
    private PowerBarHUD _powerBar;
    private Tween _delayCall;
    /// <summary>
    /// Seconds the flight camera takes to move from its release-time offset to _targetOffset.
    /// Vector3.Lerp clamps t, so after that the offset stays at the target.
    /// </summary>
    private float _camToJavelinDuration = .25f;
    private GamePhase _currGamePhase;
    private AudioObject _currentRun;

    private enum GamePhase
    {
        None,
        Run,
        Run2Throw,
        Throw,
        Flight,
        Result
    }

    protected override float AnimationTimeout
    {
        get
        {
            return 2f;
        }
    }

    public override string GetName()
    {
        return LM.game.javelin.title;
    }

    public override string GetTutorial()
    {
        return LM.game.javelin.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.javelin.tip;
    }

    /// <summary>
    /// Maps a speed of 7.5 to 0 and 16 to 1, for example 12 → 0.53. It is not clamped, so speeds
    /// outside that range fall outside 0..1.
    /// </summary>
    private float NormalisedAvatarZSpeed
    {
        get
        {
            return (_model._movement.speed.z - 7.5f) / 8.5f;
        }
    }

    public float AvatarSpeedZ
    {
        get
        {
            return _model._movement.speed.z;
        }

        set
        {
            _model._movement.speed.z = value;
        }
    }

    public Vector3 AvatarPosition
    {
        get
        {
            return _model.transform.localPosition;
        }

        set
        {
            _model.transform.localPosition = value;
        }
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] { typeof(TapTutorialHUD), typeof(JavelingAimHUD) };
    }

    public override void InitState()
    {
        base.InitState();

        _totalOffset = Vector3.zero;
        _offset = Vector3.zero;
        _lastSwayTime = 0f;

        GM.LoadEnviroment(Enviroments.Stadium, _environment);
        AudioController.Play("UI_AmbianceLoop_Stadium").FadeIn(.5f);

        // The camera starts at the avatar's position plus the RunPhase offset. That pose is saved
        // as the original that Reset restores.
        _cameraModel.transform.localPosition = new Vector3(_model.transform.localPosition.x + RunPhase.CAM_POS_OFFSET.x,
            _model.transform.localPosition.y + RunPhase.CAM_POS_OFFSET.y,
            _model.transform.localPosition.z + RunPhase.CAM_POS_OFFSET.z);
        _cameraModel.transform.localRotation = Quaternion.Euler(RunPhase.CAM_ROT_EULER);
        _camOriginalPos = _cameraModel.transform.localPosition;
        _camOriginalRot = _cameraModel.transform.localEulerAngles;

        // On the first init, _runPhase, _modelAnimator and _swipeRecognizer are still null here,
        // so Reset skips their branches.
        Reset();

        _runPhase = new RunPhase();
        _powerBar = UI.GetHUD<PowerBarHUD>();
        _tapHUD = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();

        // The spear hangs from the right finger bone at a fixed local pose until ThrowWithForce
        // returns it to its original parent.
        _model.Avatar.Attach(_spear.transform, Bones.RightFinger);
        _spear.LocalPosition = new Vector3(.021f, -.0223f, -.0043f);
        _spear.LocalRotation = Quaternion.Euler(80f, 180f, 180f);

        _modelAnimator = new JavelinAnimatorController();
        _modelAnimator.Initialize(_model.Avatar);

        GestureInit();
        UIInit();
        CountDown();
    }

    public override bool UpdateState()
    {
        // Once the countdown is over, RunPhase updates the avatar's speed every frame in every
        // phase.
        if (_gameState != GameState.CountDown)
        {
            UpdatePlayerMove();
        }

        switch (_currGamePhase)
        {
            case GamePhase.Run:
                ParticleSystem.EmissionModule pEmission = _speedLinesParticles.emission;
                ParticleSystem.MinMaxCurve minMaxCurve = pEmission.rate;
                // Speed-line emission rate runs from 1 at normalised speed 0 to 6 at normalised
                // speed 1.
                float newEmission = _runPhase.Values.normalizedSpeed * 5 + 1;
                minMaxCurve.constantMin = newEmission;
                minMaxCurve.constantMax = newEmission;
                pEmission.rate = minMaxCurve;
                if (_model.transform.position.z >= _stopRunTriggerPoint.position.z)
                {
                    TriggerRun2ThrowPhase();
                }
                break;

            case GamePhase.Run2Throw:
                // With the time scale at 1, normTime is 0.5 after 0.5 seconds. Lerp clamps it, and
                // the phase switches at 1.
                float timeGone = Time.time - _transitionStartTime;
                float normTime = timeGone / RUN_TO_THROW_WAIT;
                _cameraModel.transform.localPosition = Vector3.Lerp(_transitionStartPos, _lateralCamPos, normTime);
                _cameraModel.transform.localEulerAngles = Vector3.Lerp(_transitionStartRot, _lateralCamRot, normTime);
                if (normTime >= 1f)
                {
                    TriggerThrowPhase();
                }
                break;

            case GamePhase.Throw:
                _dirtyParticles.Stop();
                _speedLinesParticles.Stop();

                Vector2 swipePos = _swipeRecognizer.GetTrackedTouchPos();

                // The angle follows the tracked touch live until a swipe is accepted, and only
                // while the touch x is non-negative.
                if (!_swipeForThrowPerformed && swipePos.x >= 0)
                {
                    Vector2 dir = swipePos - _swipeStartPoint;
                    SetThrowAngle(GetWrapedAngleFromDir(dir));
                }

                // The throw animation runs at time scale 0.2. Without an accepted swipe, the angle
                // falls back to the minimum + 1 and the force is clamped to [_minThrowForce,
                // 1400].
                if (_modelAnimator.GetNormTimeOf(_modelAnimator.ThrowHash) >= THROW_ACTION_THRESHOLD_NORM)
                {
                    if (!_swipeForThrowPerformed)
                    {
                        SetThrowAngle(_minThrowAngle + 1);
                        _throwForce = Mathf.Clamp(_throwForce, _minThrowForce, BASE_THROW_FORCE + MIN_THROW_FORCE);
                    }

                    TriggerFlightPhase();
                }

                break;

            case GamePhase.Flight:
                if (_spear != null)
                {

                    // For example, 50 units of z travel since release give a distance of 59.
                    _spearDistanceReached = (_spear.Position.z - _spearThrowPos.z) * 1.18f;
                    _spear.UpdateSpearEndPointing();

                    // Measured from the Time.time that TriggerFlightPhase stored, so this reaches
                    // 1 after _camToJavelinDuration seconds.
                    float normalizedTime = (Time.time - _transitionStartTime) / _camToJavelinDuration;
                    Vector3 transitionOffset = Vector3.Lerp(_fromOffset, _targetOffset, normalizedTime);
                    CalculateSway();
                    // The spear-relative offset is the lerped transition offset plus the random
                    // sway. GoToObject then places the camera even though following is switched
                    // off.
                    _camFollowObject.offset = transitionOffset + _totalOffset;
                    _camFollowObject.GoToObject();

                    _cameraModel.transform.localEulerAngles = Vector3.Lerp(_transitionStartRot, RunPhase.CAM_ROT_EULER, normalizedTime);
                }
                break;

            case GamePhase.Result:
                break;
        }

        _gameSM.Update();

        if (_gameState == GameState.Play)
        {
            if (CheckWinningConditions())
            {
                FinishGame();
            }

            UpdateUI();
        }

        // The avatar keeps moving while the throw animation has any progress. Its speed is
        // multiplied by the avatar's speed curve each frame, so the slowdown compounds.
        bool animatingThrow = _modelAnimator.GetNormTimeOf(_modelAnimator.ThrowHash) > 0f;
        bool toMove = (_currGamePhase == GamePhase.Run || animatingThrow || _currGamePhase == GamePhase.Run2Throw) && _gameState != GameState.CountDown;
        if (toMove)
        {
            if (animatingThrow)
            {
                AvatarSpeedZ *= _model.Avatar.GetSpeedCurve();
            }
            _model.Move();
        }

        return _gameState == GameState.EndGame;
    }

    /// <summary>
    /// Kills the pending delayed result call so that TriggerResultPhase cannot fire after this
    /// state ends.
    /// </summary>
    public override void FinishState()
    {
        Reset();
        if (_delayCall != null)
        {
            _delayCall.Kill();
        }

        base.FinishState();
    }

    protected override void StartGame()
    {
        base.StartGame();

        _tapHUD.Init();
        _tapHUD.SetSpeed(.1f);
        _dirtyParticles.Play();
        _speedLinesParticles.Play();
        // The swipe recognizer stays off during the run and is enabled only in TriggerThrowPhase.
        EnableThrowRecognizers(false);
        _modelAnimator.GoToRun();
        _runPhase.StartRun();
        _powerBar.Show();

        _currentRun = AudioController.Play("Shared_RunLoop1", _model.transform);
        AudioController.Play("Shared_Whistle");

        _currGamePhase = GamePhase.Run;
    }

    protected override void FinishGame()
    {
        // Plays the lose or win animation depending on whether the score reaches WIN_TRESHOLD.
        if (GetScore() < WIN_TRESHOLD)
        {
            _modelAnimator.GoToLose();
        }
        else
        {
            _modelAnimator.GoToWin();
        }

        _angleHUD.Finish();

        base.FinishGame();
    }

    protected virtual void GestureInit()
    {
        // The recognizer listens for rightward swipes and starts disabled. The recognised event
        // stores the start point, and the complete event tries to lock the angle.
        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Right, .25f, 4f);
        _swipeRecognizer.gestureCompleteEvent += OnSwipeComplete;
        _swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognizer;
        _swipeRecognizer.enabled = false;

        TouchKit.addGestureRecognizer(_swipeRecognizer);
    }

    /// <summary>
    /// Every 0.5 seconds this picks a new random drift rate in [-0.65, 0.65] per axis. On the other
    /// frames it integrates that rate into _totalOffset, clamped to ±0.5. A rate of 0.6 held for
    /// 0.5 seconds adds 0.3. The frame that picks a new rate adds nothing.
    /// </summary>
    private void CalculateSway()
    {
        if (Time.time - _lastSwayTime > SWAY_VARIATION_TIME)
        {
            //new offset
            _offset.x = UnityEngine.Random.Range(-SWAY_VALUE, SWAY_VALUE);
            _offset.y = UnityEngine.Random.Range(-SWAY_VALUE, SWAY_VALUE);
            _offset.z = UnityEngine.Random.Range(-SWAY_VALUE, SWAY_VALUE);
            _lastSwayTime = Time.time;
        }
        else
        {
            _totalOffset.x = Mathf.Clamp(_totalOffset.x + _offset.x * Time.deltaTime, -.5f, .5f);
            _totalOffset.y = Mathf.Clamp(_totalOffset.y + _offset.y * Time.deltaTime, -.5f, .5f);
            _totalOffset.z = Mathf.Clamp(_totalOffset.z + _offset.z * Time.deltaTime, -.5f, .5f);
        }
    }

    private void UIInit()
    {
        _angleHUD = UI.GetHUD<AngleHUD>();
        _angleHUD.Init();
        _angleHUD.SetAngleClamp(_minThrowAngle, _maxThrowAngle);
        _angleHUD.Hide();
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // During Run the bar shows the live speed. Afterwards it shows the speed locked at the
        // stop trigger.
        float showPercent = _currGamePhase == GamePhase.Run ? _runPhase.Values.normalizedSpeed : _endSpeed;

        _powerBar.UpdateBar(showPercent);
        _angleHUD.UpdateAngle(_throwAngle);
    }

    /// <summary>
    /// The score is the distance cubed / 350, clamped to 0..1500. A distance of 70 gives 980, a
    /// distance of 80 gives about 1463, and the cap is reached near 80.7. A negative distance gives
    /// 0.
    /// </summary>
    public override float GetScore()
    {
        return Mathf.Clamp(Mathf.Pow(_spearDistanceReached, 3) / 350, 0, 1500f);
    }

    /// <summary>
    /// The null checks let this run before InitState has created the collaborators. It restores a
    /// time scale of 1 because the throw phase slows time.
    /// </summary>
    private void Reset()
    {
        if (_swipeRecognizer != null)
        {
            _swipeRecognizer.gestureCompleteEvent -= OnSwipeComplete;
            _swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognizer;
        }

        if (_cameraModel != null)
        {
            _cameraModel.transform.localPosition = _camOriginalPos;
            _cameraModel.transform.localEulerAngles = _camOriginalRot;
        }

        if (_model != null)
        {
            _model.Reset();
            SetCamFollow(true, _model.transform);
        }

        if (_modelAnimator != null)
        {
            _modelAnimator.GoToIdle();
        }

        if (_runPhase != null)
        {
            _powerBar.Hide();
            _runPhase.DisableTaps();
        }

        if (_spear != null)
        {
            _spear.Reset();
        }

        Time.timeScale = 1;
        _spearDistanceReached = 0f;
        _swipeForThrowPerformed = false;
        _javelinTrail.enabled = false;
        // 7.5 is the speed that NormalisedAvatarZSpeed maps to 0.
        AvatarSpeedZ = 7.5f;
        _currGamePhase = GamePhase.None;
    }

    /// <summary>
    /// Feeds the current speed to RunPhase and takes its result as the new speed. The normalised
    /// speed drives the run animation.
    /// </summary>
    private void UpdatePlayerMove()
    {
        _runPhase.UpdateRun(AvatarSpeedZ);
        AvatarSpeedZ = _runPhase.Values.speed;
        _modelAnimator.SetRunSpeed(_runPhase.Values.normalizedSpeed);
    }

    /// <summary>
    /// The angle is measured from the recognised start point to the last point, in degrees wrapped
    /// by Utils.WrapValue. Only the first swipe inside [_minThrowAngle, _maxThrowAngle] is
    /// accepted, and it restores normal time so the throw animation finishes quickly.
    /// </summary>
    private void OnSwipeComplete(TKSwipeRecognizer swipeObj)
    {
        Vector2 dragPos = swipeObj.lastPoint;
        Vector2 dir = dragPos - _swipeStartPoint;
        float dragAngle = GetWrapedAngleFromDir(dir);

        if (dragAngle <= _maxThrowAngle && dragAngle >= _minThrowAngle && !_swipeForThrowPerformed)
        {
            SetThrowAngle(dragAngle);
            _swipeForThrowPerformed = true;
            Time.timeScale = 1;
        }
    }

    private void OnSwipeRecognizer(TKSwipeRecognizer swipeObj)
    {
        _swipeStartPoint = swipeObj.startPoint;
    }

    public void TriggerRun2ThrowPhase()
    {
        _currGamePhase = GamePhase.Run2Throw;
        _tapHUD.Finish();
        _powerBar.Lock();

        // A speed of 12 gives a normalised value of about 0.53 and a force of about 906.
        _throwForce = NormalisedAvatarZSpeed * BASE_THROW_FORCE + MIN_THROW_FORCE;
        _endSpeed = NormalisedAvatarZSpeed;
        AvatarSpeedZ = 7.5f;
        _transitionStartTime = Time.time;
        _transitionStartPos = _cameraModel.transform.localPosition;
        _transitionStartRot = _cameraModel.transform.localEulerAngles;
        _lateralCamPos = _cameraModel.transform.localPosition;
        // The camera target is moved in z to where the avatar will be after 1 second at 7.5, then
        // shifted 0.8 right and 0.8 down. Following is switched off so the lerp alone drives the
        // camera.
        _lateralCamPos.z = _model.transform.localPosition.z + AvatarSpeedZ * RUN_TO_THROW_WAIT;
        _lateralCamPos.x += .8f;
        _lateralCamPos.y -= .8f;
        SetCamFollow(false);

        _runPhase.DisableTaps();
    }

    public void TriggerThrowPhase()
    {
        _currentRun.Stop();
        _currGamePhase = GamePhase.Throw;
        SetCamFollow(true);
        _powerBar.Hide();
        _modelAnimator.GoToThrow();
        // Slows the game to a fifth of normal speed, which gives the player time to swipe during
        // the throw animation.
        Time.timeScale = .2f;
        _angleHUD.Show();
        _transitionStartTime = Time.unscaledTime;

        EnableThrowRecognizers(true);
    }

    public void TriggerFlightPhase()
    {
        _javelinTrail.enabled = true;
        _currGamePhase = GamePhase.Flight;
        AudioController.Play("Shared_Airtime", _spear.transform);
        Time.timeScale = 1;
        if (_model.Avatar.Gender == Gender.Male)
        {
            AudioController.Play("Shared_Grunt_male", _model.transform);
        }
        else if (_model.Avatar.Gender == Gender.Female)
        {
            AudioController.Play("Shared_Grunt_female", _model.transform);
        }

        // Makes the spear the follow target with following off. UpdateState positions the camera
        // manually each flight frame.
        SetCamFollow(false, _spear.transform);

        _transitionStartTime = Time.time;
        _transitionStartRot = _cameraModel.transform.localEulerAngles;
        _targetOffset = RunPhase.CAM_POS_OFFSET - new Vector3(.45f, .71f, .37f);
        // A world-space camera-to-spear offset, so the flight lerp starts from where the camera
        // already is.
        _fromOffset = _cameraModel.transform.position - _spear.transform.position;

        EnableThrowRecognizers(false);

        _angleHUD.Hide();

        if (_spear != null)
        {
            _spearThrowPos = _spear.Position;
            _spearDistanceReached = 0f;
            // Rotating the right vector by the angle about z gives (cos, sin, 0). x is then moved
            // to z, so the throw goes forward and up. For example, 45° gives (0, 0.707, 0.707).
            Vector3 dir = Quaternion.AngleAxis(_throwAngle, Vector3.forward) * Vector3.right;
            dir.z = dir.x;
            dir.x = 0;
            _spear.ThrowWithForce(dir * _throwForce);
        }
    }

    /// <summary>
    /// Called by the spear on landing. The result phase follows FLIGHT_TO_END_WAIT seconds later,
    /// and the tween handle is kept so FinishState can kill it.
    /// </summary>
    public void TriggerFinalAnimationPhase()
    {
        _currGamePhase = GamePhase.Result;
        AudioController.Stop("Shared_Airtime");
        _delayCall = DOVirtual.DelayedCall(FLIGHT_TO_END_WAIT, TriggerResultPhase);
    }

    public void TriggerResultPhase()
    {
        _camFollowObject.IsFollowing = false;
        // A fixed camera pose for the result shot, with following switched off so it stays put.
        _cameraModel.transform.localPosition = new Vector3(1.67f, 1.442f, -40.49f);
        _cameraModel.transform.localEulerAngles = new Vector3(16.5f, 220.7f, 0);
        FinishGame();
    }

    private void SetThrowAngle(float angle)
    {
        _throwAngle = angle;
    }

    private void EnableThrowRecognizers(bool enabled)
    {
        _swipeRecognizer.enabled = enabled;
    }

    /// <summary>
    /// Only collisions during Flight count. TriggerFinalAnimationPhase leaves Flight, so later
    /// collisions are ignored.
    /// </summary>
    public bool CanTriggerResults()
    {
        return _currGamePhase == GamePhase.Flight;
    }

    /// <summary>
    /// Without a target, the previous target is kept. SetPositions runs only when following is
    /// enabled.
    /// </summary>
    private void SetCamFollow(bool follow, Transform target = null)
    {
        if (target != null)
        {
            _camFollowObject.SetTarget(target);
        }
        _camFollowObject.IsFollowing = follow;

        if (follow)
        {
            _camFollowObject.SetPositions();
        }
    }

    private float GetWrapedAngleFromDir(Vector2 dir)
    {
        //Atan2 returns radians.
        return Utils.WrapValue(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg, 360);
    }
}
