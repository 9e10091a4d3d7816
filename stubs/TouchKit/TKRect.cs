// Stand-in for the TouchKit gesture library (TKRect): not the library; a screen rectangle in
// pixels, origin bottom-left.
using UnityEngine;

public struct TKRect {
    internal float x;
    internal float y;
    internal float width;
    internal float height;

    public TKRect(float x, float y, float width, float height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    // left and bottom edges inside, right and top edges outside, so side-by-side rects do not overlap
    internal bool contains(Vector2 point) {
        return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }
}
