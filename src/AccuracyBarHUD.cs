/*
 * Moves a mark along a horizontal bar from device tilt plus a random sway, and reports how far the
 * mark sits from a target. Init works out the travel limit and records the current device pose as
 * neutral. Show places the mark at a random point and starts movement, so it relies on the limit
 * Init has set. While movement is on, Update reads calibrated tilt, refreshes the sway and moves
 * the mark by both, clamped to the limit. StartSwayIncrement makes the sway grow at each change
 * until ResetSwayOffset clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AccuracyBarHUD : PanelBase {

    private const float BORDER = 5f;
    private const float MAX_SWAY_INCREMENT = 0.3f;
    private const float SWAY_DELTA = 0.05f;
    private const float ACCEL_LIMIT = 0.5f;

    [SerializeField] private RectTransform _background, _mark, _target;
    [SerializeField] private const float SENSIBILITY = 20f,
                  _swayVariationTime = 0.2f,
                  _swayValue = 1f;

    private float _addSwayx, _lastSwayTime, _backgroundSize, _posLimit, _swayOffset;
    private bool _move, _swayIncrement;
    private Vector3 _initialAcceleration = Vector3.zero;
    private Matrix4x4 _calibrationMatrix = Matrix4x4.zero;
	
    public float GetNormalizeDistance ()
    {
        // Divides by the half-travel, so a mark at 135 with the target at 0 and a limit of 270
        // gives 0.5.
        float distance = Mathf.Abs(_mark.anchoredPosition.x - _target.anchoredPosition.x);
        return distance / _posLimit;
    }

    public void Init()
    {
        ResetSwayOffset();
        StopMovement();

        SetParameters();
        CalibrateAccelerometer();
    }

    public override void Show()
    {
        // start mark pos
        SetMarkPos(Random.Range(-_posLimit, _posLimit));

        StartMovement();

        // call super
        base.Show();
    }

    public void StartMovement()
    {
        _move = true;
    }

    public void StopMovement()
    {
        _move = false;
    }

    public void ResetSwayOffset()
    {
        _swayIncrement = false;
        _swayOffset = 0;
    }

    public void StartSwayIncrement()
    {
        _swayIncrement = true;
    }

    private void Update ()
    {
        if (_move)
        {
            var rawAccel = GetAccelerometer().x;

            // Caps tilt at ±0.5, so tilt alone moves the mark at most 10 units per frame at the
            // sensitivity of 20.
            rawAccel = Mathf.Clamp(rawAccel, -ACCEL_LIMIT, ACCEL_LIMIT);

            GetNextSway();

            SetMarkPos(_mark.anchoredPosition.x + rawAccel * SENSIBILITY + _addSwayx);

        } 
    }

    private void SetParameters ()
    {
        // Half of the free width minus a border, e.g. a 600 background and 50 mark give
        // (600-50)/2-5 = 270.
        _posLimit = (_background.rect.width - _mark.rect.width) / 2 - BORDER;
    }

    private void SetMarkPos (float x)
    {
        _mark.anchoredPosition = new Vector2(Mathf.Clamp(x, -(_posLimit), _posLimit), 0);
    }

    private void CalibrateAccelerometer()
    {
        _initialAcceleration = Input.acceleration;
        // The inverse of the rotation from straight-down gravity to the pose at calibration maps
        // later readings into that pose, so holding it still reads near zero on x.
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), _initialAcceleration);
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1f, 1f, 1f));
        _calibrationMatrix = matrix.inverse;
    }

    private Vector3 GetAccelerometer()
    {
        return _calibrationMatrix.MultiplyVector(Input.acceleration);
    }

    private void GetNextSway()
    {
        // Sway is picked again only every 0.2 s and the same value is added every frame in
        // between.
        if (Time.time - _lastSwayTime > _swayVariationTime)
        {
            if(_swayIncrement)
                _swayOffset = Mathf.Clamp(_swayOffset + SWAY_DELTA, 0f, MAX_SWAY_INCREMENT);

            // horizontal
            _addSwayx = Mathf.Clamp(Random.Range(-_swayValue, _swayValue), -2f, 2f);
            _addSwayx *= (1 + _swayOffset);

            _lastSwayTime = Time.time;
        }    
    }
}
