/*
 * Shows a swipe hint, then fades it out while nudging it upward over half a second. Initialize
 * kills any running fade and restores full opacity and height 0, so the hint can be shown again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShowJumpingSwipe : PanelBase {
	[SerializeField]
	private Image _swipe;
	[SerializeField]
	private RectTransform _swipeTransform;

	private Sequence _hideSwipeSequence;

	public void Initialize (){
		_hideSwipeSequence.Kill();
		_swipe.color = new Color(1, 1, 1, 1);
		_swipeTransform.anchoredPosition = new Vector2 (_swipeTransform.anchoredPosition.x, 0); 
	}

	public void HideObject(){

		Vector2 uptarget = new Vector2(_swipeTransform.anchoredPosition.x, _swipeTransform.anchoredPosition.y + 1);
		_hideSwipeSequence = DOTween.Sequence ();
		_hideSwipeSequence.Join (_swipe.DOFade (0, 0.5f));
		// SetUpdate(true) runs the sequence on unscaled time, so it still plays while
		// Time.timeScale is 0.
		_hideSwipeSequence.SetUpdate (true);
		_hideSwipeSequence.Join (_swipeTransform.DOAnchorPos (uptarget, 0.5f));

	}
}
