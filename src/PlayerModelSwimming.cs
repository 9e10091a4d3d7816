/*
 * Drives a swimmer's player model: it owns a splash emitter, two arm-stroke emitters and a
 * SwimmingGameController, and exposes race values (speed, distance, time, direction, goal flag) as
 * read-write properties. SetSwimmingController must run first: it creates the controller, zeroes
 * the race values and parents the emitters to the avatar at fixed local poses. TurnParticles flips
 * the emitters to face the other way, UnattachParticles hands them back to this object and hides
 * them, and UnsetSwimmingController drops the controller. Each frame Update reads the controller's
 * animator state and plays each arm emitter only inside its window of the stroke cycle, stopping
 * it otherwise.
 */
using UnityEngine;

public class PlayerModelSwimming : PlayerModel
{
    private float _currentSpeed;
    private float _distance;
    private float _lastPosition;
    private float _time;
    private float _finalTime;

    private bool _goalReached;

    [SerializeField]
    private ParticleSystem _splashParticles;
    private FollowObject _particlesFollow;

    [SerializeField]
    private ParticleSystem _leftArm;
    [SerializeField]
    private ParticleSystem _rightArm;

    /// <summary>
    /// Starts at +1, but SetSwimmingController resets it to 0.
    /// </summary>
    private int _direction = +1;

    private SwimmingGameController _swimController;
    private float _timer;

    public bool GoalReached
    {
        get
        {
            return _goalReached;
        }
        set
        {
            _goalReached = value;
        }
    }

    public float time
    {
        get
        {
            return _time;
        }

        set
        {
            _time = value;
        }
    }

    public float FinalTime
    {
        get
        {
            return _finalTime;
        }

        set
        {
            _finalTime = value;
        }
    }

    public float CurrentSpeed
    {
        get
        {
            return _currentSpeed;
        }

        set
        {
            _currentSpeed = value;
        }
    }

    public float Distance
    {
        get
        {
            return _distance;
        }

        set
        {
            _distance = value;
        }
    }

    public int Direction
    {
        get
        {
            return _direction;
        }

        set
        {
            _direction = value;
        }
    }

    public float LastPosition
    {
        get
        {
            return _lastPosition;
        }

        set
        {
            _lastPosition = value;
        }
    }

    public SwimmingGameController SwimController
    {
        get
        {
            return _swimController;
        }
    }


    /// <summary>
    /// Parenting with worldPositionStays false makes the following local values relative to the
    /// avatar. The splash sits behind it at z -0.97, and the arms sit ahead at z 0.72 and x ±0.2.
    /// The arms are stopped but left active so Update can play them.
    /// </summary>
    public void SetSwimmingController()
    {
        _swimController = new SwimmingGameController();
        _swimController.Initialize(Avatar);

        _currentSpeed = 0.0f;
        _distance = 0.0f;
        _lastPosition = 0.0f;
        _time = 0.0f;
        _direction = 0;

        _goalReached = false;
        _finalTime = 0.0f;

        Transform particleTransform = _splashParticles.transform;
        particleTransform.SetParent(Avatar.transform, false);
        _particlesFollow = _splashParticles.GetComponent<FollowObject>();
        _particlesFollow.SetTarget(Avatar.transform);

        _splashParticles.Stop();
        particleTransform.localEulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
        particleTransform.localPosition = new Vector3(particleTransform.localPosition.x, 0.025f, -0.97f);

        Transform leftArmTransform = _leftArm.transform;
        leftArmTransform.SetParent(Avatar.transform, false);
        leftArmTransform.localEulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
        leftArmTransform.localPosition = new Vector3(-0.2f, 0.2f, 0.72f);
        _leftArm.Stop();
        _leftArm.gameObject.SetActive(true);

        Transform rightArmTransform = _rightArm.transform;
        rightArmTransform.SetParent(Avatar.transform, false);
        rightArmTransform.localEulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
        rightArmTransform.localPosition = new Vector3(0.2f, 0.2f, 0.72f);
        _rightArm.Stop();
        _rightArm.gameObject.SetActive(true);
    }

