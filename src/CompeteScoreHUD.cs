/*
 * Shows a results screen. First it counts up the points just earned, then it runs a profile panel
 * whose score counter, level number and progress circle move to the new total. UpdatedLevel and
 * UpdateProfileScore must be called before Init, because Init builds the whole intro sequence at
 * once and the branch taken and the fill targets are fixed when it is built. Init also moves the
 * player avatar and main camera into this panel and points the camera at UI.UI3D while
 * _UI3DBackground displays UI.UI3DImage. Finish undoes this only after an Init.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class CompeteScoreHUD : PanelBase
{

    [SerializeField] private Text _scoreTitle;
    [SerializeField] private Text _score;
    [SerializeField] private Text _addedScore;
    [SerializeField] private Text _level;
    [SerializeField] private Text _profileScore;
    [SerializeField] private Text _profileLvlMax;
    
    [SerializeField] private CanvasGroup _avatarCanvas;
    [SerializeField] private RectTransform _avatarContent;
    [SerializeField] private RectTransform _scoreContent;
    [SerializeField] private RectTransform _scienceLogo;
    [SerializeField] private RectTransform _avatar;
    [SerializeField] private RectTransform _camera;

    [SerializeField] private RectTransform _share;
    [SerializeField] private RectTransform _leaderboard;
    [SerializeField] private RectTransform _challenges;
    [SerializeField] private RectTransform _continue;

    [SerializeField] private CanvasGroup _scoreAdded;
    [SerializeField] private Image _profileCircle;

    /// <summary>
    /// These are cached by UpdatedLevel and UpdateProfileScore for IntroAnimation.
    /// _profileScoreValue is also the live counter that the profile tweens write to, so it ends up
    /// holding the new total.
    /// </summary>
    private int _scoreValue, _profileScoreValue, _newProfileScoreValue, _profileLvlMaxValue, _newProfileLvlMaxValue, _newLevel, _range;
    /// <summary>
    /// Init sets this and Finish clears it, so the avatar and camera reset in Finish runs only
    /// after a matching Init.
    /// </summary>
    private bool _activated;

    public override void Init()
    {
        _UI3DBackground.texture = UI.UI3DImage;
        GM.Avatar.GetPlayerAvatar().SetParent(_avatar, false);
        GM.MoveCamera(_camera);
        GM.MainCamera.targetTexture = UI.UI3D;
        GM.MainCamera.fieldOfView = 1f;

        _activated = true;
        
        base.Init();
        
        IntroAnimation();
    }

    public override void Finish()
    {
		base.Finish();
		
		if (_activated)
        {
            GM.Avatar.ResetAll();
            GM.ResetCamera();
            GM.MainCamera.targetTexture = null;
        }
        
        _activated = false;
	}
    
    public void UpdatedLevel(int level, int newLevel, int range)
    {
        _range = range;

        // A _newLevel of 0 marks "no level change". IntroAnimation checks _newLevel > 0 to choose
        // the level-up branch.
        if (level != newLevel)
            _newLevel = newLevel;
        else
            _newLevel = 0;
            
        // Levels display one-based with two digits, so level 4 shows "05".
        _level.text = (level+1).ToString("D2");
    }

    public void UpdateProfileScore(int score, int newScore, int maxScore, int newMaxScore)
    {
        // This is the points gained. Going from 1500 to 2750 gives 1250, shown as "+1,250" using
        // the current culture's group separator.
        _scoreValue = newScore-score;
        _addedScore.text = string.Format("+{0:N0}", _scoreValue) ;
        
        _profileScoreValue = score;
        _newProfileScoreValue = newScore;
        _profileLvlMaxValue = maxScore;
        _newProfileLvlMaxValue = newMaxScore;
        _profileScore.text = score.ToString("N0");
        _profileLvlMax.text = string.Format("/ {0:N0}", maxScore);
        // Widens the max label to its text's preferred width plus 12.5 units so the "/ N" string
        // fits.
        _profileLvlMax.rectTransform.sizeDelta = new Vector2(_profileLvlMax.preferredWidth + 12.5f, _profileLvlMax.rectTransform.sizeDelta.y);
    }
    
    public void OnOpenLeaderboards()
	{
        UI.OpenMenu<LeaderboardsMenu>();
	}

    public void OnShare()
    {
        UI.OpenModal<ShareScoreModal>();
    }

	public void OnContinue()
	{
		GM.CompeteMode.QuitGame();
	}

    public void OnChallengeFriends()
    {
        GM.Social.CreateChallenge();
    }
    
    private void IntroAnimation()
    {
        // Resets every animated element to its start state, with the avatar panel 1000 units to
        // the right, so the sequence plays from the same layout each time Init runs.
        _avatarContent.anchoredPosition = new Vector2(1000f, 0f);

        _scoreTitle.rectTransform.anchoredPosition = new Vector2(0f, 90f);
        _scoreContent.anchoredPosition = new Vector2(0f, 30f);
        _scoreContent.localScale = Vector3.one;

        _scienceLogo.anchoredPosition = new Vector2(0f, 50f);
        _scienceLogo.localScale = Vector3.one * 1.7f;

        // A local counter that the first tween drives through its closures; the score label shows
        // its value.
        var score = 0;
        
        _scoreAdded.alpha = 0f;
        _scoreAdded.transform.localScale = Vector3.one * 2f;
        _avatarCanvas.alpha = 0f;

        // The circle starts at the score's fraction through the current level, which spans _range
        // points up to _profileLvlMaxValue. For example, score 1500, max 2000 and range 1000 give
        // (1500 - 1000) / 1000 = 0.5.
        _profileCircle.fillAmount = (float)(_profileScoreValue - (_profileLvlMaxValue - _range)) / _range;
        
        Sequence s = DOTween.Sequence();

        // Counts from 0 to the points gained over 2.5 s with OutCubic easing. The loop sound
        // starts only when something was gained and stops once the counter reaches the target.
        s.Append(DOTween.To( () => score, x => score = x, _scoreValue, 2.5f)
                        .SetEase(Ease.OutCubic)
                        .OnUpdate( () =>
                        {
                            _score.text = score.ToString("N0");
                            
                            if (score >= _scoreValue)
                                AudioController.Stop("UI_ScoreCountLoop", 0.25f);
                        })
                        .OnStart( () =>
                        {
                            if (_scoreValue > 0)
                                AudioController.Play("UI_ScoreCountLoop");
                        })
                    );

        // After the count, the title, score and logo slide left and shrink while the avatar panel
        // slides in and fades in, all over the same second. Then the "+N" badge fades in while
        // shrinking from double size.
        s.Append(  _scoreTitle.rectTransform.DOAnchorPos(new Vector2(-650f, 50f), 1f).SetEase(Ease.InSine));
        s.Join(_scoreContent.DOAnchorPosX(-700f, 1f).SetEase(Ease.InSine));
        s.Join(_scoreContent.DOScale(new Vector3(0.5f,0.5f,0.5f), 1f));
        s.Join(_scienceLogo.DOAnchorPosX(-750f, 1f).SetEase(Ease.InSine));
        s.Join(_scienceLogo.DOScale(Vector3.one, 1f));
        s.Join(_avatarContent.DOAnchorPosX(0f, 1f));
        s.Join(_avatarCanvas.DOFade(1f, 0.7f));
        s.Append(_scoreAdded.DOFade(1f, 1f));
        s.Join(_scoreAdded.transform.DOScale(Vector3.one, 1f));

        if (_newLevel > 0)
        {
            // Splits the 2.5 s profile count by the new level's progress. Old max 2000, new max
            // 3500 and new score 2300 give 300 / 1500 = 0.2, so 2.0 s goes to filling the old
            // level and 0.5 s to counting into the new one.
            float firstProgressAmount       = (float)(_newProfileScoreValue - _profileLvlMaxValue) / (_newProfileLvlMaxValue - _profileLvlMaxValue),
                  remainingRegularTime      =  1f - firstProgressAmount,
                  remainingScaledTime       = remainingRegularTime * 2.5f,
                  initialScaledTime         = 2.5f - remainingScaledTime;
            
            // The first leg counts the profile score up to the old level's max while the circle
            // fills completely.
            s.Append(DOTween.To( () => _profileScoreValue, x => _profileScoreValue = x, _profileLvlMaxValue, remainingScaledTime)
                .SetEase(Ease.OutCubic)
                .OnUpdate( () =>
                {
                    _profileScore.text = _profileScoreValue.ToString("N0");
                    
                    if (_profileScoreValue >= _profileLvlMaxValue)
                        AudioController.Stop("UI_ScoreCountLoop", 0.25f);
                })
                .OnStart( () =>
                {
                    if (_scoreValue > 0)
                        AudioController.Play("UI_ScoreCountLoop");
                })
            );

            s.Join(_profileCircle.DOFillAmount(1f, remainingScaledTime).SetEase( Ease.OutCubic ));

            // The max label switches to the new level's max once the old level is full.
            s.AppendCallback( () =>
            {
                _profileLvlMax.text = _profileLvlMax.text = string.Format("/ {0:N0}", _newProfileLvlMaxValue);
            });

            // The level number shrinks to nothing while fading out. On completion its scale jumps
            // to 2, so the next step can scale it down to 1 as it fades back in.
            s.Append(_level.transform.DOScale( Vector3.zero * 0.3f, 0.41f).OnComplete( ()=>
            {
                _level.transform.localScale = Vector3.one * 2f;
            }));
            s.Join(_level.DOFade(0f, 0.4f));
            
            // The number changes and the circle empties at the moment the new level starts
            // appearing, before the second count leg.
            s.Append(  _level.transform.DOScale(Vector3.one, 0.4f).OnStart( ()=>
            {
                _level.text = (_newLevel+1).ToString("D2");
                
                _profileCircle.fillAmount = 0f;
            }));
            s.Join(_level.DOFade(1f, 0.4f));
            
            // The second leg counts from the old max to the new total and refills the circle from
            // 0 to firstProgressAmount.
            s.Append(DOTween.To( () => _profileScoreValue, x => _profileScoreValue = x, _newProfileScoreValue, initialScaledTime)
                .SetEase(Ease.OutCubic)
                .OnUpdate( () =>
                {
                    _profileScore.text = _profileScoreValue.ToString("N0");
                    
                    if (_profileScoreValue >= _newProfileScoreValue)
                        AudioController.Stop("UI_ScoreCountLoop", 0.25f);
                })
                .OnStart( () =>
                {
                    if (_scoreValue > 0)
                        AudioController.Play("UI_ScoreCountLoop");
                })
            );
            s.Join(_profileCircle.DOFillAmount(firstProgressAmount, initialScaledTime).SetEase( Ease.OutCubic ));
            
        }
        else
        {
            // With no level change, the circle fills to the new total's fraction of the same
            // level. For example, 1800 with max 2000 and range 1000 gives 0.8.
            float progressAmount = (float)(_newProfileScoreValue - (_profileLvlMaxValue - _range)) / _range;
        
            s.Append(DOTween.To( () => _profileScoreValue, x => _profileScoreValue = x, _newProfileScoreValue, 2.5f)
                .SetEase(Ease.OutCubic)
                .OnUpdate( () =>
                {
                    _profileScore.text = _profileScoreValue.ToString("N0");
                    
                    if (_profileScoreValue >= _newProfileScoreValue)
                        AudioController.Stop("UI_ScoreCountLoop", 0.25f);
                })
                .OnStart( () =>
                {
                    if (_scoreValue > 0)
                        AudioController.Play("UI_ScoreCountLoop");
                })
            );
            s.Join(_profileCircle.DOFillAmount(progressAmount, 2.5f).SetEase( Ease.OutCubic ));
        }
        // These join the last appended count-up, so 1.5 s into it the "+N" badge starts fading and
        // shrinking away.
        s.Join(_scoreAdded.DOFade(0f, 0.5f).SetDelay(1.5f));
        s.Join(_scoreAdded.transform.DOScale(Vector3.zero, 1f).SetDelay(1.5f));
        // From makes the buttons animate in from zero scale or from an anchored y of -120 to their
        // layout state, staggered by the delays; OutBack gives the slides a slight overshoot.
        s.Append(_share.DOScale(Vector3.zero, 0.5f).From());
        s.Join(_leaderboard.DOScale(Vector3.zero, 0.5f).SetDelay(0.5f).From());
        s.Join(_challenges.DOAnchorPosY(-120f, 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack).From());
        s.Join(_continue.DOAnchorPosY(-120f, 0.5f).SetDelay(0.3f).SetEase(Ease.OutBack).From());
        s.Append(_scoreAdded.DOFade(0f, 1f));
    }
}
