/*
 * Positions a crosshair image on its canvas and converts between screen pixels and canvas units.
 * The position lives in the image's anchoredPosition, which UpdatePosition and Move write
 * directly. NormalizeScreenPosition and GetScreenPosition scale between the Screen size and the
 * canvas sizeDelta. Init must run first because it caches the image's RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairHUD : PanelBase
{
    [SerializeField] private Image _sprite = null;
    private RectTransform _rectTransform = null;
    private RectTransform _canvasRect = null;

    /// <summary>
    /// Looked up on first use and then cached; the image must sit under a canvas.
    /// </summary>
    private RectTransform CanvasRect
    {
        get
        {
            if (_canvasRect == null)
                _canvasRect = _sprite.canvas.GetComponent<RectTransform>();

            return _canvasRect;
        }
    }
    
    public override void Init()
    {
        _rectTransform = _sprite.rectTransform;
        
        base.Init();
    }
    
    public override void Show()
    {
        // Re-centres on each Show using integer halves of the screen, so 1920x1080 gives (960,
        // 540) before mapping to canvas units.
        _rectTransform.anchoredPosition = NormalizeScreenPosition(new Vector2(Screen.width / 2, Screen.height / 2));

        base.Show();
    }

    public void UpdatePosition(float x, float y)
    {
        _rectTransform.anchoredPosition = new Vector2(x, y);
    }

    public void Move(float deltaX, float deltaY)
    {
        _rectTransform.anchoredPosition += new Vector2(deltaX, deltaY);
    }

    /// <summary>
    /// Treats anchoredPosition as relative to the canvas's bottom-left corner, as Show does. For
    /// example half the canvas size returns the screen centre.
    /// </summary>
    public Vector2 GetScreenPosition()
    {
        Vector2 canvasFraction = _rectTransform.anchoredPosition;
        // The position divided by the canvas size, times the screen size, gives pixels. For
        // example, (400, 225) on a 1600x900 canvas with a 1920x1080 screen gives (480, 270).
        canvasFraction.x /= CanvasRect.sizeDelta.x;
        canvasFraction.y /= CanvasRect.sizeDelta.y;
        Vector2 ret = new Vector2(Screen.width, Screen.height);

        ret.x *= canvasFraction.x;
        ret.y *= canvasFraction.y;
        
        return ret;
    }
    
    public Vector2 NormalizeScreenPosition(Vector2 screenPos)
    {
        screenPos.x = Utils.Map(screenPos.x, 0f, Screen.width, 0f, CanvasRect.sizeDelta.x);
        screenPos.y = Utils.Map(screenPos.y, 0f, Screen.height, 0f, CanvasRect.sizeDelta.y);

        return screenPos;
    }
    
    public Vector2 GetAnchoredPosition()
    {
        return _rectTransform.anchoredPosition;
    }
}
