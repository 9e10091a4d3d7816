/*
 * Drives the trampoline overlay: a flip counter, two swipe hints and one image for each landing
 * grade. Init sets the counter to 0 and makes every image transparent. The show and hide methods
 * animate an image through ShowImage and HideImage with DOTween, optionally after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TrampolineHUD : PanelBase {

	public enum LandingType{
		Perfect,
		Good,
		Bad,
		None
	}
	/// <summary>
	/// Holds the last grade passed to ShowCurrentLanding or HideCurrentLanding; this class never
	/// reads it back.
	/// </summary>
	public LandingType _landingType;

	[SerializeField]
	private Text _flipCounterText;
	[SerializeField]
	private Image _swipeLeftImage;
	[SerializeField]
	private Image _swipeRightImage;
	[SerializeField]
	private Image _landingPerfectImage;
	[SerializeField]
	private Image _landingGoodImage;
	[SerializeField]
	private Image _landingBadImage;



	public override void Init ()
	{
		base.Init ();
		_flipCounterText.text = 0.ToString();

		_landingPerfectImage.color = new Color (1, 1, 1, 0);
		_landingGoodImage.color = new Color (1, 1, 1, 0);
		_landingBadImage.color = new Color (1, 1, 1, 0);

		_swipeLeftImage.color = new Color (1, 1, 1, 0);
		_swipeRightImage.color = new Color (1, 1, 1, 0);
	}

	public void SetCurrentFlips(int nFlips){
		_flipCounterText.text = nFlips.ToString();
	}

	public void ShowSwipes(){
		ShowImage (_swipeLeftImage);
		ShowImage (_swipeRightImage);
	}
	
	public void HideSwipes(){
		HideImage (_swipeLeftImage);
		HideImage (_swipeRightImage);
	}

	public void ShowCurrentLanding(LandingType landingType, float delay = 0){
		_landingType = landingType;
		// None matches no case, so it only records the grade and shows nothing.
		switch (_landingType) {
			case LandingType.Perfect:
				ShowImage(_landingPerfectImage, delay);
				break;
			case LandingType.Good:
				ShowImage(_landingGoodImage, delay);
				break;
			case LandingType.Bad:
				ShowImage(_landingBadImage, delay);
				break;
		}
		
	}

	public void HideCurrentLanding(LandingType landingType, float delay = 0){
		_landingType = landingType;
		switch (_landingType) {
		case LandingType.Perfect:
			HideImage(_landingPerfectImage, delay);
			break;
		case LandingType.Good:
			HideImage(_landingGoodImage, delay);
			break;
		case LandingType.Bad:
			HideImage(_landingBadImage, delay);
			break;
		}
	}

	private void ShowImage(Image img, float delay = 0){
		float animTime = 0.5f;
		// Each show starts the image at double size and fully transparent, then shrinks it to
		// normal size and fades it in over half a second.
		img.transform.localScale = Vector3.one*2;
		img.color = new Color (1, 1, 1, 0);
		img.transform.DOScale(Vector3.one, animTime).SetDelay(delay);
		img.DOFade (1, animTime).SetDelay(delay);
	}

	private void HideImage(Image img, float delay = 0){
		float animTime = 0.5f;
		// Hiding shrinks the image to zero scale, which is why ShowImage sets the scale again
		// before it animates.
		img.transform.DOScale(Vector3.zero, animTime).SetDelay(delay);
		img.DOFade (0, animTime).SetDelay(delay);
	}
}
