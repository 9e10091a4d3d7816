/*
 * Settings screen: Awake ties the music, sound and shadows toggles to saved DM.Options values,
 * Initialize fills localized labels, and Init shows the Facebook and Twitter link state. Link and
 * unlink actions go through modals whose callbacks update the labels, while reset wipes saved
 * data, achievements and every medal tile. External links open through Application.OpenURL and are
 * tracked as web exits.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MenuPanel
{
    [SerializeField]
    private ToggleUI _musicToggle;
    [SerializeField]
    private ToggleUI _sfxToggle;
    [SerializeField]
    private ToggleUI _shadowsToggle;
    [SerializeField]
    private GameObject _debug;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Text _visitLabel;
    [SerializeField]
    private Text _musicLabel;
    [SerializeField]
    private Text _soundLabel;
    [SerializeField]
    private Text _shadowsLabel;
    [SerializeField]
    private Text _rateUs;
    [SerializeField]
    private Text _facebookLabel;
    [SerializeField]
    private Text _twitterLabel;
    [SerializeField]
    private Text _resetLabel;
    [SerializeField]
    private Text _privacyLabel;
    [SerializeField]
    private Text _tosLabel;
    [SerializeField]
    private Text _linkFacebook;
    [SerializeField]
    private Color _enabledColor;
    [SerializeField]
    private Color _disabledColor;

    private void Awake()
    {
        // Each toggle gets its saved state before its listener is attached, and the music and
        // sound handlers are then called directly so audio volumes match the saved options at
        // load.
        _musicToggle.isOn = DM.Options.music;
        _musicToggle.onValueChanged.AddListener(OnMusicToggle);
        OnMusicToggle(DM.Options.music);

        _sfxToggle.isOn = DM.Options.sfx;
        _sfxToggle.onValueChanged.AddListener(OnSfxToggle);
        OnSfxToggle(DM.Options.sfx);

        _shadowsToggle.isOn = DM.Options.shadows;
        _shadowsToggle.onValueChanged.AddListener(OnShadowsToggle);
    }

    public override void Initialize()
    {
        base.Initialize();

        // The debug button is shown only when a DebugUtils component exists under the UI.
        _debug.SetActive(UI.GetComponentInChildren<DebugUtils>() != null);

        _title.text = LM.options.title;
        _text.text = LM.options.description;
        _visitLabel.text = LM.options.visit;
        _musicLabel.text = LM.options.music;
        _soundLabel.text = LM.options.sfx;
        _shadowsLabel.text = LM.options.shadows;
        _rateUs.text = LM.options.ratePlaystore;
        _facebookLabel.text = LM.options.facebookUnlink;
        _twitterLabel.text = LM.options.twitterUnlink;
        _resetLabel.text = LM.options.reset;
        _privacyLabel.text = LM.options.privacy;
        _tosLabel.text = LM.options.tos;
        _linkFacebook.text = LM.options.facebookLink;
    }

    public override void Init()
    {
        GM.Analytics.TrackState("pt:settings");
        _UI3DBackground.texture = UI.UI3DImage;

        // Exactly one of the Facebook link and unlink labels is visible; Twitter unlink is
        // clickable and drawn in the enabled colour only while logged in.
        _linkFacebook.gameObject.SetActive(!GM.Social.IsLoggedInFB);
        _facebookLabel.gameObject.SetActive(GM.Social.IsLoggedInFB);

        if (GM.Social.IsLoggedInTwitter)
        {
            _twitterLabel.GetComponent<Button>().interactable = true;
            _twitterLabel.color = _enabledColor;
        }
        else
        {
            _twitterLabel.GetComponent<Button>().interactable = false;
            _twitterLabel.color = _disabledColor;
        }

        base.Init();
    }

    public override void Finish()
    {
        // Clears a pending callback from OnFacebookLink so it cannot change this menu's labels
        // after it closes.
        GM.Social.FacebookLogInDelegate = null;
        base.Finish();
    }

    public void OnVisit()
    {
        // The URL opens after 0.25 s, while the analytics action is tracked at once.
        DOVirtual.DelayedCall(.25f, OpenVisitUrl);
        GM.Analytics.TrackAction("pt:web:exit", new System.Collections.Generic.Dictionary<string, object>() { { "web.url", LM.options.url } });
    }

    public void OnRate()
    {
        DOVirtual.DelayedCall(.25f, OpenRateUrl);
    }

    public void OnFacebookUnlink()
    {
        UI.OpenModal<ConfirmationModal>()
            .SetDescription("Are you sure you want to unlink your Facebook Account?")
            .SetAction((confirmed) =>
            {
                if (confirmed)
                {
                    GM.Social.DisconnectFB();
                    _linkFacebook.gameObject.SetActive(true);
                    _facebookLabel.gameObject.SetActive(false);
                }
            });
    }

    public void OnFacebookLink()
    {
        // The callback swaps the labels on the login result and removes itself, so it serves one
        // login attempt; Finish also clears it.
        GM.Social.FacebookLogInDelegate = (bool success) =>
        {
            _linkFacebook.gameObject.SetActive(!success);
            _facebookLabel.gameObject.SetActive(success);

            GM.Social.FacebookLogInDelegate = null;
        };
        UI.OpenModal<FacebookConnectModal>();
    }

    public void OnTwitterUnlink()
    {
        UI.OpenModal<ConfirmationModal>()
            .SetDescription("Are you sure you want to unlink your Twitter Account?")
            .SetAction((confirmed) =>
            {
                if (confirmed)
                {
                    GM.Social.DisconnectTwitter();
                    // Matches the logged-out state that Init sets.
                    _twitterLabel.GetComponent<Button>().interactable = false;
                    _twitterLabel.color = _disabledColor;
                }
            });
    }

    public void OnReset()
    {
        // Reset receives the modal's answer and does nothing when it is false.
        UI.OpenModal<ConfirmationModal>()
            .SetDescription("Are you sure you want to reset your progress?")
            .SetAction(Reset);
    }

    public void OnCredits()
    {
    }

    public void OnPrivacy()
    {
        Application.OpenURL(LM.options.privacyUrl);
        GM.Analytics.TrackAction("pt:web:exit", new System.Collections.Generic.Dictionary<string, object>() { { "web.url", LM.options.privacyUrl } });
    }

    public void OnTOS()
    {
        Application.OpenURL(LM.options.tosUrl);
        GM.Analytics.TrackAction("pt:web:exit", new System.Collections.Generic.Dictionary<string, object>() { { "web.url", LM.options.tosUrl } });
    }

    public void OnDebug()
    {
        UI.OpenMenu<DebugMenu>();
    }

    public void OnMusicToggle(bool on)
    {
        DM.Options.music = on;
        // Volume is all or nothing: 1 when on, 0 when off.
        AudioController.SetCategoryVolume("Music", on ? 1f : 0f);
    }

    public void OnSfxToggle(bool on)
    {
        DM.Options.sfx = on;
        // The sound effects toggle also governs the ambiance category.
        AudioController.SetCategoryVolume("SFX", on ? 1f : 0f);
        AudioController.SetCategoryVolume("Ambiance", on ? 1f : 0f);
    }

    public void OnShadowsToggle(bool on)
    {
        DM.Options.shadows = on;
    }

    private void Reset(bool confirmation)
    {
        if (!confirmation)
        {
            return;
        }

        // Saved data is wiped first so the score level, training lock, achievements and tiles are
        // recomputed from the cleared state.
        DM.Reset();
        GM.Profile.CalculateScoreLevel();
        UI.GetMenu<TrainingMenu>().Lock();
        GM.Achievements.ResetAllAchievements();

        // Refreshes tiles 0–27, one per game index, each reading its now-reset high score.
        for (int i = 0; i < 28; i++)
        {
            UI.GetMenu<MedalsMenu>().UpdateHighScore(i);
        }
    }

    private void OpenVisitUrl()
    {
        Application.OpenURL(LM.options.url);
    }

    private void OpenRateUrl()
    {
        Application.OpenURL(LM.options.bundleID);
        Debug.Log(LM.options.bundleID);
    }
}
