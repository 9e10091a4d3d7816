/*
 * Couples a rider's SplineWalker with its avatar and bike. InitSplineWalker must run before the
 * Duration, Progress, Spline or TotalProgress accessors, and SetCyclingController before Win,
 * Lose, the switch methods or CheckIfSwitchingLane. A lane switch sets the switch animation, moves
 * the walker to the new spline and records the lane; Update then waits until that animation is
 * halfway done and returns both animators to Move once.
 */
using UnityEngine;


public class PlayerModelCycling : PlayerModel
{
    private CyclingGameAnimator _cyclingController;
    private SplineWalker _splineWalker;
    #region Aesthetics
    [SerializeField]
    private BikeController _bike;
    #endregion

    /// <summary>
    /// False from a switch until Update has reset the animators, so the reset happens once per
    /// switch.
    /// </summary>
    private bool _entered;

    private int _currentLane;
    /// <summary>
    /// Shortest lap duration allowed, set by OpponentCollision; -1 means no floor.
    /// </summary>
    private float _minDuration;

    #region Getters and Setters
    public CyclingGameAnimator CyclingController { get { return _cyclingController; } }
    #endregion

    #region Unity Methdos
    /// <summary>
    /// Progress and TotalProgress both start at the given value, and the walker runs in Loop mode.
    /// </summary>
    public void InitSplineWalker(float duration = 0, float progress = 0, BezierSpline2 spline = null)
    {
        _splineWalker = GetComponent<SplineWalker>();
        _splineWalker.Duration = duration;
        _splineWalker.Progress = progress;
        _splineWalker.TotalProgress = progress;
        _splineWalker.Spline = spline;
        _splineWalker.Mode = SplineWalker.SplineWalkerMode.Loop;
        _splineWalker.LookForward = true;

        PlaySplineWalker();
        _entered = true;
        _minDuration = -1;
    }

    #region Getters and Setters
    public float MinDuration
    {
        get { return _minDuration; }
        set { _minDuration = value; }
    }
    public float Duration
    {
        set { _splineWalker.Duration = value; }
        get { return _splineWalker.Duration; }
    }
    public float Progress
    {
        set { _splineWalker.Progress = value; }
        get { return _splineWalker.Progress; }
    }
    /// <summary>
    /// Cycling takes the fraction of this value as position in the lap and its whole value as
    /// distance for scoring.
    /// </summary>
    public float TotalProgress { get { return _splineWalker.TotalProgress; } }
    public int CurrentLane
    {
        get { return _currentLane; }
        set { _currentLane = value; }
    }
    public BezierSpline2 Spline
    {
        get { return _splineWalker.Spline; }
        set { _splineWalker.Spline = value; }
    }
    #endregion

    public void PlaySplineWalker()
    {
        _splineWalker.Init();
    }

    public void StopSplineWalker()
    {
        _splineWalker.Finish();
    }
    #endregion
    #region Call Methods
    public void SetCyclingController()
    {
        // A new controller on each call, bound to this rider's Avatar.
        _cyclingController = new CyclingGameAnimator();
        _cyclingController.Initialize(Avatar);
    }

    public void UnsetCyclingController()
    {
        _cyclingController = null;
    }

    public void Move(float move)
    {
        Avatar.Move(move);
        _bike.Move(move);
    }

    public void Win()
    {
        _cyclingController.SetWin();
        _bike.SetWin();
    }

    public void Lose()
    {
        _cyclingController.SetLose();
        _bike.SetLose();
    }

    public bool CheckIfSwitchingLane()
    {
        AnimatorStateInfo animState = _cyclingController.GetCurrentState();

        // True while the animator is in either switch state, whatever State says.
        return animState.shortNameHash == _cyclingController.LeftHash || animState.shortNameHash == _cyclingController.RightHash;
    }

    public void SwitchLeft(BezierSpline2 lineToGo, int lane)
    {
        _cyclingController.SwitchLeft();
        _bike.SwitchLeft();

        _entered = false;

        _splineWalker.SwitchLane(lineToGo);
        _currentLane = lane;
    }

    public void SwitchRight(BezierSpline2 lineToGo, int lane)
    {
        _cyclingController.SwitchRight();
        _bike.SwitchRight();

        _entered = false;

        _splineWalker.SwitchLane(lineToGo);
        _currentLane = lane;
    }

    #endregion

    private void Update()
    {
        // No controller before SetCyclingController or after UnsetCyclingController: no switch to watch.
        if (_cyclingController != null && (_cyclingController.State == CyclingGameAnimator.AnimationTriggers.Right || _cyclingController.State == CyclingGameAnimator.AnimationTriggers.Left))
        {
            AnimatorStateInfo animState = _cyclingController.GetCurrentState();

            if (animState.shortNameHash == _cyclingController.LeftHash ||
                animState.shortNameHash == _cyclingController.RightHash)
            {
                // normalizedTime 0.5 is halfway through the switch clip; _entered makes this fire
                // once.
                if (animState.normalizedTime >= 0.5f && !_entered)
                {
                    _cyclingController.ResetAux();
                    _bike.ResetAux();
                    _entered = true;
                }
            }
        }
    }
}
