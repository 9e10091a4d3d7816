// Stand-in for the TouchKit gesture library (TKAbstractGestureRecognizer): not the library; the
// base of the working recognizers. TouchKit calls touchesBegan for a touch that begins inside
// boundaryFrame (or anywhere when it is null), unless the recognizer already follows one and follows
// one at a time; when it returns true the recognizer also gets touchesMoved every frame the touch
// stays down (moved or not) and touchesEnded when it lifts. Each call hands it that one touch.
using System.Collections.Generic;

public abstract class TKAbstractGestureRecognizer {
    public bool enabled = true;
    public TKRect? boundaryFrame;

    internal TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
    // set by TouchKit: the touches this recognizer follows
    internal readonly List<TKTouch> trackedTouches = new List<TKTouch>();

    // one touch at a time, unless a recognizer says otherwise
    internal virtual bool followsEveryTouch {
        get { return false; }
    }

    internal virtual bool touchesBegan(List<TKTouch> touches) {
        return false;
    }

    internal virtual void touchesMoved(List<TKTouch> touches) {
    }

    internal virtual void touchesEnded(List<TKTouch> touches) {
    }
}
