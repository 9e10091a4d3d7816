/*
 * Turns taps into run speed. A TouchKit tap recognizer is created disabled and is turned on by
 * StartRun. Each tap re-raises the gesture to subscribers and adds the tap multiplier to an
 * accumulated touch delta. Each UpdateRun call consumes that delta to accelerate the given speed,
 * applies a constant deceleration, clamps the result to [MIN_SPEED, MAX_SPEED], and stores both
 * the speed and its 0–1 normalized value in Values.
 */
using System;
using UnityEngine;

using DG.Tweening;

public class RunPhase
{
    public static readonly Vector3 CAM_POS_OFFSET = new Vector3(1.6f, 1.8f, -1.5f);

    public static readonly Vector3 CAM_ROT_EULER = new Vector3(24, 330, 0);

    public const float MIN_SPEED = 7.5f;
    public const float MAX_SPEED = 16f;
    private const float ACCELERATION = 0.5f;
    private const float DECELERATION = 1f;
    private const float DECREASE_PERCENT = 0.8f;
    public RunPhaseValues Values;

    #region Tap

    private TKTapRecognizer _tapRecognizer;

    #endregion

    private float _touchDelta;
    private float _tapMultiplier;

    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    public RunPhase()
    {
        InitRunPhase();
        // InitRunPhase does not touch the multiplier, so calling it again later keeps any value
        // set through SetTapMultiplier.
        _tapMultiplier = 1f;
    }

    public void InitRunPhase()
    {
        _touchDelta = 0;
        GestureInit();
    }

    public void StartRun()
    {
        _tapRecognizer.enabled = true;
    }

    public void DisableTaps()
    {
        _tapRecognizer.enabled = false;
    }

    #region Update

    public void UpdateRun(float currentSpeed)
    {
        float tempPlayerSpeed = currentSpeed;
        // The tap boost shrinks as speed rises. At 11.75 (halfway) distribution is 0.5 × 0.8 =
        // 0.4, so each tap adds 0.5 × 0.6 = 0.3. At MAX_SPEED each tap adds only 0.1.
        float distribution = (tempPlayerSpeed - MIN_SPEED) / (MAX_SPEED - MIN_SPEED) * DECREASE_PERCENT;
        distribution = Mathf.Clamp(distribution, 0, DECREASE_PERCENT);
        tempPlayerSpeed += (ACCELERATION * (1 - distribution) * _touchDelta);
        // Deceleration is scaled by frame time, whereas acceleration is applied per accumulated
        // tap.
        tempPlayerSpeed -= (DECELERATION * Time.deltaTime);

        // The delta is reset here so each tap counts in exactly one update.
        _touchDelta = 0;

        tempPlayerSpeed = Mathf.Clamp(tempPlayerSpeed, MIN_SPEED, MAX_SPEED);

        float barValue = (tempPlayerSpeed - MIN_SPEED) / (MAX_SPEED - MIN_SPEED);
        barValue = Mathf.Clamp(barValue, 0, 1);

        Values = new RunPhaseValues(tempPlayerSpeed, barValue);
    }

    #endregion

    #region Public

    public struct RunPhaseValues
    {
        public float speed;
        public float normalizedSpeed;

        public RunPhaseValues(float playerSpeed, float barValue)
        {
            speed = playerSpeed;
            normalizedSpeed = barValue;
        }
    }

    #endregion






    #region Gesture

    /// <summary>
    /// Gesture
    /// </summary>

    private void GestureInit()
    {
        _tapRecognizer = new TKTapRecognizer();
        _tapRecognizer.gestureRecognizedEvent += OnTap;
        _tapRecognizer.enabled = false;
        TouchKit.addGestureRecognizer(_tapRecognizer);
    }

    private void OnTap(TKTapRecognizer tap)
    {
        if (gestureRecognizedEvent != null)
            gestureRecognizedEvent(tap);

        _touchDelta += 1f * _tapMultiplier;
    }

    public void SetTapMultiplier(float value)
    {
        _tapMultiplier = value;
    }

    #endregion
}
