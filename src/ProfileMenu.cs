/*
 * The profile screen. Initialize fills the localized labels once. Each Init shows the name, level
 * and score, parents the player avatar under a 3D anchor, aims the main camera at it while
 * rendering into the UI texture, and subscribes to Facebook profile updates. Finish undoes these
 * steps: it unsubscribes, releases the avatars and resets the camera and its target.
 * IntroAnimation blocks input until the back button has scaled in, and it picks the connect or
 * invite layout by Facebook login state. UpdateFacebookStatus switches to the invite layout when a
 * profile arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Profile menu.
/// </summary>
public class ProfileMenu : MenuPanel {
    
    [SerializeField] Text _name;
    [SerializeField] Text _level;
    [SerializeField] Text _score;
    [SerializeField] Text _scoreLvl;
    
    [SerializeField] Text _connectLabel;
    [SerializeField] Text _inviteLabel;
    [SerializeField] Text _achievementsLabel;
    [SerializeField] Text _medalsLabel;
    [SerializeField] Text _levelLabel;
    
    [SerializeField] Transform _avatar;
    [SerializeField] Transform _camera;

    [SerializeField] RectTransform _fbInvite;
    [SerializeField] RectTransform _fbConnect;
    [SerializeField] RectTransform _achievement;
    [SerializeField] RectTransform _medals;
    [SerializeField] RectTransform _share;
    [SerializeField] RectTransform _back;

    [SerializeField] Image _profileCircle;

    /// <summary>
    /// This flag is public. Setting it to true makes the next Update redraw the score labels once,
    /// scaled by _multiplier.
    /// </summary>
    public bool gogo = false;
    /// <summary>
    /// Multiplier for that display; after each use it becomes _multiplier * 100 + 3, so 10 turns into 1003,
    /// then 100303.
    /// </summary>
    int _multiplier = 10;

    #region Lifecycle
	
	/// <summary>
	/// Initializes this menu panel instance.
	/// </summary>
    public override void Initialize(){
        // Labels come from LM.profile and are set once here, not on every Init.
        base.Initialize();
        
        _connectLabel.text      = LM.profile.connect;
        _inviteLabel.text       = LM.profile.invite;
        _achievementsLabel.text = LM.profile.achievements;
        _medalsLabel.text       = LM.profile.medals;
        _levelLabel.text        = LM.profile.level;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init(){
        // Analytics
        GM.Analytics.TrackState("pt:profile");

        // Update background
        _UI3DBackground.texture = UI.UI3DImage;

        // Subscriptions and UI Init
        GM.Social.ProfileFetched += UpdateFacebookStatus;
        UpdateName(GM.Profile.Name);
        UpdateLevel(GM.Profile.Level);
        UpdateScore(GM.Profile.Score, GM.Profile.MaxScore);

        // Create Player Avatar
        GM.Avatar.GetPlayerAvatar().SetParent(_avatar, false);

        // Move camera target
        GM.MoveCamera(_camera);
        // Sends the main camera's output into UI.UI3D instead of the screen. Finish sets
        // targetTexture back to null.
        GM.MainCamera.targetTexture = UI.UI3D;
        // A one-degree field of view gives a very narrow view centred on the camera anchor.
        GM.MainCamera.fieldOfView = 1;

		// Call base method
		base.Init();

        // Animation LOL
        IntroAnimation();
	}

	/// <summary>
	/// End this instance.
	/// </summary>
	public override void Finish(){
        // Subscriptions
        GM.Social.ProfileFetched -= UpdateFacebookStatus;

        // Call base method
        base.Finish();
        
        // Release Avatars
        GM.Avatar.ResetAll();

        // Reset Main Camera Target
        GM.ResetCamera();
        // Removes the render-texture redirect set in Init, after the camera has been reset.
        GM.MainCamera.targetTexture = null;
    }

    #endregion

    #region Button Callbacks

    public void OnCostumize(){
        UI.OpenMenu<AvatarMenu>();
	}

    public void OnFacebookConnect(){
        UI.Toast.Show(new Toast.Notification("Connecting..", null), false);
		GM.Social.ConnectFB();
	}

    public void OnFacebookInvite(){
        GM.Social.InviteFriends();
    }
    
    public void OnShare(){
        UI.OpenModal<ShareProfileModal>();
    }

    public void OnOpenAchievements(){
        UI.OpenMenu<AchievementsMenu>();
    }

    public void OnOpenMedals(){
        UI.OpenMenu<MedalsMenu>();
    }

    #endregion
    
    #region Updaters

    void UpdateName(string playerName){
        _name.text = playerName;
    }

    void UpdateLevel(int level){
        // The level is stored zero-based and shown one-based with two digits, so 0 shows as 01 and
        // 11 shows as 12.
        _level.text = (level + 1).ToString("D2");
    }
    
    void UpdateScore(int score, int max){
        // N0 adds group separators and no decimals. For example, 12345 becomes 12,345 in an
        // English culture.
        _score.text = score.ToString("N0");
        _scoreLvl.text = string.Format("/ {0:N0}", max);
        // Widens the max-score label to its text's preferred width plus 12.5 while keeping its
        // height, so longer numbers get a wider box.
        _scoreLvl.rectTransform.sizeDelta = new Vector2(_scoreLvl.preferredWidth + 12.5f, _scoreLvl.rectTransform.sizeDelta.y);
    }
    #endregion

    /// <summary>
    /// Resets the flag first, so each request redraws only once. The displayed score and max are
    /// multiplied by the current multiplier, and the profile values are not changed. Example: score
    /// 500, max 1000 and multiplier 10 show 5,000 / 10,000.
    /// </summary>
    void Update(){
        if(gogo) {
            gogo = !gogo;
            UpdateScore(GM.Profile.Score * _multiplier, GM.Profile.MaxScore * _multiplier);
            _multiplier *= 100;
            _multiplier += 3;
        }
    }

    #region Animations
    
    void IntroAnimation(){
        // Input stays off until the back button's tween completes, one second in (0.5 delay plus
        // 0.5 duration).
        UI.Input(false);

        AudioController.Play("UI_DiagonalSliceTransition");

        // Set elements to their start point
        _fbConnect.anchoredPosition = new Vector2(340f, 120f);
        int extraScore = GM.Profile.ExtraScore;
        // Fraction of the current level already earned: score minus the level's start (MaxScore -
        // ExtraScore), divided by ExtraScore. Example: max 1000, extra 400 and score 800 give (800
        // - 600) / 400 = 0.5.
        _profileCircle.fillAmount = (GM.Profile.Score - (GM.Profile.MaxScore - extraScore))/ (float)extraScore;

        // Animate elements
        _share.DOScale(Vector3.zero, 0.5f).From();
        _back.DOScale(Vector3.zero, 0.5f).SetDelay(0.5f).From().OnComplete(()=>{ UI.Input(true); });
		_medals.DOAnchorPosY(-120f, 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack).From();
		_achievement.DOAnchorPosY(-120f, 0.5f).SetDelay(0.3f).SetEase(Ease.OutBack).From();
		// Logged-in players see the invite button and their name. Everyone else sees only the
		// connect button.
		if (GM.Social.IsLoggedInFB) {
            _fbConnect.gameObject.SetActive(false);
            _fbInvite.gameObject.SetActive(true);
            _name.gameObject.SetActive(true);
			_fbInvite.DOAnchorPosY(-120f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack).From();
			_name.rectTransform.DOAnchorPosY(-250f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack).From();
        } else {
            _fbConnect.gameObject.SetActive(true);
            _fbInvite.gameObject.SetActive(false);
            _name.gameObject.SetActive(false);
			_fbConnect.DOAnchorPosY(-120f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack).From();
        }

        _maskLayer.uvRect = new Rect(.5f, 0 , .5f, .285f);

    }

    /// <summary>
    /// Runs on ProfileFetched while the menu is subscribed, that is between Init and Finish. It
    /// refreshes the name and brings in the invite button and name the same way the logged-in intro
    /// path does.
    /// </summary>
    void UpdateFacebookStatus(object sender, System.EventArgs e){

        UpdateName(GM.Profile.Name);

        // This tween has no From, so the connect button slides from its current position to y -120
        // and stays active there.
        _fbConnect.DOAnchorPosY(-120f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack);
        _fbInvite.gameObject.SetActive(true);
        _name.gameObject.SetActive(true);
        _fbInvite.DOAnchorPosY(-120f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack).From();
        _name.rectTransform.DOAnchorPosY(-250f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack).From();
        }
    #endregion

}
