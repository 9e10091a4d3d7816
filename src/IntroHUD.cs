/*
 * Runs an intro screen with title, index and tutorial texts, a countdown circle and a set of
 * tutorial panels. Initialize loads the tutorial panels once. Init resets anchors, mask and circle
 * and plays the slide-in animation. EnableTutorialHUD and DisableTutorialHUDS move panels under
 * the tutorial parent and back again. UpdateDisplay swaps the central text with a shrink-fade and
 * sweeps the circle, ShowCountDown moves the elements upward, and HideOverlay slides the mask away
 * and clears the tutorials.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IntroHUD : PanelBase
{
    [SerializeField]
    Text _display;

    [SerializeField]
    Text _title;

    [SerializeField]
    Text _tutorial;

    [SerializeField]
    Text _index;

    [SerializeField]
    Image _circle;

    [SerializeField]
    GameObject _overlay;

    [SerializeField]
    CanvasGroup _tutorialCanvas;

    [SerializeField]
    PanelLoader _tutorialHUDLoader;

    [SerializeField]
    Transform _tutorialParent;

    [SerializeField]
    CanvasGroup _tutorialHUDCanvasGroup;

    /// <summary>
    /// Filled by Initialize; EnableTutorialHUD dereferences it, so Initialize must run first.
    /// </summary>
    Dictionary<Type, PanelBase> _tutorialHUDS;
    /// <summary>
    /// Holds the panels currently reparented under _tutorialParent. It is null before Initialize,
    /// which DisableTutorialHUDS tolerates, so Hide can run earlier.
    /// </summary>
    List<PanelBase> _currentTutorials;

    bool _lastDirection;

    public override void Initialize()
    {
        base.Initialize();

        _tutorialHUDS = _tutorialHUDLoader.LoadPanels();
        _currentTutorials = new List<PanelBase>();
    }

    public override void Init()
    {
        // The mask starts at uv y 0; HideOverlay tweens y to 1.
        _maskLayer.uvRect = new Rect(0.5f, 0, 0.5f, 0.285f);
        _display.text = string.Empty;
        // With false here and fill 0, the first UpdateDisplay fills clockwise to 1.
        _lastDirection = false;
        _circle.fillAmount = 0;

        _circle.rectTransform.anchorMin = new Vector2(0.5f, 1);
        _circle.rectTransform.anchorMax = new Vector2(0.5f, 1);

        _tutorial.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _tutorial.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

        _index.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _index.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

        _title.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _title.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

        _tutorialHUDCanvasGroup.alpha = 0;

        base.Init();

        IntroAnimation();
    }

    public override void Hide()
    {
        base.Hide();

        DisableTutorialHUDS();
    }

    public void UpdateDisplay(string text, float time = 0)
    {
        Sequence sequence = DOTween.Sequence();

        sequence.Append(_display.DOFade(0, 0.2f).OnComplete
        (
            () => 
            {
                // The text is swapped at the end of the 0.2 s fade-out, while it is invisible and
                // scaled to zero; the whole swap takes 0.4 s.
                _display.text = text;
            }
        ));
        sequence.Join(_display.transform.DOScale(Vector3.zero, 0.2f));
        sequence.Append(_display.DOFade(1, 0.2f));
        sequence.Join(_display.transform.DOScale(Vector3.one, 0.2f));

        // Direction alternates per call: the first call fills clockwise from 0 to 1 over time, and
        // the second empties counter-clockwise back to 0. A time of 0 jumps at once.
        _lastDirection = !_lastDirection;
        _circle.fillClockwise = _lastDirection;
        _circle.DOFillAmount(_lastDirection ? 1 : 0, time).SetEase(Ease.Linear);
    }

    public void UpdateTitle(string text)
    {
        _title.text = text;
    }

    public void UpdateTutorial(string text)
    {
        _tutorial.text = text;
    }

    public void UpdateIndex(string text)
    {
        _index.text = text;
    }

    public void ShowCountDown()
    {
        // All six tweens run in parallel for 1 s from the centred anchors set in Init. The title's
        // target y of 1.2 puts its anchor above the parent's top edge.
        DOTween.To(() => _circle.rectTransform.anchorMax,
                   (x) => _circle.rectTransform.anchorMax = x,
                   new Vector2(0.5f, 0.715f),
                   1);
        DOTween.To(() => _circle.rectTransform.anchorMin,
                   (x) => _circle.rectTransform.anchorMin = x,
                   new Vector2(0.5f, 0.715f),
                   1);

        DOTween.To(() => _index.rectTransform.anchorMax,
                   (x) => _index.rectTransform.anchorMax = x,
                   new Vector2(0.5f, 1),
                   1);
        DOTween.To(() => _index.rectTransform.anchorMin,
                   (x) => _index.rectTransform.anchorMin = x,
                   new Vector2(0.5f, 1),
                   1);

        DOTween.To(() => _title.rectTransform.anchorMax,
                   (x) => _title.rectTransform.anchorMax = x,
                   new Vector2(0.5f, 1.2f),
                   1);
        DOTween.To(() => _title.rectTransform.anchorMin,
                   (x) => _title.rectTransform.anchorMin = x,
                   new Vector2(0.5f, 1.2f),
                   1);
    }

    public void HideOverlay()
    {
        DOTween.To(() => _maskLayer.uvRect,
                   (x) => _maskLayer.uvRect = x,
                   new Rect(0.5f, 1, 0.5f, 0.285f),
                   1).SetEase(Ease.InQuad);
        _tutorialCanvas.DOFade(0, 0.3f);
        DisableTutorialHUDS();
    }

    public void EnableTutorialHUD(Type type)
    {
        PanelBase panel;
        // An unregistered type is ignored; the same type enabled twice is added to the list twice.
        if (_tutorialHUDS.TryGetValue(type,out panel))
        {
            panel.Init();
            _currentTutorials.Add(panel);
            panel.transform.SetParent(_tutorialParent);
        }
    }

    public void DisableTutorialHUDS()
    {
        if (_currentTutorials == null) return;

        for (int i = 0; i < _currentTutorials.Count; i++)
        {
            // Each panel is reparented back under this HUD before Finish, then the list is cleared
            // so the next enable starts empty.
            _currentTutorials[i].transform.SetParent(this.transform);
            _currentTutorials[i].Finish();
        }

        _currentTutorials.Clear();
    }

    void IntroAnimation()
    {
        _index.rectTransform.anchoredPosition = new Vector2(-500, 493);
        _title.rectTransform.anchoredPosition = new Vector2(-1000, 350);

        _index.color = new Color(1, 1, 1, 1);
        _title.color = new Color(1, 1, 1, 1);

        _tutorialCanvas.alpha = 0;

        Sequence sequence = DOTween.Sequence();

        // The index slides from x -500 over 1 s and the title from x -1000 over 0.7 s, together.
        // Both tutorial canvases then fade in from 1 s to 2 s.
        sequence.Append(_index.rectTransform.DOAnchorPosX(0, 1));
        sequence.Join(_title.rectTransform.DOAnchorPosX(0, 0.7f));
        sequence.Append(_tutorialCanvas.DOFade(1, 1));
        sequence.Join(_tutorialHUDCanvasGroup.DOFade(1, 1));
    }
}
