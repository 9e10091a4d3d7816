/*
 * Runs a tilt-steered sailing minigame. InitState resets the boat, HUDs, counters and callbacks
 * and then starts the countdown, and StartGame calibrates the accelerometer and applies forward
 * force. During play, each FixedUpdate pushes the boat forward and turns the accelerometer tilt
 * into yaw, a smoothed roll and a steering animation frame, while velocity and angular velocity
 * are clamped in every state. Buoy callbacks count gates and add time for misses, UpdateState adds
 * up the elapsed time, and the finish collider ends the game with a score derived from that time.
 */
using DG.Tweening;
using UnityEngine;

public class Sailing : GameBase, IState
{
    /// <summary>
    /// Forward force placed on the ConstantForce component in StartGame and set back to zero in
    /// FinishGame.
    /// </summary>
    private const float CONSTANT_FORCE = 100.0f;
    /// <summary>
    /// Extra force added relative to the boat's facing on every FixedUpdate during play, so this
    /// push turns with the boat.
    /// </summary>
    private const float DIRECTIONAL_FORCE = 900.0f;
    private const float MAX_VELOCITY = 8.5f;
    private const float MAX_ANGULAR_VELOCITY = 0.9f;
    private const float MAX_ROTATION = 360;
    private const float MIN_ROTATION = 0;

    private const float _firstHalfOffset = 0.35f;
    private const float _secondHalfOffset = 0.65f;
    /// <summary>
    /// Limit in either direction for both the clamped tilt reading and the animated lean.
    /// </summary>
    private const float _range = 0.8f; 
    /// <summary>
    /// Rate per second at which the lean changes; going from 0 to the 0.8 limit takes 1.6 s.
    /// </summary>
    private const float _animSpeed = 0.5f; 

    [SerializeField]
    private Transform _environment;

    /// <summary>
    /// Inverse of the device pose captured in StartGame; GetAccelerometer uses it to read tilt
    /// relative to that pose.
    /// </summary>
    private Matrix4x4 _calibrationMatrix;
    private Vector3 _initialAcceleration = Vector3.zero;
    [SerializeField]
    private PlayerModelPhysics _boatPhysics;

    /// <summary>
    /// Time.time of the last missed buoy; UpdateState sets it back to 0 once more than a second has
    /// passed.
    /// </summary>
    private float _penaltyTimer;
    /// <summary>
    /// Elapsed play time in seconds, plus 3 s for each missed buoy; the score is derived from it.
    /// </summary>
    private float _timeCounter;
    [SerializeField]
    private Sprite _gateIcon;
    [SerializeField]
    private PoleTrigger[] _buoys;
    /// <summary>
    /// Cached score, computed by the first GetScore call made after all gates have passed and reset
    /// in InitState.
    /// </summary>
    private float _score;
    [SerializeField]
    private AvatarController _boatAvatar;

    private SailingAnimatorController _sailingController;
    private float _lastTimeImpacted;
    /// <summary>
    /// Smoothed lean between -0.8 and 0.8 that drives the steering animation and the boat's roll.
    /// </summary>
    private float _animRotation = 0.0f;
    /// <summary>
    /// Last accepted tilt value; it changes only when the reading moves by more than 0.1, so small
    /// jitter does not flip the lean.
    /// </summary>
    private float _lastRotation = 0.0f;
    /// <summary>
    /// Count of buoys that have reported, whether hit or missed.
    /// </summary>
    private float _gates;

    [SerializeField]
    private ColliderTrigger _finishCollider;

    private Gyro _tiltGesture;

    private ResultTextHUD _resultHUD;
    [SerializeField]
    private GameObject _trailParticles;

    /* -- GameInfo -- */
    public override string GetName()
    {
        return LM.game.sailing.title;
    }

    public override string GetTutorial()
    {
        return LM.game.sailing.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.sailing.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[] { typeof(TiltTutorialHUD) };
    }

