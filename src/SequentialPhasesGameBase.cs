using System;
using UnityEngine;

/// <summary>
/// <b>Sequential Phases Game Base</b>
/// 
/// Base class for games that uses these features:
/// 
/// - Gestures (tap, fast tap and swipe)
/// - Phases (sequential state machine: 'Start count down' -> 'Game Play' -> 'Game Over')
/// - Intro state (Start count down)
/// - Camera path travelling at the end of the game
/// </summary>
public class SequentialPhasesGameBase : GameBase
{
    /// Tap detection
    private TKTapRecognizer _tapReconginition;
    /// <summary>
    /// The add and remove accessors go straight to the recogniser, so subscribing before InitState
    /// has created it throws.
    /// </summary>
    public event Action<TKTapRecognizer> OnTap
    {
        add { _tapReconginition.gestureRecognizedEvent += value; }
        remove { _tapReconginition.gestureRecognizedEvent -= value; }
    }

    /// Swipe detection
    private TKSwipeRecognizer _swipeRecognition;
    public event Action<TKSwipeRecognizer> OnSwipe
    {
        add { _swipeRecognition.gestureRecognizedEvent += value; }
        remove { _swipeRecognition.gestureRecognizedEvent -= value; }
    }

    // Fast tap detection
    private FastTapRecogniser _fastTapRecognition;
    public event Action OnFastTap
    {
        add { _fastTapRecognition.OnTouchBegan += value; }
        remove { _fastTapRecognition.OnTouchBegan -= value; }
    }

    /// Camera
    [SerializeField]
    protected FollowObject _cameraFollowObject;

    protected Vector3 _initialCameraPosition;
    protected Vector3 _initialCameraRotation;

    /// SM
    protected SequentialStateMachine _sequentialStateMachine;

    /// Init stuff
    public override void InitState()
    {
        base.InitState();

        _sequentialStateMachine = new SequentialStateMachine();

        GestureInit();

        // Splines are built once per run with one point per path transform; without a path the end
        // move does nothing but still disables following.
        if (_cameraPath != null)
        {
            _camSplinePos = new BezierSpline(_cameraPath.Length);
            _camSplineEulers= new BezierSpline(_cameraPath.Length);
            for (int i = 0; i < _cameraPath.Length; i++)
            {
                _camSplineEulers.SetPoint(_cameraPath[i].localEulerAngles, i);
                _camSplinePos.SetPoint(_cameraPath[i].localPosition, i);
            }
        }

        _updateCameraPath = false;

        // Captured after base init so FinishState can put the camera back after the end move
        // changed it.
        _initialCameraPosition = _cameraModel.transform.localPosition;
        _initialCameraRotation = _cameraModel.transform.localEulerAngles;
    }

    /// Updatings
    public override bool UpdateState()
    {
        UpdateCameraPath();
        
        // Runs after the camera update so phase logic sees this frame's camera pose.
        _sequentialStateMachine.Update();

        return base.UpdateState();
    }

    /// Finish stuff
    public override void FinishState()
    {
        // Stops the path first so a move still in progress cannot overwrite the restored pose.
        _updateCameraPath = false;
        _cameraModel.transform.localPosition = _initialCameraPosition;
        _cameraModel.transform.localEulerAngles = _initialCameraRotation;

        base.FinishState();
    }
    #region Gestures
    /// <summary>
    /// <b>Start gesture detection tap, fast tap and swipe</b>
    /// </summary>
    private void GestureInit()
    {
        // All recognisers start disabled; phases must switch on the input they need.
        _swipeRecognition = new TKSwipeRecognizer(TKSwipeDirection.All, 0.5f, 3f);
        TouchKit.addGestureRecognizer(_swipeRecognition);
        SetEnableSwipeRecognition(false);

        _tapReconginition = new TKTapRecognizer(0.1f, 1f);
        TouchKit.addGestureRecognizer(_tapReconginition);
        SetEnableTapRecognition(false);

        _fastTapRecognition = new FastTapRecogniser();
        TouchKit.addGestureRecognizer(_fastTapRecognition);
        SetEnableFastTapRecognition(false);
    }

    /// <summary>
    /// <b>Enables/Disables swipe detection</b>
    /// </summary>
    /// <param name="value"></param>
    public void SetEnableSwipeRecognition(bool value)
    {
        _swipeRecognition.enabled = value;
    }
    
    /// <summary>
    /// <b>Enables/Disables tap detection</b>
    /// </summary>
    /// <param name="value"></param>
    public void SetEnableTapRecognition(bool value)
    {
        _tapReconginition.enabled = value;
    }

    /// <summary>
    /// <b>Enables/Disables fast tap detection</b>
    /// </summary>
    /// <param name="value"></param>
    public void SetEnableFastTapRecognition(bool value)
    {
        _fastTapRecognition.enabled = value;
    }
    #endregion

    #region States Management
    /// <summary>
    /// Add new state to SM
    /// </summary>
    /// <param name="state"></param>
    protected void AddNewStateToSequentialSM(IState state)
    {
        _sequentialStateMachine.AddToQueue(state);
    }

