/*
 * Moves one canoe and keeps its animator, two rower avatars and particle effects in step.
 * Initialize must run first: it builds one RowingAnimatorController per rower, caches the
 * transform, and resets the canoe to local x 0 with zero speed. Move then advances the canoe by
 * speed along _movementDirection on each call. The GoTo and Set...Frame methods forward each state
 * or frame to the canoe animator and both rowers together.
 */
using UnityEngine;

public class RowingCanoe : MonoBehaviour
{
    /// <summary>
    /// Values for the canoe animator's Aux integer. Idle, Win and Loose also fire AuxTrigger, while
    /// Row and Retract only set the integer.
    /// </summary>
    private const int IDLE_ID = 0;
    private const int ROW_ID = 1;
    private const int RETRACT_ID = 2;
    private const int WIN_ID = 3;
    private const int LOOSE_ID = 4;

    [SerializeField]
    Vector3 _movementDirection = new Vector3(1f, 0f, 0f);
    [SerializeField]
    PlayerModel _frontRower = null;
    [SerializeField]
    PlayerModel _BackRower = null;
    [SerializeField]
    Animator _canoeAnimator = null;
    [SerializeField]
    ParticleSystem[] _rowParticles = null;
    [SerializeField]
    ParticleSystem[] _splashParticles = null;
    readonly int _auxhash = Animator.StringToHash("Aux");
    readonly int _auxTriggerHash = Animator.StringToHash("AuxTrigger");

    readonly int _CanoeRowState = Animator.StringToHash("CanoeRowingRow");
    readonly int _CanoeRetractState = Animator.StringToHash("CanoeRowingRetract");
    public bool AudioOn;

    public float speed
    {
        get { return _speed; }
    }

    /// <summary>
    /// Hides Component.transform with the transform cached in Initialize, so it returns null until
    /// Initialize has run.
    /// </summary>
    public Transform transform
    {
        get { return _transform; }
    }

    Transform _transform;

    float _speed;
    RowingAnimatorController _frontRowerAnimator;
    RowingAnimatorController _backRowerAnimator;
    int _baseLayer;


    public void ResetPosition()
    {
        // Only x is reset; y and z are kept.
        _transform.localPosition = new Vector3(0f, _transform.localPosition.y, _transform.localPosition.z);
    }

    public void Initialize(Transform frontAvatar, Transform backAvatar)
    {
        AudioOn = false;
        // A null avatar skips Init for that rower, but both animator controllers are still built
        // from whatever avatar the rower already holds.
        if (frontAvatar != null)
        {
            _frontRower.Init(frontAvatar);
        }
        if (backAvatar != null)
        {
            _BackRower.Init(backAvatar);
        }

        _frontRowerAnimator = new RowingAnimatorController();
        _backRowerAnimator = new RowingAnimatorController();

        _frontRowerAnimator.Initialize(_frontRower.Avatar);
        _backRowerAnimator.Initialize(_BackRower.Avatar);

        _frontRowerAnimator.GoToIdle();
        _backRowerAnimator.GoToIdle();

        _baseLayer = _canoeAnimator.GetLayerIndex("Base Layer");

        _transform = GetComponent<Transform>();

        ResetPosition();

        _speed = 0f;
    }

    public void SetSpeed(float speed)
    {
        _speed = speed;
    }

    public void Move()
    {
        // Position changes by speed × deltaTime each frame. For example, speed 10 at 60 fps moves
        // the canoe about 0.167 units per frame.
        _transform.localPosition += Time.deltaTime * _movementDirection * _speed;
    }

    public void GoToIdle()
    {
        SetAuxWithTrigger(IDLE_ID);
        _frontRowerAnimator.GoToIdle();
        _backRowerAnimator.GoToIdle();
    }

    public void GoToRow()
    {
        SetAux(ROW_ID);
        _frontRowerAnimator.GoToRowing();
        _backRowerAnimator.GoToRowing();
        // Snaps to frame 0 so that a stroke always starts from its first pose.
        SetRowFrame(0f);
    }

    public void GoToRetract()
    {
        SetAux(RETRACT_ID);
        _frontRowerAnimator.GoToRetract();
        _backRowerAnimator.GoToRetract();
        StopRowParticles();
    }

    public void GoToWin()
    {
        SetAuxWithTrigger(WIN_ID);
        _frontRowerAnimator.GoToWin();
        _backRowerAnimator.GoToWin();
    }