    public override float GetScore()
    {
        // Returns 0 until every buoy has reported; after that the score comes from the elapsed
        // time.
        if (_gates < _buoys.Length)
        {
            return 0;
        }
        else
        {
            // Once a positive score is stored, later calls return it without recomputing.
            if (_score <= 0)
            {
                // Inverse cube of the time: 30 s gives 2550000 / 27000 ≈ 94.4, and 20 s gives
                // 2550000 / 8000 ≈ 318.8.
                _score = 2550000f / (_timeCounter * _timeCounter * _timeCounter);
            }

            return _score;
        }
    }

    /* -- Class IState -- */
    public override void InitState()
    {
        base.InitState();

        _boatPhysics.Reset();
        _trailParticles.SetActive(false);

        _tiltGesture = UI.GetHUD<GesturesHUD>().GetGesture<Gyro>();
        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();
        _cameraModel.transform.localPosition = new Vector3(0, 3, -7);
        _cameraModel.transform.localEulerAngles = Vector3.zero;

        // The boat, model and camera go back to fixed local poses, so every run starts from the
        // same place.
        _boatPhysics.transform.localPosition = Vector3.zero;
        _boatPhysics.transform.localEulerAngles = Vector3.zero;

        _model.transform.localPosition = new Vector3(0, 0.037f, 0f);
        _model.transform.localEulerAngles = Vector3.zero;

        GM.LoadEnviroment(Enviroments.Beach, _environment);
        AudioController.Play("UI_AmbianceLoop_Beach").FadeIn(0.5f);

        // These counters are cleared here; GetScore needs _score to be 0 so that it computes the
        // score again.
        _penaltyTimer = 0;
        _timeCounter = 0;
        _score = 0;
        _animRotation = 0;
        _lastRotation = 0;
        _gates = 0;

        // A new animator controller is built each run, bound to the player avatar and the boat
        // avatar, and set to frame 0.35, which is the frame CalculatePlayerMove uses for zero
        // lean.
        _sailingController = new SailingAnimatorController();
        _sailingController.Initialize(_model.Avatar);
        _sailingController.SetBoatController(_boatAvatar);
        _sailingController.SetAnimStateTime(_firstHalfOffset);

        // Collision, finish and buoy callbacks are connected before CountDown is called.
        _boatPhysics.GetComponent<ColliderCollision>().SetCallback(OnImpact, null, _boatPhysics.name);
        _finishCollider.SetCallback(CheckGoal, null);

        for (int i = 0; i < _buoys.Length; i++)
        {
            _buoys[i].SetStateCallback(PoleReached, null);
        }

        CountDown();
    }

    private void OnImpact(Collision collision)
    {
        // Sounds play at most once every 2 s of Time.time, and impacts in between are ignored; an
        // avatar of neither listed gender gets only the impact sound.
        if (Time.time - _lastTimeImpacted > 2)
        {
            AudioController.Play("Shared_Impact", _boatPhysics.transform);

            if (_model.Avatar.Gender == Gender.Male)
                AudioController.Play("Shared_Grunt_male", _model.transform);
            else if (_model.Avatar.Gender == Gender.Female)
                AudioController.Play("Shared_Grunt_female", _model.transform);

            _lastTimeImpacted = Time.time;
        }
    }

    private void CheckGoal(Collider collider)
    {
        // Only a collider whose name contains BoatPlayerModel ends the game; anything else
        // entering the finish trigger is ignored.
        if (collider.name.Contains("BoatPlayerModel"))
        {
            FinishGame();
        }
    }

    protected override bool CheckWinningConditions()
    {
        // The round ends when GetTimeLeft reaches zero or below; the achievement flag is fixed at
        // false.
        bool time = GetTimeLeft() <= 0;
        bool achievement = false;

        return time || achievement;
    }

