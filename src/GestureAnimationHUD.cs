/*
 * Gesture hint panel that holds a Gesture reference and drives three images: a circle timer whose
 * fill comes from UpdateTime and whose scale comes from SetCircleTimerSize, an arrow, and a
 * highlight image on this GameObject. Show turns the timer and arrow components back on,
 * SpecialHide turns all three off, and DisplayCircleTimer activates or deactivates the timer's
 * whole GameObject instead.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GestureAnimationHUD : PanelBase
{
    #region EDITOR VARIABLES

    // Gesture
    [SerializeField]
    private Gesture _gesture;

    // Gesture highlight image
    private Image _highlighted;

    // Image used as circle timer. With options as fill and others.
    [SerializeField]
    private Image _circleTimer;
    
    [SerializeField]
    private Image _arrowimage;
    #endregion

    #region RectTransform
    [SerializeField]
    private RectTransform _timerCircleRectTransform;

    #endregion

    #region PROPERTIES
    public Gesture gesture { get { return _gesture; } }

    #endregion

    public override void Show()
    {
        base.Show();
        _circleTimer.enabled        = true;
        _arrowimage.enabled         = true;
    }
    /// <summary>
    /// _highlighted is only fetched inside Highlight, so Highlight must have run once before this
    /// call.
    /// </summary>
    public void SpecialHide()
    {
        _circleTimer.enabled = false;
        _arrowimage.enabled = false;
        _highlighted.enabled = false;
    }
    public void ShowCircleTimer()
    {
        DisplayCircleTimer(true);
    }

    public void HideCircleTimer()
    {
        DisplayCircleTimer(false);
    }

    /// <summary>
    /// Works on the GameObject, not the Image component that Show enables, so a timer hidden here
    /// stays hidden after Show.
    /// </summary>
    public void DisplayCircleTimer(bool value)
    {
        if (_circleTimer != null)
        {
            _circleTimer.gameObject.SetActive(value);
        }

        if (value)
        {
            // Showing resets the timer to full size.
            SetCircleTimerSize(1);
        }
    }

    public void SetCircleTimerSize(float val_BetweenZeroToOne)
    {
        // Out-of-range input is clamped: 1.4 gives scale 1 and -0.2 gives 0.
        val_BetweenZeroToOne = Mathf.Clamp(val_BetweenZeroToOne, 0, 1);
        _timerCircleRectTransform.localScale = Vector3.one * val_BetweenZeroToOne;
    }


	public void UpdateTime(float time)
	{
		_circleTimer.fillAmount = time;
	}

	public void Highlight(bool state)
	{
		if(_highlighted == null)
		{
			// Looked up lazily on first use from this GameObject's Image.
			_highlighted = GetComponent<Image>();
		}
		_highlighted.enabled = state;
	}
}
