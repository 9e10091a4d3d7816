// Stand-in for the TouchKit gesture library (TKAnyTouchRecognizer): not the library; a working
// any-touch recognizer. It follows every touch, wherever it began, and watches its own rect, one
// touch inside it at a time: onEnteredEvent when a touch goes down inside it or slides into it,
// onMovedEvent when that touch moves inside, onExitedEvent when it slides out or lifts inside; the
// other touches are not seen until then.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer {
    public event Action<TKAnyTouchRecognizer> onEnteredEvent;
    public event Action<TKAnyTouchRecognizer> onMovedEvent;
    public event Action<TKAnyTouchRecognizer> onExitedEvent;

    private TKRect _frame;
    // the touch inside the rect, or null
    private TKTouch _inside;
    private Vector2 _startLocation;
    private Vector2 _lastLocation;

    public TKAnyTouchRecognizer(TKRect frame) {
        _frame = frame;
    }

    // forgets the touch inside the rect without an event; if it is still down, it enters again
    // on the next frame
    public void reset() {
        _inside = null;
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

    internal override bool followsEveryTouch {
        get { return true; }
    }

    internal override bool touchesBegan(List<TKTouch> touches) {
        if (trackedTouches.Count == 0) {
            _inside = null;
        }
        Follow(touches[0]);
        return true;
    }

    internal override void touchesMoved(List<TKTouch> touches) {
        Follow(touches[0]);
    }

    internal override void touchesEnded(List<TKTouch> touches) {
        if (_inside != null && touches[0] != _inside) {
            return;
        }
        _lastLocation = touches[0].position;
        if (_inside != null) {
            Exit();
        }
    }

    private void Follow(TKTouch touch) {
        if (_inside != null && touch != _inside) {
            return;
        }
        _lastLocation = touch.position;
        bool inside = _frame.contains(touch.position);
        if (inside && _inside == null) {
            _inside = touch;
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
        } else if (!inside && _inside != null) {
            Exit();
        }
    }

    private void Exit() {
        _inside = null;
        state = TKGestureRecognizerState.FailedOrEnded;
        if (onExitedEvent != null) {
            onExitedEvent(this);
        }
    }
}