    public void PlayParticles()
    {
        _splashParticles.gameObject.SetActive(true);
        _splashParticles.Play();
    }

    public void StopParticles()
    {
        _splashParticles.Stop();
        _splashParticles.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rotations and arm positions are absolute, but the splash moves 1.9 along local z relative to
    /// where it is. After one call following SetSwimmingController, the splash goes from -0.97 to
    /// 0.93. The arms swap sides (left to +0.2, right to -0.2) and move to z -0.59.
    /// </summary>
    public void TurnParticles()
    {
        PlayParticles();

        Transform particleTransform = _splashParticles.transform;
        particleTransform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
        particleTransform.localPosition = new Vector3(particleTransform.localPosition.x, particleTransform.localPosition.y, particleTransform.localPosition.z + 1.9f);

        
        Transform leftArmTransform = _leftArm.transform;
        leftArmTransform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
        leftArmTransform.localPosition = new Vector3(0.2f, 0.2f, -0.59f);

        Transform rightArmTransform = _rightArm.transform;
        rightArmTransform.localEulerAngles = new Vector3(270.0f, 180.0f, 0.0f);
        rightArmTransform.localPosition = new Vector3(-0.2f, 0.2f, -0.59f);

    }

    /// <summary>
    /// Reparents with local values kept, so the emitters no longer move with the avatar. They are
    /// then stopped and deactivated.
    /// </summary>
    public void UnattachParticles()
    {
        _splashParticles.transform.SetParent(transform, false);
        StopParticles();

        _leftArm.Stop();
        _leftArm.transform.SetParent(transform, false);
        _leftArm.gameObject.SetActive(false);

        _rightArm.Stop();
        _rightArm.transform.SetParent(transform, false);
        _rightArm.gameObject.SetActive(false);
    }

    public void UnsetSwimmingController()
    {
        _swimController = null;
    }

    void Update()
    {
        bool activeLeftArm = false;
        bool activeRightArm = false;

        // Runs every frame; before SetSwimmingController and after UnsetSwimmingController there is
        // no controller, so no stroke plays and running emitters are stopped below.
        AnimatorStateInfo state = _swimController != null ? _swimController.GetCurrentState() : new AnimatorStateInfo();

        if (_swimController != null && (state.shortNameHash == _swimController.SWIMMING_HASH ||
            state.shortNameHash == _swimController.SWIMMING2_HASH))
        {
            // The splash sound interval is 0.5 + (1 - |speed.x|/10) seconds. For example, speed 5
            // gives a 1.0 s interval and speed 10 gives 0.5 s.
            float vel = Mathf.Abs(_movement.speed.x / 10);

            if (Time.time - _timer >= 0.5f + (1.0f - vel))
            {
                AudioController.Play("Shared_Splash1", this.transform);
                _timer = Time.time;
            }

            float normTime = state.normalizedTime;

            // The integer part of normalizedTime counts completed loops, so subtracting it leaves
            // the phase of the current cycle. For example, 2.7 becomes 0.7, which falls in the
            // left-arm window.
            normTime -= Mathf.Floor(state.normalizedTime);

            // The left window (0.6–0.85) and the right window (0.1–0.35) never overlap, so the
            // strokes alternate. Play is repeated every frame inside a window, and the flags let
            // the checks below stop each emitter once its window ends.
            if (normTime >= 0.6f && normTime <= 0.85f)
            {
                _leftArm.Play();
                activeLeftArm = true;
            }

            if (normTime >= 0.1f && normTime <= 0.35f)
            {
                _rightArm.Play();
                activeRightArm = true;
            }
        }

        // Also stops the emitters when no controller is set, since both flags stay false then.
        if (!activeLeftArm && _leftArm.isPlaying)
        {
            _leftArm.Stop();
        }

        if (!activeRightArm && _rightArm.isPlaying)
        {
            _rightArm.Stop();
        }
    }
}
