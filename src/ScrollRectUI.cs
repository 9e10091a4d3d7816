using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A custom scroll rect made for going through custom defined snapping. 
/// It uses the ScrollRect as inertia controller but adds snapping on top of it.
/// </summary>
public class ScrollRectUI : ScrollRect {

    /// <summary>
    /// Snap points are vertical normalized positions where 1 is the top, so pager page 0 is point
    /// index _pages - 1.
    /// </summary>
    [SerializeField] private bool _snap;
    [SerializeField] private float _speed = 10;
    [SerializeField] private float _inertiaCutOff = 800;
    [SerializeField] private PagerUI _pager;

    /// <summary>
    /// A normalized position that LateUpdate eases toward while _lerp is set.
    /// </summary>
    private float _target;
    private float[] points;
    private float stepSize;
    private bool _lerp, dragInit = true;
    private int dragStartNearest, _pages;

    /// <summary>
    /// Reset the scrolling to the start.
    /// </summary>
    public void ResetScroll()
    {
        // Returns to the top, which is pager page 0.
        content.anchoredPosition = Vector3.zero;
        verticalNormalizedPosition = 1;
        _target = 1;

        if (_pager != null)
            _pager.SetPage(0);
    }

    protected override void Start()
    {
        base.Start();

        SetupPages();

        // With fewer than two pages no spacing is computed. Example: 4 pages give points 0, 1/3,
        // 2/3 and 1.
        points = new float[_pages];

        if (_pages > 1)
        {
            stepSize = 1f / (_pages - 1);
            for (int i = 0; i < _pages; i++)
            {
                points[i] = i * stepSize;
            }
        }

        if (_pager != null)
            _pager.Init(_pages);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (_lerp)
        {
            // Each frame moves a fraction of the remaining distance: at speed 10 and 60 fps, about
            // a sixth. It approaches the target rather than landing on it in a fixed time.
            verticalNormalizedPosition = Mathf.Lerp(verticalNormalizedPosition, _target, _speed * Time.deltaTime);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // Snap to closest one to the final drag position or two based on velocity.
        base.OnEndDrag(eventData);

        // base.OnEndDrag runs first, so position and velocity are the values at release.
        int nearestNext = FindNearest(verticalNormalizedPosition, points);

        // A fast flick that stays nearest its start point still moves one page. Above the cutoff
        // (800, compared squared), negative y velocity goes to the next index and positive to the
        // previous, clamped to the ends.
        if (nearestNext == dragStartNearest)
        {
            if (velocity.sqrMagnitude > _inertiaCutOff * _inertiaCutOff)
            {
                if (velocity.y < 0)
                    nearestNext = dragStartNearest + 1;
                else if (velocity.y > 1)
                    nearestNext = dragStartNearest - 1;

                nearestNext = Mathf.Clamp(nearestNext, 0, points.Length - 1);
            }
        }

        if (vertical && _snap)
        {
            // Snapping is skipped when the content is at or past either end, leaving ScrollRect's
            // own movement in charge.
            if (verticalNormalizedPosition > 0 && verticalNormalizedPosition < 1)
            {
                _target = points[nearestNext];
                _lerp = true;

                if (_pager != null)
                    _pager.SetPage((_pages - 1) - nearestNext);
            }
        }

        // Marks the next OnDrag as the start of a new gesture.
        dragInit = true;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        

        // If the drag just started, save the closest point before the user drags.
        if (dragInit)
        {
            // Captured once per gesture, on its first OnDrag.
            dragStartNearest = FindNearest(verticalNormalizedPosition, points);
            dragInit = false;
        }
        
        // Any drag cancels a running snap, so the easing does not fight the finger.
        _lerp = false;
    }

    /// <summary>
    /// Returns the index of the point closest to a position.
    /// </summary>
    /// <param name="position">Position to match.</param>
    /// <param name="snapPoints">Points to search.</param>
    private int FindNearest(float position, float[] snapPoints)
    {
        // On a tie the lower index wins, because only a strictly smaller distance replaces it. An
        // empty array returns 0.
        float distance = Mathf.Infinity;
        int nearest = 0;
        for (int index = 0; index < snapPoints.Length; index++)
        {
            if (Mathf.Abs(snapPoints[index] - position) < distance)
            {
                distance = Mathf.Abs(snapPoints[index] - position);
                nearest = index;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Method responsible of setting up the layout elements for each panel inside the scroll rect.
    /// The layout elements will be created based on the scroll rect area.
    /// </summary>
    private void SetupPages()
    {
        // Each child's LayoutElement, taken in order, is sized to the current content height, so
        // each page spans that height.
        _pages = content.childCount;

        var height = content.rect.height;

        var layouts = content.GetComponentsInChildren<LayoutElement>();

        for (int i = 0; i < _pages; i++)
        {
            layouts[i].preferredHeight = height;
        }
    }
}
