/*
 * Drives the home screen: Init renders the stadium scene into a UI texture and either plays the
 * one-time intro armed by SetIntro or snaps to the resting layout via Reset. Awake creates one
 * icon per game, and OnPlayGauntlet splits icon indices into chosen and other games before
 * CompeteAnimation builds a tween timeline that freezes the 3D view into still images, arranges
 * the chosen icons in a ring and hands off to compete mode. _competeIntro, set there and cleared
 * by Reset, makes Finish play a closing wipe instead of tearing the scene down directly. The
 * remaining handlers open menus or modals.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Random = UnityEngine.Random;

public class MainMenu : MenuPanel
{
    /// <summary>
    /// Static, so subscribers hear it from any MainMenu instance; it is raised right after the
    /// challenges menu opens.
    /// </summary>
    public static event EventHandler OpenChallenges;
    /// <summary>
    /// Checks for subscribers first because invoking an event with none throws a
    /// NullReferenceException; the sender is this menu.
    /// </summary>
    protected void OpeningChallenges()
    {
        if (OpenChallenges != null)
        {
            OpenChallenges(this, EventArgs.Empty);
        }
    }

    [SerializeField]
    private Text _competeLabel;
    [SerializeField]
    private Text _trainLabel;
    [SerializeField]
    private Text _builtPerformCopy;
    [SerializeField]
    private RectTransform _enviroment;
    [SerializeField]
    private RectTransform _gamesParent;
    [SerializeField]
    private RectTransform _shuffleGames;
    [SerializeField]
    private RectTransform _splash;
    [SerializeField]
    private RawImage _static;
    [SerializeField]
    private RawImage _blurred;
    [SerializeField]
    private CanvasGroup _logo;
    [SerializeField]
    private CanvasGroup _bottomPanel;
    [SerializeField]
    private RectTransform[] _topPanel;
    [SerializeField]
    private Image _circle;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private GameObject _compete;
    [SerializeField]
    private Transform _camera;
    [SerializeField]
    private Transform _cameraPath;

    /// <summary>
    /// True from CompeteAnimation until Reset; Finish reads it to choose between the wipe and the
    /// direct teardown.
    /// </summary>
    private bool _competeIntro;
    /// <summary>
    /// Set by SetIntro and cleared by StartIntro, so the intro plays on a single Init.
    /// </summary>
    private bool _intro = false;
    private List<IGame> _games;
    private List<Image> _gamesIcons;
    /// <summary>
    /// Indices into _games and _gamesIcons picked by compete mode; the first entry is the icon
    /// highlighted in the ring.
    /// </summary>
    private List<int> _competeGames;
    /// <summary>
    /// The indices 0–27 that are not in _competeGames, built in OnPlayGauntlet.
    /// </summary>
    private List<int> _otherGames;

    public override void Initialize()
    {
        base.Initialize();

        _competeLabel.text = LM.home.compete;
        _trainLabel.text = LM.home.train;
        _builtPerformCopy.text = LM.home.builtPerform;
    }

    public override void Init()
    {
        GM.Analytics.TrackState("pt:home");

        // The camera renders into UI.UI3D rather than the screen so the scene appears inside the
        // menu; both exit paths set targetTexture back to null.
        GM.LoadEnviroment(Enviroments.Stadium, _enviroment);
        GM.MoveCamera(_camera);
        GM.MainCamera.targetTexture = UI.UI3D;
        GM.MainCamera.fieldOfView = 40f;

        if (_intro)
        {
            StartIntro();
        }
        else
        {
            Reset();
        }

        base.Init();
    }

    public override void Finish()
    {
        if (_competeIntro)
        {
            // Closing wipe after compete: both layers slide their uvRect, and only the longer 1 s
            // mask tween calls FinishAnimation, on completion or pause, which re-enables input
            // before base.Finish.
            DOTween.To(() => _darkLayer.uvRect, x => _darkLayer.uvRect = x, new Rect(0.5f, 0f, 0.5f, 0.285f), 0.7f).SetEase(Ease.InQuad);
            DOTween.To(() => _maskLayer.uvRect, x => _maskLayer.uvRect = x, new Rect(0.5f, 1f, 0.5f, 0.285f), 1f).SetEase(Ease.InQuad).OnComplete(FinishAnimation).OnPause(FinishAnimation);
        }
        else
        {
            UI.GetUI32DImage();
            base.Finish();
            // Normal exit unloads the environment, restores the camera and stops rendering into
            // the UI texture.
            GM.ResetEnviroments();
            GM.ResetCamera();
            GM.MainCamera.targetTexture = null;
        }
    }

    private void Awake()
    {
        _gamesIcons = new List<Image>();
        _games = GM.GetGames();

        // Icon i mirrors _games[i], so any game index from compete mode also indexes _gamesIcons;
        // each icon is 200×200 and parented without keeping its world position.
        for (int i = 0; i < _games.Count; i++)
        {
            _gamesIcons.Add(new GameObject(_games[i].GetName()).AddComponent<Image>());
            _gamesIcons[i].sprite = _games[i].GetImage();
            _gamesIcons[i].transform.SetParent(_gamesParent, false);
            _gamesIcons[i].rectTransform.sizeDelta = new Vector2(200, 200);
        }
    }

    private void Update()
    {
        // Turns the camera path 5 degrees per second around Y, decreasing the angle, every frame.
        _cameraPath.localRotation = Quaternion.Euler(0f, _cameraPath.localRotation.eulerAngles.y - 5f * Time.deltaTime, 0f);
    }

    private void FinishAnimation()
    {
        UI.Input(true);
        base.Finish();
    }

    private void CompeteAnimation()
    {
        // Input stays off until Reset or FinishAnimation turns it back on.
        UI.Input(false);
        _competeIntro = true;

        Sequence sequence = DOTween.Sequence();
        Sequence gamesSequence = DOTween.Sequence();
        Sequence otherGamesSequence = DOTween.Sequence();

        // Chosen icons move one after another, 0.15 s each, to the ring slots from GetPosition;
        // three chosen games take 0.45 s.
        for (int i = 0; i < _competeGames.Count; i++)
        {
            Image image = _gamesIcons[_competeGames[i]];
            gamesSequence.Append(image.rectTransform.DOAnchorPos(GetPosition(i), .15f));
        }

        // Needs at least one chosen game: the first grows to 1.1× while the rest fade to half
        // alpha over the same 0.25 s.
        gamesSequence.Append(_gamesIcons[_competeGames[0]].rectTransform.DOScale(Vector3.one * 1.1f, .25f));

        for (int i = 1; i < _competeGames.Count; i++)
        {
            Image image = _gamesIcons[_competeGames[i]];
            gamesSequence.Join(image.DOFade(.5f, .25f));
        }

        // Unchosen icons leave in reverse index order, 0.1 s each, towards (-400, -400) with an
        // InSine ease.
        for (int i = _otherGames.Count - 1; i >= 0; i--)
        {
            Image image = _gamesIcons[_otherGames[i]];
            otherGamesSequence.Append(image.rectTransform.DOAnchorPos(new Vector2(-400, -400), .1f).SetEase(Ease.InSine));
        }

        // The 3D view is captured into the still and blurred images before the environment and
        // camera are reset below, so the screen keeps showing the scene after live rendering
        // stops.
        _static.texture = UI.GetUI32DImage();
        _static.gameObject.SetActive(true);
        _blurred.texture = UI.GetUI32DImageBlurred();
        _blurred.gameObject.SetActive(true);

        _blurred.color = new Color(1f, 1f, 1f, 0f);
        _blurred.gameObject.SetActive(true);

        GM.ResetEnviroments();
        GM.ResetCamera();
        GM.MainCamera.targetTexture = null;

        // First step: the blur fades in over the still while both zoom to the central 80% of their
        // texture; logo, bottom panel and top panel pieces fade or shrink alongside, the pieces
        // with random delays under 0.2 s.
        sequence.Append(_blurred.DOFade(1f, .75f));
        sequence.Join(DOTween.To(() => _static.uvRect, x => _static.uvRect = x, new Rect(.1f, .1f, .8f, .8f), 1.3f));
        sequence.Join(DOTween.To(() => _blurred.uvRect, x => _blurred.uvRect = x, new Rect(.1f, .1f, .8f, .8f), 1.3f));
        sequence.Join(_logo.DOFade(0f, .75f));
        sequence.Join(_logo.transform.DOScale(Vector3.one * 1.1f, .75f));
        sequence.Join(_bottomPanel.DOFade(0f, .75f).SetDelay(0.3f));

        for (int i = 0; i < _topPanel.Length; i++)
        {
            sequence.Join(_topPanel[i].DOScale(Vector3.zero, .3f).SetEase(Ease.InBack).SetDelay(Random.value / 5f));
        }

        // Starts once the first step ends: the compete panel activates as the circle begins fading
        // in, and the reveal sound plays when the circle is opaque.
        sequence.Append(_circle.DOFade(1f, .5f).OnStart(() => _compete.SetActive(true)).OnComplete(() => AudioController.Play("UI_10RandomSportsReveal")));

        // In the same step every icon, chosen or not, flies to the centre over 0.2–0.4 s.
        for (int i = 0; i < _gamesIcons.Count; i++)
        {
            sequence.Join(_gamesIcons[i].rectTransform.DOAnchorPos(Vector2.zero, .2f + Random.value / 5f).SetDelay(Random.value / 10f).SetEase(Ease.InQuad));
        }

        // After the gather, unchosen icons are reparented and fly off while the chosen ones spread
        // into the ring 0.3 s later; compete mode starts once both finish.
        sequence.AppendCallback(PrepareShuffle);
        sequence.Join(otherGamesSequence);

        sequence.Join(gamesSequence.SetDelay(.3f));
        sequence.AppendCallback(GM.StartCompeteMode);
    }
    private Vector2 GetRandomPosition()
    {
        float angle = Random.value * 360;

        // Returns a point at distance 1500 from the centre, since cos² + sin² = 1; Reset uses it
        // to scatter the icons.
        return Vector2.right * 1500 * Mathf.Cos(angle) + Vector2.up * 1500 * Mathf.Sin(angle);
    }
    private Vector2 GetPosition(int index)
    {
        // Slot 0 is straight up at (0, 360); each further index steps π/5 (36°) clockwise, so slot
        // 1 is about (212, 291) and ten slots close the circle.
        float angle = -index * Mathf.PI / 5 + Mathf.PI / 2;

        return Vector2.right * 360 * Mathf.Cos(angle) + Vector2.up * 360 * Mathf.Sin(angle);
    }
    private void PrepareShuffle()
    {
        // Moves the unchosen icons under _shuffleGames, keeping their local layout values, just
        // before they fly out.
        for (int i = 0; i < _otherGames.Count; i++)
        {
            Image image = _gamesIcons[_otherGames[i]];
            image.rectTransform.SetParent(_shuffleGames, false);
        }
    }

    private void StartIntro()
    {
        UI.Input(false);
        // Clearing the flag here sends any later Init straight to Reset.
        _intro = false;

        _logo.alpha = 0;
        _bottomPanel.alpha = 0;

        for (int i = 0; i < _topPanel.Length; i++)
        {
            _topPanel[i].localScale = Vector3.zero;
        }

        _background.color = new Color(1, 1, 1, 0);
        // The camera starts tilted to 300° on X and swings back to zero while the splash, after a
        // 1.5 s delay, slides up by 2500.
        _camera.localRotation = Quaternion.Euler(300f, 0f, 0f);

        Sequence mySequence = DOTween.Sequence();

        mySequence.SetDelay(1.5f);
        mySequence.Append(_splash.DOAnchorPosY(2500f, 3f));
        mySequence.Join(_camera.DOLocalRotate(Vector3.zero, 2f).SetEase(Ease.OutExpo));
        mySequence.Join(_background.DOFade(1f, .4f).SetDelay(.5f));

        for (int i = 0; i < _topPanel.Length; i++)
        {
            mySequence.Join(_topPanel[i].DOScale(Vector3.one, .5f).SetEase(Ease.OutBack).SetDelay(.2f + Random.value / 4));
        }

        mySequence.Join(_bottomPanel.DOFade(1f, .5f).SetDelay(.2f));
        mySequence.Join(_logo.DOFade(1f, .5f).SetDelay(.1f));
        // Reset ends the intro by re-enabling input and setting the final resting values.
        mySequence.AppendCallback(Reset);
    }

    private void Reset()
    {
        // Restores the resting layout: splash parked at x 2500, compete overlay, circle and
        // snapshots hidden, logo and panels fully visible.
        UI.Input(true);
        _splash.anchoredPosition = new Vector2(2500f, 0f);
        _darkLayer.uvRect = new Rect(-0.5f, 0f, 0.5f, 0.285f);
        _maskLayer.uvRect = new Rect(0.5f, 0f, 0.5f, 0.285f);
        _static.uvRect = new Rect(0f, 0f, 1f, 1f);
        _blurred.uvRect = new Rect(0f, 0f, 1f, 1f);
        _compete.SetActive(false);
        _competeIntro = false;

        _static.gameObject.SetActive(false);
        _blurred.gameObject.SetActive(false);

        _circle.color = new Color(1f, 1f, 1f, 0f);

        _logo.alpha = 1;
        _bottomPanel.alpha = 1;

        for (int i = 0; i < _topPanel.Length; i++)
        {
            _topPanel[i].localScale = Vector3.one;
        }

        // Every icon returns under _gamesParent at a new random point on the 1500 radius, opaque
        // and unscaled, ready for the next compete animation.
        for (int i = 0; i < _gamesIcons.Count; i++)
        {
            _gamesIcons[i].rectTransform.SetParent(_gamesParent);
            _gamesIcons[i].rectTransform.anchoredPosition = GetRandomPosition();
            _gamesIcons[i].color = new Color(1f, 1f, 1f, 1f);
            _gamesIcons[i].rectTransform.localScale = Vector3.one;
        }
    }

    public void OnPlayGauntlet()
    {
        _competeGames = GM.CompeteMode.SetCompeteGames();
        // Assumes game indices 0–27; Except also drops any duplicates.
        _otherGames = Enumerable.Range(0, 28).Except(_competeGames).ToList();

        CompeteAnimation();
    }

    public void OnOpenChallenges()
    {
        // Challenges need a Facebook login; otherwise the connect modal opens. With a login, the
        // menu is told not to load on init and is updated directly, then opened, then subscribers
        // are notified.
        if (GM.Social.IsLoggedInFB)
        {
            ChallengesMenu menu = UI.GetMenu<ChallengesMenu>();
            menu.LoadOnInit = false;
            menu.UpdateChallenges();

            UI.OpenMenu<ChallengesMenu>();
            OpeningChallenges();
        }
        else
        {
            UI.OpenModal<FacebookConnectModal>();
        }
    }

    public void OnOpenTraining()
    {
        UI.OpenMenu<TrainingMenu>();
    }

    public void OnOpenProfile()
    {
        UI.OpenMenu<ProfileMenu>();
    }

    public void OnOpenOptions()
    {
        UI.OpenMenu<OptionsMenu>();
    }

    public void OnOpenLeaderboards()
    {
        UI.OpenMenu<LeaderboardsMenu>();
    }

    public void SetIntro()
    {
        _intro = true;
    }
}
