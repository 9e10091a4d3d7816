// Stand-in for the TouchKit gesture library (TKTouch): not the library; one touch (one finger),
// kept up to date by TouchKit while it lasts (screen pixels, origin bottom-left).
using UnityEngine;

public class TKTouch {
    internal int fingerId;
    internal Vector2 position;
    // movement since the previous frame
    internal Vector2 deltaPosition;
}
