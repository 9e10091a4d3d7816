/*
 * Positions two markers vertically by a 0 to 1 factor, and puts both back at the top whenever the
 * panel is initialised or shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class RowingHUD : PanelBase
{
    [SerializeField] RectTransform _rightBall;
    [SerializeField] RectTransform _leftBall;
    [SerializeField] Image _rightImage;
    [SerializeField] Image _leftImage;
    
    public override void Init() {
        Reset();
		base.Init ();
    }

	public void MoveRightBall(float factor){
        // Setting both anchors to 1 - factor pins the marker at that height: factor 0 is the top,
        // 1 the bottom, and 0.25 gives anchor y 0.75.
        _rightBall.anchorMax = new Vector2(_rightBall.anchorMax.x, 1-factor);
        _rightBall.anchorMin = new Vector2(_rightBall.anchorMin.x, 1-factor);
    }

    public void MoveLeftBall(float factor){
        _leftBall.anchorMax = new Vector2(_leftBall.anchorMax.x, 1-factor);
        _leftBall.anchorMin = new Vector2(_leftBall.anchorMin.x, 1-factor);
    }

    public override void Show() {
        base.Show();
        Reset();
    }

    private void Reset(){
        MoveRightBall(0);
        MoveLeftBall(0);
    }
}
