// Stand-in for the TouchKit gesture library (TKLongPressRecognizer): not the library; a working
// long-press recognizer. gestureRecognizedEvent fires once the touch has been down
// minimumPressDuration seconds (real time; checked every frame and on the release) without moving
// more than the allowable movement (cm) from where it began; moving further first fails it.
// gestureCompleteEvent fires when a recognized touch lifts. It follows one touch, so a
// requiredTouchesCount above 1 is never met (0 or less: any count).
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKLongPressRecognizer : TKAbstractGestureRecognizer {
    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;

    public float minimumPressDuration = 0.5f;

    private float _allowableMovementCm = 1f;
    private int _requiredTouchesCount = 1;
    private Vector2 _startPosition;
    private float _startTime;

    public TKLongPressRecognizer() {
    }

    public TKLongPressRecognizer(float minimumPressDuration, float allowableMovementCm, int requiredTouchesCount) {
        this.minimumPressDuration = minimumPressDuration;
        _allowableMovementCm = allowableMovementCm;
        _requiredTouchesCount = requiredTouchesCount;
    }

    internal override bool touchesBegan(List<TKTouch> touches) {
        if (_requiredTouchesCount > 1) {
            return false;
        }
        _startPosition = touches[0].position;
        _startTime = Time.unscaledTime;
        state = TKGestureRecognizerState.Began;
        TryRecognize(touches[0]);
        return true;
    }

    internal override void touchesMoved(List<TKTouch> touches) {
        if (state == TKGestureRecognizerState.Began) {
            TryRecognize(touches[0]);
        }
    }

    internal override void touchesEnded(List<TKTouch> touches) {
        if (state == TKGestureRecognizerState.Began) {
            TryRecognize(touches[0]);
        }
        if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing) {
            state = TKGestureRecognizerState.FailedOrEnded;
            if (gestureCompleteEvent != null) {
                gestureCompleteEvent(this);
            }
        } else {
            state = TKGestureRecognizerState.FailedOrEnded;
        }
    }

    private void TryRecognize(TKTouch touch) {
        if (Vector2.Distance(touch.position, _startPosition) / TouchKit.instance.ScreenPixelsPerCm > _allowableMovementCm) {
            state = TKGestureRecognizerState.FailedOrEnded;
        } else if (Time.unscaledTime - _startTime >= minimumPressDuration) {
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
            if (gestureRecognizedEvent != null) {
                gestureRecognizedEvent(this);
            }
        }
    }
}
