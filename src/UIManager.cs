using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Owns every menu, modal and HUD panel loaded at start, keyed by concrete type. It tracks menu and
/// modal history on two stacks, so back navigation and pausing follow the order panels were opened.
/// </summary>
public class UIManager : Singleton<UIManager> {

    [SerializeField] private Light _light;

    [SerializeField] private PanelLoader _menuLoader;
    [SerializeField] private PanelLoader _modalLoader;
    [SerializeField] private PanelLoader _hudLoader;

    [SerializeField] private Toast _toastNotification;

    [SerializeField] private Camera _uiCamera;
    [SerializeField] private RenderTexture _ui3d;
    [SerializeField] private RawImage _lastView;

    private List<PanelBase> _activePanels;

    private Texture2D _uiLastImage;
    private Texture2D _ui3dImage;
    private Texture2D _ui3dImageBlurred;

    /// <summary>
    /// The top of this stack is the only menu left active. Entries below it were finished and are
    /// re-initialised when popped back to.
    /// </summary>
    private Stack<PanelBase> _activeHistory = new Stack<PanelBase>(10);
    /// <summary>
    /// Play is paused when this stack goes from empty to one entry and resumed when it returns to
    /// empty, but only while the GameHUD menu is active.
    /// </summary>
    private Stack<PanelBase> _modalHistory = new Stack<PanelBase>(10);

    private Dictionary<Type, PanelBase> _menu = new Dictionary<Type, PanelBase>();
    private Dictionary<Type, PanelBase> _hud = new Dictionary<Type, PanelBase>();
    private Dictionary<Type, PanelBase> _modal = new Dictionary<Type, PanelBase>();

    private GraphicRaycaster _raycaster;

    [SerializeField] private CanvasGroup _canvasGroupHud;

    public Material blurMaterial;

    private RectTransform _rectTransform;

    public RenderTexture UI3D
    {
        get
        {
            return _ui3d;
        }
    }

    public Texture2D UI3DImage
    {
        get
        {
            return _ui3dImage;
        }
    }

    public Toast Toast
    {
        get
        {
            return _toastNotification;
        }
    }

