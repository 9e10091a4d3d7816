/*
 * Plays a hold-then-swipe hint with DOTween. Init snapshots the background colour and rect, the
 * hold icon scale and the arrow position, then builds one paused sequence kept for reuse. Show,
 * which does nothing before Init, resets those values and restarts the sequence, looping if
 * SetLoop(true) was called earlier. Hide pauses it and Finish resets, kills it and clears the init
 * flag, so Init must run again before the next Show.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HoldSwipe : PanelBase 
{
	#region Editor Variables
	[SerializeField] Image _background, _swipe, _hold;
	[SerializeField] RectTransform _bgTrans, _swipeTrans, _holdTrans;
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
		_holdOrScale = _holdTrans.localScale;
		_swipeOrPos = _swipeTrans.localPosition;
		_bgOrRect = _bgTrans.rect;

		base.Init ();
		_sequence = DOTween.Sequence();
		// Auto-kill is off so the same sequence can be restarted on every Show.
		_sequence.SetAutoKill(false);
		// From 0 to 0.5 s the background fades in and widens to 666; until 0.8 s the arrow slides
		// to x -174 and the hold icon grows to 1.285; from 0.8 to 1.2 s the arrow moves to x 392
		// while all three images fade out.
		_sequence.Append(_background.DOFade(1F, .5F))
			.Join(_bgTrans.DOSizeDelta(new Vector2(666F, _bgOrRect.height), .5F))
			.Join(_swipe.DOFade(1F, .5F))
			.Join(_swipeTrans.DOAnchorPosX(-174F, .8F).SetEase(Ease.OutSine))
			.Join(_holdTrans.DOScale(new Vector3(1.285F, 1.285F, 1.285F), .8F))
			.Append(_swipeTrans.DOAnchorPosX(392F, .4F))
			.Join(_background.DOFade(0F, .4F))
			.Join(_swipe.DOFade(0F, .4F))
			.Join(_hold.DOFade(0F, .4F))
			;
		_sequence.Pause();
		// Unscaled time keeps the hint running while Time.timeScale is 0.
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
			if (_loop)
			{
				// Loop mode is read only here, so SetLoop applies from the next Show; -1 repeats
				// forever.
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
		_holdTrans.localScale = _holdOrScale;
		_swipeTrans.localPosition = _swipeOrPos;
		_bgTrans.sizeDelta = new Vector2(_bgOrRect.width, _bgOrRect.height);
	}

	public void SetLoop(bool loop)
	{
		_loop = loop;
	}
}