    protected override void StartGame()
    {
        base.StartGame();
        _trailParticles.SetActive(true);

        // The tilt gesture prompt starts after 0.5 s and finishes at 4 s, whatever the game state
        // is by then.
        DOVirtual.DelayedCall(0.5f, _tiltGesture.Init);
        DOVirtual.DelayedCall(4, _tiltGesture.Finish);

        _boatPhysics.ConstForce.force = new Vector3(0, 0, CONSTANT_FORCE);

        // Calibration captures the device pose at the moment play starts, so that pose becomes
        // neutral steering.
        CalibrateAccelerometer();

        AudioController.Play("Sailing_WindBlowing").FadeIn(0.5f);
    }

    protected override void FinishGame()
    {
        // The forward force is removed before the win or lose choice; the GetScore call here also
        // fixes the cached score.
        _boatPhysics.ConstForce.force = new Vector3(0, 0, 0);

        if (GetScore() >= WIN_TRESHOLD)
        {
            _sailingController.GoToWin();
        }
        else
        {
            _sailingController.GoToLose();
        }

        _tiltGesture.Hide();
        _resultHUD.Hide();

        base.FinishGame();
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            // Clears the penalty marker set by PoleReached one second after the miss.
            if (_penaltyTimer != 0 && Time.time - _penaltyTimer > 1)
            {
                _penaltyTimer = 0;
            }

            // Elapsed time grows only in Play, so the countdown and the finish are not counted.
            _timeCounter += Time.deltaTime;
        }

