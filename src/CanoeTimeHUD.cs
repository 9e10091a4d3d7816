/*
 * Shows a timer readout that can be swapped for a penalty message over a red background. Init
 * caches the GameObjects of the four serialized elements, so it must run before ShowPenalty and
 * HidePenalty, which toggle those cached objects. ShowPenalty cross-fades the timer out and the
 * penalty text in over T_FADE_PENALTY seconds, and HidePenalty reverses this either animated or
 * instantly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CanoeTimeHUD : PanelBase
{
    private const float T_FADE_PENALTY = 0.4f;
    
    [SerializeField] private Image _redBackground = null;
    [SerializeField] private Image _blackBackground = null;
    [SerializeField] private Text _timerText = null;
    [SerializeField] private Text _penaltyText = null;

    private GameObject _timerObject = null;
    private GameObject _penaltyObject = null;
    private GameObject _redObject = null;
    private GameObject _blackObject = null;
    
    public void UpdateTime(float time)
    {
        // The format gives two integer and two decimal digits, so 5.237 displays as "05.24".
        _timerText.text = time.ToString("00.00");
    }

    public override void Init()
    {
        _timerObject = _timerText.gameObject;
        _penaltyObject = _penaltyText.gameObject;
        _redObject = _redBackground.gameObject;
        _blackObject = _blackBackground.gameObject;
        _penaltyObject.SetActive(false);
        _redObject.SetActive(false);
        
        // Restores full opacity because ShowPenalty fades the timer text to zero alpha.
        _timerText.color = new Color(1f, 1f, 1f, 1f);
        
        base.Init();
    }

    public void ShowPenalty()
    {
        _blackObject.SetActive(false);
        _timerObject.SetActive(false);
        _penaltyObject.SetActive(true);
        _redObject.SetActive(true);
        
        // The penalty text starts transparent so DOFade animates it from 0 up to 1.
        _penaltyText.color = new Color(1f, 1f, 1f, 0f);
        _penaltyText.DOFade(1f, T_FADE_PENALTY);
        _timerText.DOFade(0f, T_FADE_PENALTY);
    }

    public void HidePenalty(bool instant = false)
    {
        _blackObject.SetActive(true);
        _timerObject.SetActive(true);
        if (instant)
        {
            _penaltyText.color = new Color(1f, 1f, 1f, 0f);
            _timerText.color = new Color(1f, 1f, 1f, 1f);
            _penaltyObject.SetActive(false);
            _redObject.SetActive(false);
        }
        else
        {
            _timerText.DOFade(1f, T_FADE_PENALTY);
            // The penalty object and red background are deactivated only after the fade completes,
            // so they stay visible while fading out.
            _penaltyText.DOFade(0f, T_FADE_PENALTY).OnComplete(()=>
            {
                _penaltyObject.SetActive(false);
                _redObject.SetActive(false);
            });
        }
    }
}
