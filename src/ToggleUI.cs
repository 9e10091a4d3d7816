/*
 * Toggle that slides a knob, tints it and cross-fades on and off labels to show its state. Awake
 * applies the starting state without sound; each click flips the value, plays a press sound and
 * animates to the new state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Toggle class extensions. Separated because of versions conflict. 
/// It includes audio, graphical and animated toggles.
/// </summary>
public class ToggleUI : Toggle, IPointerClickHandler {

    [SerializeField] private RectTransform _toggle;
    [SerializeField] private Image _toggleImage;
    [SerializeField] private Text _on, _off;
    [SerializeField] private Color _colorOn = Color.white;
    [SerializeField] private Color _colorOff = Color.white;

    protected override void Awake()
    {
        base.Awake();
        OnValueChanged(isOn);
    }

    /// <summary>
    /// Declared new, and the class lists IPointerClickHandler again so the event system calls this
    /// method in place of the base Toggle click.
    /// </summary>
    public new virtual void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;

        AudioController.Play("UI_ButtonPress");

        OnValueChanged(isOn);
    }

    private void OnValueChanged(bool value)
    {
        if (value)
        {
            PlayToggleOn();
        }
        else
        {
            PlayToggleOff();
        }
    }

    private void PlayToggleOn()
    {
        // Completing running tweens first means rapid clicks start from a finished state instead
        // of mid-fade.
        _on.DOComplete();
        _off.DOComplete();

        _on.DOFade(1f, 0.4f);
        _off.DOFade(0, 0.1f);

        // The knob sits at x = 70 when on and -70 when off.
        _toggle.DOAnchorPosX(70f, 0.3f);
        _toggleImage.DOColor(_colorOn, 0.2f);
    }

    private void PlayToggleOff()
    {
        _on.DOComplete();
        _off.DOComplete();

        _off.DOFade(1f, 0.4f);
        _on.DOFade(0, 0.1f);

        _toggle.DOAnchorPosX(-70f, 0.3f);
        _toggleImage.DOColor(_colorOff, 0.2f);
    }
}