    /// <summary>
    /// Creates the Count down
    /// </summary>
    protected void CreateAndAddCountDownState()
    {
        // Three-step intro; StartGame runs when it finishes.
        IntroState state = new IntroState(this, 3);
        state.OnFinish(StartGame);

        AddNewStateToSequentialSM(state);

        // Game state becomes CountDown when the intro is queued, not when it begins running.
        _gameState = GameState.CountDown;
    }
    #endregion

    #region Avatar-Transform utils

    /// <summary>
    /// Returns the transform component of the avatar
    /// </summary>
    public Transform AvatarTransform
    {
        get { return _model.transform; }
    }

    /// <summary>
    /// Returns the position of the avatar or set the position of the avatar
    /// </summary>
    public Vector3 AvatarPosition
    {
        get { return _model.transform.localPosition; }
        set { _model.transform.localPosition = value; }
    }

    /// <summary>
    /// Returns the rotation of the avatar or set the rotation of the avatar
    /// </summary>
    public Quaternion AvatarRotation
    {
        get { return _model.transform.localRotation; }
        set { _model.transform.localRotation = value; }
    }

    /// <summary>
    /// Returns/set the avatar 3D speed
    /// </summary>
    public Vector3 AvatarSpeed
    {
        get { return _model._movement.speed; }
        set { _model._movement.speed = value; }
    }

    /// <summary>
    /// Returns/sets the avatar X speed
    /// </summary>
    public float AvatarSpeedX
    {
        get { return _model._movement.speed.x; }
        set { _model._movement.speed.x = value; }
    }

    /// <summary>
    /// Returns/sets the avatar Z speed
    /// </summary>
    public float AvatarSpeedZ
    {
        get { return _model._movement.speed.z; }
        set { _model._movement.speed.z = value; }
    }

    /// <summary>
    /// Returns/set the avatar Y speed
    /// </summary>
    public float AvatarSpeedY
    {
        get { return _model._movement.speed.y; }
        set { _model._movement.speed.y = value; }
    }

    /// <summary>
    /// Returns the current avatar animation hash
    /// </summary>
    public int AnimatorCurrentStateHash
    {
        get { return _model.Avatar.GetCurrentState().shortNameHash; }
    }
    #endregion

    #region Camera utils

    /// <summary>
    /// Returns/set the position of camera
    /// </summary>
    public Vector3 CameraPosition
    {
        get { return _cameraModel.transform.localPosition; }
        set { _cameraModel.transform.localPosition = value; }
    }

    /// <summary>
    /// Returns/set the local position X of camera
    /// </summary>
    public float CameraPositionX
    {
        get { return _cameraModel.transform.localPosition.x; }
        // Rebuilds the vector because a component of the position returned by localPosition cannot
        // be set on its own.
        set { _cameraModel.transform.localPosition = new Vector3(value, _cameraModel.transform.localPosition.y, _cameraModel.transform.localPosition.z); }
    }

    /// <summary>
    /// Control camera movement end
    /// </summary>
    [SerializeField]
    private Transform[] _cameraPath;
    private BezierSpline _camSplinePos;
    private BezierSpline _camSplineEulers;

    private bool _updateCameraPath;
    private float _camPathStartTime;
    [SerializeField]
    private float _cameraPathDuration = 2.0f;

    public void StartCameraEndTravelling()
    {
        _updateCameraPath = true;
        _camPathStartTime = Time.time;
        if (_camSplinePos != null)
        {
            // Point 0 is replaced by the camera's current pose so the move starts where the camera
            // is, not at the first path transform.
            _camSplinePos.SetPoint(_cameraModel.transform.localPosition, 0);
        }
        if (_camSplineEulers != null)
        {
            _camSplineEulers.SetPoint(_cameraModel.transform.localEulerAngles, 0);
        }
        // Following is turned off so the follow component does not fight the scripted path.
        _cameraFollowObject.IsFollowing = false;
    }

    /// <summary>
    /// Update the camera transform if _updateCameraPath is true
    /// </summary>
    protected void UpdateCameraPath()
    {
        if (_updateCameraPath)
        {
			// Normalised progress along the path: with the default 2 s duration, 1 s after start
			// gives t = 0.5. A zero duration would make t infinite or NaN.
			var t = (Time.time - _camPathStartTime) / _cameraPathDuration;
            if (_camSplinePos != null)
            {
                _cameraModel.transform.localPosition = _camSplinePos.GetPoint(t);
            }
            if (_camSplineEulers != null)
            {
                _cameraModel.transform.localRotation = Quaternion.Euler(_camSplineEulers.GetPoint(t));
            }

            // The last frame may overshoot 1; the spline is still sampled at that t before the
            // move stops.
            if (t >= 1.0f)
            {
                _updateCameraPath = false;
            }
        }
    }

    /// <summary>
    /// Camera follow model
    /// </summary>
    /// <param name="follow"></param>
    public virtual void SetCameraToFollowAvatar(bool follow)
    {
        _cameraFollowObject.IsFollowing = follow;
    }
    #endregion

    #region Animator utils
    /// <summary>
    /// Sets the speed of the avatar animator
    /// </summary>
    /// <param name="speed"></param>
    public void Animator_SetSpeed(float speed)
    {
    }
    #endregion

    #region Report System
    public void ReportGameOver()
    {
        FinishGame();
    }
    #endregion
}
