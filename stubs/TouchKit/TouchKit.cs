// Stand-in for the TouchKit gesture library (TouchKit): not the library; a small working
// replacement. Each frame it reads the engine stand-in's touches, each by its finger id (finger 0 is
// the mouse, left button), and hands each to the enabled recognizers, in the order they were added.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour {
    private static TouchKit _instance;

    private readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();
    // the touches in progress
    private readonly List<TKTouch> _touches = new List<TKTouch>();

    static TouchKit() {
        Engine.Resetting += OnResetting;
    }

    // made on first use, on a GameObject of its own; made again after Engine.Reset
    public static TouchKit instance {
        get {
            if (_instance == null) {
                _instance = new GameObject("TouchKit").AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    public float ScreenPixelsPerCm {
        get { return Screen.dpi / 2.54f; }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) {
        recognizer.trackedTouches.Clear();
        instance._recognizers.Add(recognizer);
    }

    public static void removeAllGestureRecognizers() {
        if (_instance != null) {
            _instance._recognizers.Clear();
        }
    }

    private static void OnResetting() {
        _instance = null;
    }

    private void Update() {
        List<int> held = new List<int>(Input.touchIds);

        // a touch ends when its finger lifts (or lifts and goes down again between two frames)
        foreach (TKTouch touch in _touches.ToArray()) {
            if (!held.Contains(touch.fingerId) || Input.GetTouchDown(touch.fingerId)) {
                MoveTo(touch);
                _touches.Remove(touch);
                // a copy, since a handler may add or remove recognizers
                foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                    if (recognizer.trackedTouches.Remove(touch) && IsActive(recognizer)) {
                        recognizer.touchesEnded(new List<TKTouch> { touch });
                    }
                }
            }
        }

        foreach (int fingerId in held) {
            TKTouch touch = _touches.Find(t => t.fingerId == fingerId);
            if (touch == null) {
                touch = new TKTouch();
                touch.fingerId = fingerId;
                touch.position = Input.GetTouchPosition(fingerId);
                _touches.Add(touch);
                foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                    // a touch that does not begin inside a recognizer's boundaryFrame is not its
                    if (IsActive(recognizer) && (recognizer.trackedTouches.Count == 0 || recognizer.followsEveryTouch)
                        && (recognizer.boundaryFrame == null || recognizer.boundaryFrame.Value.contains(touch.position))
                        && recognizer.touchesBegan(new List<TKTouch> { touch })) {
                        recognizer.trackedTouches.Add(touch);
                    }
                }
            } else {
                MoveTo(touch);
                foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                    if (recognizer.trackedTouches.Contains(touch) && IsActive(recognizer)) {
                        recognizer.touchesMoved(new List<TKTouch> { touch });
                    }
                }
            }
        }
    }

    private void MoveTo(TKTouch touch) {
        Vector2 position = Input.GetTouchPosition(touch.fingerId);
        touch.deltaPosition = position - touch.position;
        touch.position = position;
    }

    private bool IsActive(TKAbstractGestureRecognizer recognizer) {
        return recognizer.enabled && _recognizers.Contains(recognizer);
    }
}