        return base.UpdateState();
    }

    public override void FinishState()
    {
        _trailParticles.SetActive(false);
        _resultHUD.Hide();

        base.FinishState();
    }

    private void PoleReached(bool state)
    {
        if (_gameState == GameState.Play)
        {
            // Buoy reports are ignored outside Play. A miss (state false) shows Miss and adds 3 s
            // to the time, which lowers the score, and both hits and misses count as a gate.
            if (!state)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Miss);
                _penaltyTimer = Time.time;

                _timeCounter += 3;
            }
            else
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Good);
            }

            _gates++;
        }
    }

    private void CalculatePlayerMove()
    {
        if (_gameState == GameState.Play)
        {
            // The force is relative to the boat's facing, so after a turn it pushes along the new
            // heading.
            _boatPhysics.rigidbody.AddRelativeForce(new Vector3(0, 0, DIRECTIONAL_FORCE), ForceMode.Force);

            // The calibrated reading is doubled, then only x is clamped to ±0.8: a calibrated x of
            // 0.3 becomes 0.6, and 0.5 becomes 1.0, which is clamped to 0.8.
            var accelerometer = GetAccelerometer() * 2.0f;
            accelerometer = new Vector3(Mathf.Clamp(accelerometer.x, -_range, _range), accelerometer.y, accelerometer.z);

            // Changes of 0.1 or less keep the previous value.
            if (Mathf.Abs(_lastRotation - accelerometer.x) > 0.1f)
            {
                _lastRotation = accelerometer.x;
            }

            // Beyond ±0.1 the lean moves toward the matching limit at 0.5 per second. Inside that
            // band it moves back toward 0 at the same rate and stops at 0 instead of overshooting.
            if (_lastRotation < -0.1f)
            {
                if (_animRotation > -_range)
                {
                    _animRotation -= _animSpeed * Time.deltaTime;
                }
                else
                {
                    _animRotation = -_range;
                }
            }
            else if (_lastRotation > 0.1f)
            {
                if (_animRotation < _range)
                {
                    _animRotation += _animSpeed * Time.deltaTime;
                }
                else
                {
                    _animRotation = _range;
                }
            }
            else if (_animRotation > 0)
            {
                _animRotation -= _animSpeed * Time.deltaTime;
                if (_animRotation < 0)
                {
                    _animRotation = 0;
                }
            }
            else if (_animRotation < 0)
            {
                _animRotation += _animSpeed * Time.deltaTime;
                if (_animRotation > 0)
                {
                    _animRotation = 0;
                }
            }
                
            // Maps the lean onto the animation's normalized time: -0.8..0 onto 0..0.35 and 0..0.8
            // onto 0.35..1, with exactly 0 staying at 0.35.
            float animTime = _firstHalfOffset;

            if (_animRotation < 0)
            {
                animTime = Utils.Map(_animRotation, -_range, 0f, 0f, _firstHalfOffset);
            }
            else
            if ( _animRotation > 0 )
            {
                animTime = Utils.Map(_animRotation, 0f, _range, _firstHalfOffset, 1f);
            }
            
            _sailingController.SetAnimStateTime(animTime);

            //A little adjust between boat and model for visual purposes, otherwise they will be some angular falsehood   
            float offsetRot = _animRotation;
            // The lean's size shrinks by 0.2 without crossing zero: 0.5 becomes 0.3, and 0.15
            // becomes 0.
            if (offsetRot < 0)
            {
                offsetRot += Mathf.Clamp(0.2f, 0, -offsetRot);
            }
            else
            if (offsetRot > 0)
            {
                offsetRot -= Mathf.Clamp(0.2f, 0, offsetRot);
            }

            // Yaw adds the clamped tilt on every fixed step, so 0.8 adds 0.8 degrees per step.
            // Roll is set outright to -15 degrees per unit of reduced lean, so 0.3 gives -4.5.
            _boatPhysics.transform.localEulerAngles = new Vector3(0, _boatPhysics.transform.localEulerAngles.y + accelerometer.x, -offsetRot * 15f);
            // The camera's roll is set to the negative of the boat's roll, which offsets the
            // boat's tilt in the view.
            _cameraModel.transform.localEulerAngles = new Vector3(_cameraModel.transform.localEulerAngles.x, _cameraModel.transform.localEulerAngles.y, -_boatPhysics.transform.localEulerAngles.z);
            
        }
    }

    /* -- Accelerometer calibration -- */
    private void CalibrateAccelerometer()
    {
        // The rotation turns (0,0,-1) onto the current reading, and its inverse brings later
        // readings back, so holding this same pose reads along (0,0,-1) with an x of 0.
        _initialAcceleration = Input.acceleration;

        var rotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), _initialAcceleration);
        _calibrationMatrix = Matrix4x4.TRS(Vector3.zero, rotation, new Vector3(1, 1, 1)).inverse;
    }

    // Applies the calibration-matrix to the accelerometer reading
    private Vector3 GetAccelerometer()
    {
        return _calibrationMatrix.MultiplyVector(Input.acceleration);
    }

    private void FixedUpdate()
    {
        // Steering runs only in Play, but the clamps below apply in every state.
        if (_gameState == GameState.Play)
        {
            CalculatePlayerMove();
        }

        // Limit the maximum allowable movement speed
        // We clamp the magnitude of the velocity vector to a specified value
        _boatPhysics.rigidbody.velocity = Vector3.ClampMagnitude(_boatPhysics.rigidbody.velocity, MAX_VELOCITY);
        // Angular velocity is also capped, at 0.9 radians per second.
        _boatPhysics.rigidbody.angularVelocity = Vector3.ClampMagnitude(_boatPhysics.rigidbody.angularVelocity, MAX_ANGULAR_VELOCITY);

        // Limit rotation
        if(_model.transform.eulerAngles.y > MAX_ROTATION)
        {
            if (_model.transform.eulerAngles.y < 180)
            {
                _boatPhysics.rigidbody.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, MAX_ROTATION, transform.eulerAngles.z));
                _boatPhysics.rigidbody.angularVelocity = Vector3.zero;
            }
        }

        if ( _model.transform.eulerAngles.y < MIN_ROTATION)
        {
            if (_model.transform.eulerAngles.y > 180)
            {
                _boatPhysics.rigidbody.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, MIN_ROTATION, transform.eulerAngles.z));
                _boatPhysics.rigidbody.angularVelocity = Vector3.zero;
            }
        }

    }// FixedUpdate

}// Sailing
