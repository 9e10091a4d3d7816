// Stand-in for the TouchKit gesture library (TKAbstractGestureRecognizer): not the library; the
// base of the working recognizers. TouchKit calls touchesBegan for a touch that begins inside
// boundaryFrame (or anywhere when it is null); when it returns true the recognizer also gets
// touchesMoved every frame the touch stays down (moved or not) and touchesEnded when it lifts.
using System.Collections.Generic;

public abstract class TKAbstractGestureRecognizer {
    public bool enabled = true;
    public TKRect? boundaryFrame;

    internal TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
    // set by TouchKit: this recognizer receives the current touch
    internal bool tracking;

    internal virtual bool touchesBegan(List<TKTouch> touches) {
        return false;
    }

    internal virtual void touchesMoved(List<TKTouch> touches) {
    }

    internal virtual void touchesEnded(List<TKTouch> touches) {
    }
}
