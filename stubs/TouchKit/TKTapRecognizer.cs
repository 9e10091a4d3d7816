// Stand-in for the TouchKit gesture library (TKTapRecognizer): not the library; a working tap
// recognizer. A tap: the touch lifts within maxDurationForTapConsideration seconds (real time) of
// going down, never having moved more than maxDeltaMovementForTapConsiderationCm from where it
// began; gestureRecognizedEvent fires on the release.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKTapRecognizer : TKAbstractGestureRecognizer {
    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    private float _maxDurationForTapConsideration = 0.5f;
    private float _maxDeltaMovementForTapConsiderationCm = 1f;
    private Vector2 _startPosition;
    private float _startTime;

    public TKTapRecognizer() {
    }

    public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsiderationCm) {
        _maxDurationForTapConsideration = maxDurationForTapConsideration;
        _maxDeltaMovementForTapConsiderationCm = maxDeltaMovementForTapConsiderationCm;
    }

    internal override bool touchesBegan(List<TKTouch> touches) {
        _startPosition = touches[0].position;
        _startTime = Time.unscaledTime;
        state = TKGestureRecognizerState.Began;
        return true;
    }

    internal override void touchesMoved(List<TKTouch> touches) {
        if (state == TKGestureRecognizerState.Began && MovedTooFar(touches[0])) {
            state = TKGestureRecognizerState.FailedOrEnded;
        }
    }

    internal override void touchesEnded(List<TKTouch> touches) {
        if (state == TKGestureRecognizerState.Began && !MovedTooFar(touches[0])
            && Time.unscaledTime - _startTime <= _maxDurationForTapConsideration) {
            state = TKGestureRecognizerState.Recognized;
            if (gestureRecognizedEvent != null) {
                gestureRecognizedEvent(this);
            }
        } else {
            state = TKGestureRecognizerState.FailedOrEnded;
        }
    }

    private bool MovedTooFar(TKTouch touch) {
        return Vector2.Distance(touch.position, _startPosition) / TouchKit.instance.ScreenPixelsPerCm > _maxDeltaMovementForTapConsiderationCm;
    }
}