    /// <summary>
    /// Get the rectTransform of  the UIManager Canvas.
    /// </summary>
    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            return _rectTransform;
        }
    }

    /// <summary>
    /// Load all of the menus and huds then set them inactive for use on demand. Also determines the resolution for the 3DUI render texture.
    /// </summary>
    public void Initialize()
    {
        // Each loader returns a new dictionary, replacing the empty ones from field
        // initialisation. A type can only be looked up in the group whose loader instantiated it.
        _menu = _menuLoader.LoadPanels();
        _modal = _modalLoader.LoadPanels();
        _hud = _hudLoader.LoadPanels();

        _toastNotification.Init();
        
        SetupRenderTexture();
        // The capture textures are a fixed 1920x1080 whatever the screen size, and the ReadPixels
        // calls below read that same fixed rectangle.
        _uiLastImage = new Texture2D(1920, 1080, TextureFormat.RGB24, false);
        _lastView.texture = _uiLastImage;

        // Shadows start off and only follow the saved option once Light(true) is called.
        Light(false);

        // Only one touch is tracked, so a second finger cannot drive a second drag on the
        // scrollers.
        UnityEngine.Input.multiTouchEnabled = false;

        _raycaster = GetComponent<GraphicRaycaster>();

        // On dense screens a small thumb movement spans many pixels, so the threshold is raised
        // tenfold to keep taps from starting drags. Example: a threshold of 10 becomes 100 pixels.
        if (Screen.dpi > 350f)
            EventSystem.current.pixelDragThreshold *= 10;
    }

    /// <summary>
    /// Open new menu and deactivate the last from the active stack.
    /// </summary>
    /// <returns>The  T instance of the opened menu.</returns>
    public T OpenMenu<T>() where T : PanelBase
    {
        // Null when the menu loader did not register T; nothing changes and null is returned.
        // Reopening a menu that is already active is also a no-op, so it is never pushed twice in
        // a row.
        PanelBase panel = GetMenu<T>();

        if (panel != null && !panel.IsActive)
        {
            // The previous menu is finished before the new one is pushed, keeping at most one menu
            // visible.
            if (_activeHistory.Count > 0)
                _activeHistory.Peek().Finish();

            _activeHistory.Push(panel);

            panel.Init();

            
        }

        return panel as T;
    }

    /// <summary>
    /// Deactivate current menu and activate the last menu in the active stack.
    /// </summary>
    public void CloseMenu()
    {
        if (_activeHistory.Count > 0)
        {
            _activeHistory.Pop().Finish();

            // When returning to the challenges menu, LoadOnInit is set before Init so it reloads
            // its content as it reappears.
            var lastPanel = _activeHistory.Peek();

            if (lastPanel.GetType() == typeof(ChallengesMenu))
            {
                Debug.Log("Challenge Menu");
                (lastPanel as ChallengesMenu).LoadOnInit = true;
            }

            _activeHistory.Peek().Init();

           
        }
    }

    /// <summary>
    /// Clear active stack. Used when we want to remove the history.
    /// </summary>
    public void ClearPanelHistory()
    {
        // Only the references are dropped. Panels keep whatever visible state they have, so the
        // caller must finish any that are still active.
        _activeHistory.Clear();
    }

    /// <summary>
    /// Open new modal and set it as active.
    /// </summary>
    /// <returns>The  T instance of the opened modal.</returns>
    public T OpenModal<T>() where T : PanelBase
    {
        PanelBase panel = GetModal<T>();

        if (panel != null && !panel.IsActive)
        {
            // stop game if this is the first modal opened
            if (_modalHistory.Count == 0 && GetMenu<GameHUD>().IsActive)
                GameManager.Instance.StateMachine.SendState(GameManager.Instance.PauseState);

            // The push comes after the count check, so only the first modal sends the pause and
            // nested modals do not send it again.
            _modalHistory.Push(panel);

            panel.Init();
        }

        return panel as T;
    }

    /// <summary>
    /// Close current modal opened.
    /// </summary>
    public void CloseModal()
    {
        if (_modalHistory.Count > 0)
        {
            _modalHistory.Pop().Finish();

            // resume game if no modals remain opened
            if (_modalHistory.Count == 0 && GetMenu<GameHUD>().IsActive)
                GameManager.Instance.StateMachine.FinishState(GameManager.Instance.PauseState);
        }
    }

    /// <summary>
    /// Return the active menu.
    /// </summary>
    /// <returns>The active menu.</returns>
    public PanelBase GetActiveMenu()
    {
        // Null when no menu has been opened or the history was cleared.
        return _activeHistory.Count > 0 ? _activeHistory.Peek() : null;
    }

    /// <summary>
    /// Get the menu instance of type T.
    /// </summary>
    /// <returns>The menu instance of type T.</returns>
    public T GetMenu<T>() where T : PanelBase
    {
        PanelBase panel;
        if (_menu.TryGetValue(typeof(T), out panel))
            return panel as T;
        return null;
    }

    /// <summary>
    /// Get the hud instance of type T.
    /// </summary>
    /// <returns>The hud instance of type T.</returns>
    public T GetHUD<T>() where T : PanelBase
    {
        PanelBase panel;
        if (_hud.TryGetValue(typeof(T), out panel))
            return panel as T;
        return null;
    }

    /// <summary>
    /// Get the modal instance of type T.
    /// </summary>
    /// <returns>The modal instance of type T.</returns>
    public T GetModal<T>() where T : PanelBase
    {
        PanelBase panel;
        if (_modal.TryGetValue(typeof(T), out panel))
            return panel as T;
        return null;
    }

    /// <summary>
    /// Turn on/off the UI input.
    /// </summary>
    /// <param name="enabled">If true, enable raycaster; otherwise, disable raycaster.</param>
    public void Input(bool enabled)
    {
        // With the raycaster disabled the back key also does nothing, because ProcessBackButton
        // checks it first.
        _raycaster.enabled = enabled;
    }

    /// <summary>
    /// Turn on/off the Global Light.
    /// </summary>
    /// <param name="enabled">If true, enable light; otherwise, disable light.</param>
    public void Light(bool enabled)
    {
        // The shadow option is read from saved data on every enable, so a changed option applies
        // on the next call.
        if (enabled)
            _light.shadows = DataManager.Instance._data.Options.shadows ? LightShadows.Hard : LightShadows.None;
        else
            _light.shadows = LightShadows.None;
    }

    /// <summary>
    /// Hide all of the huds. Use for pre loaders and delayed invokes.
    /// </summary>
    public void HideHUD()
    {
        foreach(PanelBase panel in _hud.Values)
        {
            panel.Finish();
        }
    }

    public void HideUIonPause()
    {
        // Running tweens are killed first so an earlier fade cannot fight this one. ShowUIonPause
        // does the same before snapping alpha back to 1.
        _canvasGroupHud.DOKill();
        _canvasGroupHud.DOFade(0, 0.5f).SetEase(Ease.InExpo);
    }

    public void ShowUIonPause()
    {
        _canvasGroupHud.DOKill();
        _canvasGroupHud.alpha = 1;
    }

    /// <summary>
    /// Show/Hide the last view image.
    /// </summary>
    /// <param name="enabled">If true, then we show the image; otherwise, we hide the image.</param>
    public void LastView(bool enabled)
    {
        _lastView.gameObject.SetActive(enabled);
    }

    

    /// <summary>
    /// Get the 3DUI render texture.
    /// </summary>
    /// <returns>The 3DUI render texture.</returns>
    public Texture2D GetUI32DImage()
    {
        // Reads the GPU image back into the CPU texture. RenderTexture.active is left pointing at
        // UI3D afterwards.
        RenderTexture.active = UI3D;
        _ui3dImage.ReadPixels(new Rect(0, 0, 1920, 1080), 0, 0);
        _ui3dImage.Apply();
        return _ui3dImage;
    }

    /// <summary>
    /// Setup the 3DUI render texture.
    /// </summary>
    private void SetupRenderTexture()
    {
        _ui3dImage = new Texture2D(1920, 1080, TextureFormat.RGB24, false);
        _ui3dImageBlurred = new Texture2D(1920, 1080, TextureFormat.RGB24, false);
    }

    /// <summary>
    /// Get the [direction xy] blurred 3DUI render texture.
    /// </summary>
    /// <returns>The [direction xy] blurred 3DUI render texture.</returns>
    public Texture2D GetUI32DImageBlurred()
    {
        // Example: 10 iterations with spread 0.25 give the first pass an offset of 2.5; the loop
        // then uses 2.5 and 3.5.
        int blurIterations = 10;
        int downSample = 2;
        float blurSpread = 0.25f;

        blurMaterial.SetVector("_Parameter", new Vector4(blurIterations * blurSpread, -blurIterations * blurSpread, 0.0f, 0.0f));

        // Shifting right by downSample divides by 4, so a 1920x1080 target gives 480x270 working
        // buffers.
        int rtW = UI3D.width >> downSample;
        int rtH = UI3D.height >> downSample;

        var buffer = RenderTexture.GetTemporary(rtW, rtH, 0, UI3D.format);
        buffer.filterMode = FilterMode.Bilinear;
        // Pass 0 downsamples. Passes 1 and 2 then run in pairs in each loop iteration, each into a
        // fresh temporary that is released once consumed, so only one buffer is held between
        // steps.
        Graphics.Blit(UI3D, buffer, blurMaterial, 0);

        var pass = 0;

        for (var i = 0; i < downSample; i++)
        {
            var iteration = i * 1.0f;
            blurMaterial.SetVector("_Parameter", new Vector4(blurIterations * blurSpread + iteration, -blurIterations * blurSpread - iteration, 0.0f, 0.0f));

            var buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0, UI3D.format);
            buffer2.filterMode = FilterMode.Bilinear;

            Graphics.Blit(buffer, buffer2, blurMaterial, 1 + pass);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;

            buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0, UI3D.format);
            buffer2.filterMode = FilterMode.Bilinear;

            Graphics.Blit(buffer, buffer2, blurMaterial, 2 + pass);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;
        }

        // The blurred result overwrites UI3D itself, so the render texture holds the blurred image
        // until it is rendered again.
        UI3D.DiscardContents();
        Graphics.Blit(buffer, UI3D);

        RenderTexture.active = UI3D;
        _ui3dImageBlurred.ReadPixels(new Rect(0, 0, 1920, 1080), 0, 0);
        _ui3dImageBlurred.Apply();

        // The last temporary is released only after the read-back.
        RenderTexture.ReleaseTemporary(buffer);

        return _ui3dImageBlurred;
    }

    private void Update()
    {
        // In Unity the Android hardware back button arrives as Escape.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            ProcessBackButton();
    }

    private void ProcessBackButton()
    {
        if (!_raycaster.enabled)
            return;

        // The pause modal is handled before the general modal case: back toggles the pause state
        // rather than closing it through CloseModal.
        if (GetModal<PauseModal>().IsActive)
        {
            if (GameManager.Instance.PauseState.isPaused)
                GameManager.Instance.StateMachine.FinishState(GameManager.Instance.PauseState);
            else
                GameManager.Instance.StateMachine.SendState(GameManager.Instance.PauseState);
        }
        else if (_modalHistory.Count > 0)
        {
            CloseModal();
        }
        else
        {
            // During play, back does nothing when no modal is open.
            if (GetMenu<GameHUD>().IsActive)
                return;

            // At least one menu always stays on the stack. At the root, back asks to quit instead
            // of popping.
            if (_activeHistory.Count > 1)
            {
                CloseMenu();
            }
            else
            {
                OpenModal<ConfirmationModal>()
                    .SetDescription("Quit game?")
                    .SetAction((bool result) => {
                        if (result)
                        {
                            // Data is saved before quitting, and only when the player confirms.
                            DataManager.Instance.Save();
                            Application.Quit();
                        }
                    });
            }
        }

        // The click sound plays for every handled back press, but not after the early returns
        // above.
        AudioController.Play("UI_ButtonPress");
    }
}
