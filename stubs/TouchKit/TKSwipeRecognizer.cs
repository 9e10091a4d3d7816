// Stand-in for the TouchKit gesture library (TKSwipeRecognizer): not the library; a working swipe
// recognizer. While the touch is down (and on its release), the swipe's direction is the main axis
// of the movement from startPoint (Left/Right when |dx| >= |dy|, else Up/Down). It is recognized,
// once per touch and as soon as it qualifies, when that direction is one of the requested ones and
// the movement along it is at least the minimum distance in cm, no later than timeToSwipe seconds
// (real time) after the touch went down (timeToSwipe 0 or less: no time limit).
// gestureRecognizedEvent fires then; gestureCompleteEvent fires when a recognized touch lifts.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKSwipeRecognizer : TKAbstractGestureRecognizer {
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
    public event Action<TKSwipeRecognizer> gestureCompleteEvent;

    // the longest time, in seconds, a swipe may take to qualify; 0 or less: any time
    public float timeToSwipe;

    private TKSwipeDirection _swipesToDetect;
    private float _minimumDistanceCm;
    private float _startTime;
    private TKTouch _touch;

    public TKSwipeRecognizer(TKSwipeDirection swipesToDetect, float minimumDistanceCm)
        : this(swipesToDetect, minimumDistanceCm, 0.5f) {
    }

    public TKSwipeRecognizer(TKSwipeDirection swipesToDetect, float minimumDistanceCm, float timeToSwipe) {
        _swipesToDetect = swipesToDetect;
        _minimumDistanceCm = minimumDistanceCm;
        this.timeToSwipe = timeToSwipe;
    }

    // cm per second, from the touch going down to recognition
    public float swipeVelocity { get; private set; }
    public TKSwipeDirection completedSwipeDirection { get; private set; }
    // where the touch went down, and where it was last seen (its release point once it lifted)
    public Vector2 startPoint { get; private set; }
    public Vector2 lastPoint { get; private set; }

    // the position of the touch this recognizer follows, or (-1, -1) when it follows none
    public Vector2 GetTrackedTouchPos() {
        return trackedTouches.Count > 0 ? _touch.position : new Vector2(-1f, -1f);
    }

    internal override bool touchesBegan(List<TKTouch> touches) {
        _touch = touches[0];
        startPoint = _touch.position;
        lastPoint = _touch.position;
        _startTime = Time.unscaledTime;
        state = TKGestureRecognizerState.Began;
        return true;
    }

    internal override void touchesMoved(List<TKTouch> touches) {
        lastPoint = touches[0].position;
        if (state == TKGestureRecognizerState.Began) {
            TryRecognize();
        }
    }

    internal override void touchesEnded(List<TKTouch> touches) {
        lastPoint = touches[0].position;
        if (state == TKGestureRecognizerState.Began) {
            TryRecognize();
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

    private void TryRecognize() {
        float elapsed = Time.unscaledTime - _startTime;
        if (timeToSwipe > 0f && elapsed > timeToSwipe) {
            state = TKGestureRecognizerState.FailedOrEnded;
            return;
        }

        Vector2 delta = lastPoint - startPoint;
        TKSwipeDirection direction;
        float distance;
        if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y)) {
            direction = delta.x < 0f ? TKSwipeDirection.Left : TKSwipeDirection.Right;
            distance = Mathf.Abs(delta.x);
        } else {
            direction = delta.y > 0f ? TKSwipeDirection.Up : TKSwipeDirection.Down;
            distance = Mathf.Abs(delta.y);
        }

        float pixelsPerCm = TouchKit.instance.ScreenPixelsPerCm;
        if ((_swipesToDetect & direction) != 0 && distance / pixelsPerCm >= _minimumDistanceCm) {
            completedSwipeDirection = direction;
            swipeVelocity = elapsed > 0f ? delta.magnitude / pixelsPerCm / elapsed : 0f;
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
            if (gestureRecognizedEvent != null) {
                gestureRecognizedEvent(this);
            }
        }
    }
}
