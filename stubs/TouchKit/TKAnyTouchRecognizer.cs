// Stand-in for the TouchKit gesture library (TKAnyTouchRecognizer): not the library; a working
// any-touch recognizer. It follows every touch, wherever it began, and watches its own rect:
// onEnteredEvent when the touch goes down inside it or slides into it, onMovedEvent when it moves
// inside, onExitedEvent when it slides out or lifts inside.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer {
    public event Action<TKAnyTouchRecognizer> onEnteredEvent;
    public event Action<TKAnyTouchRecognizer> onMovedEvent;
    public event Action<TKAnyTouchRecognizer> onExitedEvent;

    private TKRect _frame;
    private bool _inside;
    private Vector2 _startLocation;
    private Vector2 _lastLocation;

    public TKAnyTouchRecognizer(TKRect frame) {
        _frame = frame;
    }

    // forgets the touch inside the rect without an event; if it is still down, it enters again
    // on the next frame
    public void reset() {
        _inside = false;
        state = TKGestureRecognizerState.Possible;
    }

    // where the touch entered the rect
    public Vector2 startTouchLocation() {
        return _startLocation;
    }

    // where the touch is now (where it was last seen once it lifted)
    public Vector2 touchLocation() {
        return _lastLocation;
    }

    // where the touch was last seen, e.g. where it lifted
    public Vector2 GetLastTouch() {
        return _lastLocation;
    }

    internal override bool touchesBegan(List<TKTouch> touches) {
        _inside = false;
        Follow(touches[0]);
        return true;
    }

    internal override void touchesMoved(List<TKTouch> touches) {
        Follow(touches[0]);
    }

    internal override void touchesEnded(List<TKTouch> touches) {
        _lastLocation = touches[0].position;
        if (_inside) {
            Exit();
        }
    }

    private void Follow(TKTouch touch) {
        _lastLocation = touch.position;
        bool inside = _frame.contains(touch.position);
        if (inside && !_inside) {
            _inside = true;
            _startLocation = touch.position;
            state = TKGestureRecognizerState.Began;
            if (onEnteredEvent != null) {
                onEnteredEvent(this);
            }
        } else if (inside && touch.deltaPosition.sqrMagnitude > 0f) {
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
            if (onMovedEvent != null) {
                onMovedEvent(this);
            }
        } else if (!inside && _inside) {
            Exit();
        }
    }

    private void Exit() {
        _inside = false;
        state = TKGestureRecognizerState.FailedOrEnded;
        if (onExitedEvent != null) {
            onExitedEvent(this);
        }
    }
}
