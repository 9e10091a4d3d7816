// Stand-in for the TouchKit gesture library (TouchKit): not the library; a small working
// replacement. Each frame it reads the engine stand-in's one touch (the mouse, left button) and
// hands it to the enabled recognizers, in the order they were added.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour {
    private static TouchKit _instance;

    private readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();
    // the touch in progress (none or one), as the recognizers receive it
    private readonly List<TKTouch> _touches = new List<TKTouch>(1);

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
        recognizer.tracking = false;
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
        Vector2 position = Input.mousePosition;
        bool held = Input.GetMouseButton(0);

        if (_touches.Count > 0 && (!held || Input.GetMouseButtonDown(0))) {
            TKTouch touch = _touches[0];
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            // a copy, since a handler may add or remove recognizers
            foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                if (recognizer.tracking) {
                    recognizer.tracking = false;
                    if (IsActive(recognizer)) {
                        recognizer.touchesEnded(_touches);
                    }
                }
            }
            _touches.Clear();
        }

        if (_touches.Count == 0) {
            if (held) {
                TKTouch touch = new TKTouch();
                touch.position = position;
                _touches.Add(touch);
                foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                    recognizer.tracking = false;
                    // a touch that does not begin inside a recognizer's boundaryFrame is not its
                    if (IsActive(recognizer) && (recognizer.boundaryFrame == null || recognizer.boundaryFrame.Value.contains(position))) {
                        recognizer.tracking = recognizer.touchesBegan(_touches);
                    }
                }
            }
        } else {
            TKTouch touch = _touches[0];
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            foreach (TKAbstractGestureRecognizer recognizer in _recognizers.ToArray()) {
                if (recognizer.tracking && IsActive(recognizer)) {
                    recognizer.touchesMoved(_touches);
                }
            }
        }
    }

    private bool IsActive(TKAbstractGestureRecognizer recognizer) {
        return recognizer.enabled && _recognizers.Contains(recognizer);
    }
}
