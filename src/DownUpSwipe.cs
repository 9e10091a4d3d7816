/*
 * Plays a down-then-up swipe hint with DOTween. Init snapshots the background colour, arrow
 * position and background rect, then builds one paused sequence that is kept for reuse. Show,
 * which does nothing before Init, resets those values and restarts the sequence, looping it if
 * SetLoop(true) was called earlier. Hide pauses it and Finish resets, kills it and clears the init
 * flag, so Init must run again before the next Show.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DownUpSwipe : PanelBase 
{
    #region Editor Variables
    [SerializeField] Image _background, _swipe;
    [SerializeField] RectTransform _bgTrans, _swipeTrans;
    #endregion

    #region Variables
    private bool _isInit;
    private Sequence _sequence;
    private bool _loop;
    private Color _bgOrCol;
    private Vector3 _holdOrScale, _swipeOrPos;
    private Rect _bgOrRect;

    #endregion

    #region Overridden methods
    public override void Init()
	{
        _bgOrCol = _background.color;

        _swipeOrPos = _swipeTrans.localPosition;
		_bgOrRect = _bgTrans.rect;

		base.Init ();
        _sequence = DOTween.Sequence();
        // Without auto-kill the sequence survives completion, so Show can replay it with Restart
        // and Finish has to kill it explicitly.
        _sequence.SetAutoKill(false);
        _sequence.Append(_swipeTrans.DOScaleX(1F, 0F))//when first drown, the arrow will flip
                 .Append(_background.DOFade(1F, .5F))
                 .Join(_bgTrans.DOSizeDelta(new Vector2(450F, _bgOrRect.height), .5F))
                 .Join(_swipe.DOFade(1F, .5F))
                 .Join(_swipeTrans.DOAnchorPosY(-315F,.8F).SetEase(Ease.OutSine))//down swipe distance
                 .Append(_swipeTrans.DOScaleX(-1F, 0F))//first up, the arrow will flip
                 .Append(_swipeTrans.DOAnchorPosY(-135F, .4F))//up distance
                 .Join(_background.DOFade(0F, .4F).SetEase(Ease.InExpo))
                 .Join(_swipe.DOFade(0F, .4F).SetEase(Ease.InExpo))
                 ;
        _sequence.Pause();
        // Runs on unscaled time, so the hint keeps playing while Time.timeScale is 0.
        _sequence.SetUpdate(true);
        _isInit = true;

    }

    public override void Finish()
	{
		if (_isInit)
		{
			Reset();
			SetLoop(false);

			if (_sequence != null)
			{
				_sequence.Kill(false);
			}
		}
		base.Finish ();
        _isInit = false;
	}

    public override void Show()
    {
        if (_isInit)
        {
            base.Show();
			// Loop mode is read only here, so SetLoop takes effect on the next Show; -1 repeats
			// forever.
			if (_loop)
			{
				_sequence.SetLoops(-1, LoopType.Restart);
			}
			else
			{
				_sequence.SetLoops(0);
			}
			Reset();
			_sequence.Restart();
        }
    }
    public override void Hide()
    {
        if (_sequence != null)
        {
            _sequence.Pause();
        }

        base.Hide();
    }
    #endregion

    private void Reset()
	{
		_swipe.color = _background.color = _bgOrCol;
		_swipeTrans.localPosition = _swipeOrPos;
		_bgTrans.sizeDelta = new Vector2(_bgOrRect.width, _bgOrRect.height);
	}

	public void SetLoop(bool loop)
	{
		_loop = loop;
	}
}
