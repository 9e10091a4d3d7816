/*
 * Draws a vertical fill bar with an optional target marker; Init chooses either the plain target
 * or the ranged one. Target positions arrive as fractions of the bar height and become local
 * units. GetPerfectRange and GetGoodRange return half-heights of the plain target. The bar height
 * is read once in Awake from the panel's RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalBarHUD : PanelBase {
	
	public const float PERFECT_RANGE = 0.25f;
    
    
	private float _barHeight;

	[SerializeField]
	private Image _fillImage;
	[SerializeField]
	private GameObject _limit;
    [SerializeField]
    private RectTransform _target;
    [SerializeField]
    private RectTransform _rangeTarget;

    private RectTransform _currentTarget;

    private float _targetPos;

	public float BarHeight {
		get{
			return _barHeight;
		}
	}

    public override void Hide()
    {
        base.Hide();

        UpdateBar(0);
    }

    public void Init(bool enableTarget = true, bool ranged = false)
    {
        if (ranged)
            _currentTarget = _rangeTarget;
        else
            _currentTarget = _target;

        // Both markers and the limit are hidden before the chosen marker is shown, so switching
        // between plain and ranged leaves only one marker visible.
        DisableTarget();
        if (enableTarget)
        {
            EnableTarget();
        }
    }

	public void UpdateBar(float value){
		_fillImage.fillAmount = value;
	}

	public float GetFilledPosition(float value){
		return Utils.Map (value, 0, 1, 0, BarHeight);
	}

    public void SetTargetPosition(float value)
    {
       
        float pos = _barHeight * value;
        // Clamped by half the plain target's height so the marker stays inside the bar; with a bar
        // of 800, a target height of 100 and value 1, 800 clamps to 750. The plain target's height
        // is used even when the ranged marker is current.
        pos = Mathf.Clamp(pos, _target.sizeDelta.y / 2, _barHeight - _target.sizeDelta.y / 2);
        _currentTarget.anchoredPosition = new Vector2(_currentTarget.anchoredPosition.x, pos);
    }

    public float GetTargetPosition()
    {
        return _currentTarget.anchoredPosition.y;
    }

    public float GetPerfectRange()
    {
        // The perfect range is a quarter of the good range; a target 100 high gives 12.5 for
        // perfect and 50 for good.
        return (_target.sizeDelta.y * PERFECT_RANGE) / 2;
    }

    public float GetGoodRange()
    {
        return (_target.sizeDelta.y) / 2;
    }

	public void EnableLimit(){
		_limit.SetActive (true);
	}
    public void EnableTarget()
    {
        _currentTarget.gameObject.SetActive(true);
    }

    public void DisableTarget()
    {
        _target.gameObject.SetActive(false);
        _rangeTarget.gameObject.SetActive(false);
		_limit.SetActive(false);
    }

    public void SetTargetSize(float height)
    {
        _target.sizeDelta = new Vector2(_target.sizeDelta.x, height);
    }

    private void Awake()
    {
        // _barHeight starts at 0, so this reads the height once from the RectTransform.
        if (_barHeight == 0)
        {
            _barHeight = this.GetComponent<RectTransform>().sizeDelta.y;
        }
    }
}