    public void GoToLoose()
    {
        SetAuxWithTrigger(LOOSE_ID);
        _frontRowerAnimator.GoToLoose();
        _backRowerAnimator.GoToLoose();
    }

    /// <summary>
    /// The same normalized value goes to both rowers and to the canoe's Row state, which keeps all
    /// three in step.
    /// </summary>
    public void SetRowFrame(float value)
    {
        _frontRowerAnimator.PlayRowingFrame(value);
        _backRowerAnimator.PlayRowingFrame(value);
        PlayByFrame(_CanoeRowState, value);
    }
    public void SetRetractFrame(float value)
    {
        _frontRowerAnimator.PlayRetractFrame(value);
        _backRowerAnimator.PlayRetractFrame(value);
        PlayByFrame(_CanoeRetractState, value);
    }

    public float GetRowingFrame()
    {
        return GetNormTimeOf(_CanoeRowState);

    }

    public float GetRetractFrame()
    {
        return GetNormTimeOf(_CanoeRetractState);
    }

    public int GetRowingLoop()
    {
        return GetLoopCountOf(_CanoeRowState);
    }

    public int GetRetractLoop()
    {
        return GetLoopCountOf(_CanoeRetractState);
    }

    public float GetCurrentFrame()
    {
            AnimatorStateInfo currentState = _canoeAnimator.GetCurrentAnimatorStateInfo(_baseLayer);
            return currentState.normalizedTime % 1;
    }

    /// <summary>
    /// Returns the position within the current loop (0 to 1) of the given state, or -1 if neither
    /// the current nor the next state matches. The next state is checked last, so it wins during a
    /// transition. For example, normalizedTime 2.3 gives 0.3 here, and GetLoopCountOf gives 2.
    /// </summary>
    public float GetNormTimeOf(int animHash)
    {
        float timeNormalized = -1;
        AnimatorStateInfo currentState = _canoeAnimator.GetCurrentAnimatorStateInfo(_baseLayer);
        AnimatorStateInfo nextState = _canoeAnimator.GetNextAnimatorStateInfo(_baseLayer);

        if (currentState.shortNameHash == animHash)
        {
            timeNormalized = currentState.normalizedTime % 1;
        }

        if (nextState.shortNameHash == animHash)
        {
            timeNormalized = nextState.normalizedTime % 1;
        }

        return timeNormalized;
    }

    public int GetLoopCountOf(int animHash)
    {
        int count = -1;
        AnimatorStateInfo currentState = _canoeAnimator.GetCurrentAnimatorStateInfo(_baseLayer);
        AnimatorStateInfo nextState = _canoeAnimator.GetNextAnimatorStateInfo(_baseLayer);

        if (currentState.shortNameHash == animHash)
        {
            count = (int)Mathf.Floor(currentState.normalizedTime);
        }

        if (nextState.shortNameHash == animHash)
        {
            count = (int)Mathf.Floor(nextState.normalizedTime);
        }

        return count;
    }

    /// <summary>
    /// Starts only systems that are not already playing, so calling this every frame does not
    /// restart them.
    /// </summary>
    public void PlayRowParticles()
    {
        for (int i = 0; i < _rowParticles.Length; i++)
        {
            if (!_rowParticles[i].isPlaying)
                _rowParticles[i].Play();
        }
    }

    public void StopRowParticles()
    {
        for (int i = 0; i < _rowParticles.Length; i++)
        {
            _rowParticles[i].Stop();
        }
    }

    public void PlaySplashParticles()
    {

        for (int i = 0; i < _splashParticles.Length; i++)
        {
            if (!_splashParticles[i].isPlaying)
                _splashParticles[i].Play();
        }
    }

    public void StopSplashParticles()
    {
        for (int i = 0; i < _splashParticles.Length; i++)
        {
            _splashParticles[i].Stop();
        }
    }

    private void SetAux(int id)
    {
        _canoeAnimator.SetInteger(_auxhash, id);
    }

    private void SetAuxWithTrigger(int id)
    {
        _canoeAnimator.SetInteger(_auxhash, id);
        _canoeAnimator.SetTrigger(_auxTriggerHash);
    }

    private void PlayByFrame(int stateHash, float frame)
    {
        // Layer -1 plays the first state with this hash found on any layer, jumping straight to
        // the given normalized time.
        _canoeAnimator.Play(stateHash, -1, frame);
    }

}
