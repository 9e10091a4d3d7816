/*
 * Builds the end-of-game score screen and plays its intro as one DOTween sequence on unscaled
 * time. The setters record score, high score, tip, next game and button callbacks. Init then runs
 * IntroAnimation, which reads the score, the high score and whether the compete view is active at
 * that moment, so those calls and the mode choice must come first. Compete mode also fills a ring
 * of per-game medals from the compete progress and rotates a marker to the current game.
 * OnContinue and OnRetry forward to whichever callbacks were set.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ScoreHUD : PanelBase
{

    #region private fields
    [SerializeField] Text _title;
    [SerializeField] Text _score;
    [SerializeField] Text _highScore;
    [SerializeField] Text _highScoreTitle;
    [SerializeField] Text _nextGameTitle;
    [SerializeField] Text _nextUp;

    [SerializeField] Text _tipTitle;
    [SerializeField] Text _tipTitleCompete;
    [SerializeField] Text _tip;
    [SerializeField] Text _tipCompete;


    [SerializeField] Image _nextGameImage;
    [SerializeField] Image _ppImage;

    [SerializeField] GameObject _train;
    [SerializeField] GameObject _compete;

    [SerializeField] GameObject _next;
    [SerializeField] GameObject _tipContent;

    [SerializeField] CanvasGroup _medalsGroup;
    [SerializeField] Image[] _medals;
    [SerializeField] Image[] _lights;
    [SerializeField] Image[] _gameMedals;

    [SerializeField] Sprite _emptyMedal;

    [SerializeField] RectTransform _currentGame;
    [SerializeField] RectTransform _scorePanel;

    Action _continueAction;
    Action _retryAction;

    /// <summary>
    /// These preset values only hold until UpdateScore and UpdateHighScore replace them.
    /// </summary>
    int _scoreValue = 1245;
    int _highScoreValue = 1500;
    #endregion

    public override void Init(){
        _tipTitle.text = LM.results.tip;
        _tipTitleCompete.text = LM.results.tip;

        
        base.Init ();
		IntroAnimation();
    }	

    #region Public Methods
    public void ActivateCompeteMode(){
        // Compete mode shifts the score panel down 100 units; train mode returns it to the origin.
        _scorePanel.anchoredPosition = new Vector2(0,-100);
        _train.SetActive(false);
        _compete.SetActive(true);
    }

    public void ActivateTrainMode(){
        _scorePanel.anchoredPosition = new Vector2(0, 0);
        _train.SetActive(true);
        _compete.SetActive(false);

    }

	public void SetTitle(string text){
		_title.text = text;
	}

	public void SetTip(string text){
		_tip.text = text;
		_tipCompete.text = text;
		// Uses the score stored when this runs, so UpdateScore should come first; the tip shows
		// only for scores under 600, the threshold of medal tier 1.
		_tipContent.SetActive (GetMedalID () < 1);
	}

	public void UpdateScore(int score){		
		_scoreValue = score;
	}

	public void UpdateHighScore(int score){
		_highScoreValue = score;
		// "N0" formats with group separators and no decimals, e.g. 1500 as "1,500" in a culture
		// that uses commas.
		_highScore.text = score.ToString ("N0");
    }

	public void SetContinueAction(Action cb){
		_continueAction = cb;
	}

	public void SetRetryAction(Action cb){
		_retryAction = cb;
	}

	public void SetNextGame(IGame game){
		if (game != null) {
			_next.SetActive (true);
			_nextGameTitle.text = game.GetName ();
			_nextGameImage.sprite = game.GetImage ();
		} else {
			_next.SetActive (false);
		}
	}

	public void OnContinue(){
		if (_continueAction != null) {
			_continueAction ();
		}
    }

	public void OnRetry(){
		if (_retryAction != null) {
			_retryAction ();
		}
    }
    #endregion


    #region private methods
    private void IntroAnimation(){
        _darkLayer.uvRect = new Rect (-0.5f, 0f, 0.5f, 0.285f);
		_maskLayer.uvRect = new Rect (-0.5f, 0f, 0.5f, 0.285f);

        _score.color = new Color(1, 1, 1, 0);
        int score = 0;

        _tip.color = new Color(1, 1, 1, 0);
		_tipTitle.color = new Color(1, 1, 1, 0);
		_tipCompete.color = new Color(1, 1, 1, 0);
		_tipTitleCompete.color = new Color(1, 1, 1, 0);
		_ppImage.color = new Color(1, 1, 1, 0);
		// Places the image just after the score text by its digit count; 1245 has four digits, so
		// x is 110 + 30*4 = 230.
		_ppImage.rectTransform.anchoredPosition = new Vector2(110+30*GetDigitCount(_scoreValue), 40);
		_medalsGroup.alpha = 0;
		_medalsGroup.transform.localScale = Vector3.zero;
	    
        _title.rectTransform.anchoredPosition = new Vector2(0, 80);
	    _highScoreTitle.rectTransform.anchoredPosition = new Vector2(0, 80);
	    _highScore.rectTransform.anchoredPosition = new Vector2(0, 80);
	    // A new high score counts only in compete mode, and the stored high score then takes the
	    // new score.
	    if (_scoreValue > _highScoreValue && _compete.activeSelf) {
		    _highScoreTitle.text = "NEW HIGH SCORE";
		    _highScoreTitle.color = new Color (0.86f, 0.63f, 0.28f, 1);
		    _highScore.color = new Color (0.86f, 0.63f, 0.28f, 0);
		    _highScoreValue = _scoreValue;
	    } else {
		    _highScoreTitle.text = "HIGH SCORE";
		    _highScoreTitle.color = new Color(1, 1, 1, 1);
		    _highScore.color = new Color(1, 1, 1, 1);
	    }

        for (int i=0;i<3;++i) {
			_lights [i].color = new Color (1, 1, 1, 0);
            _medals[i].transform.localScale = Vector3.one*2;
            _medals[i].rectTransform.anchoredPosition = new Vector3(0, 850);
			_medals [i].gameObject.SetActive (false);
        }

		int currentGameIndex = GM.CompeteMode.GetCurrentIndex ();
		for (int i = 0; i < CompeteMode.GAMES; i++) {
			// Games before the current one show the medal for their stored score, while the
			// current and later slots get the empty sprite at 0.7 scale; for index 3, slots 0 and
			// 1 show earned medals and slot 2 is swapped in later by gameMedalSeq.
			if (i < currentGameIndex-1) {
				CompeteMode.Result result = GM.CompeteMode.GetResult (i);
				_gameMedals [i].sprite = GM.Profile.GetMedal (result.score);	
			} else {
				_gameMedals [i].transform.localScale = Vector3.one*0.7f;
				_gameMedals [i].sprite = _emptyMedal;
			}
		}

		_nextGameImage.color = new Color (1, 1, 1, 0);
		_nextGameImage.transform.localScale = Vector3.zero;

        _nextUp.color = new Color (1, 1, 1, 0);
		_nextUp.rectTransform.anchoredPosition = new Vector2 (150, 15);

		_nextGameTitle.color = new Color (1, 1, 1, 0);
		_nextGameTitle.rectTransform.anchoredPosition = new Vector2 (350, -125);

        Sequence medalSeq = DOTween.Sequence();
        Sequence gameMedalSeq = DOTween.Sequence();
        Sequence seq = DOTween.Sequence();

        int medalId = GetMedalID();

        // Medals up to the earned tier drop in one after another, each shrinking and lifting away
        // the one before; a score of 700 (tier 1) shows medal 0 and then replaces it with medal 1,
        // and at tier -1 the loop doesn't run.
        for (int i = 0; i <= medalId; i++) {
            var medal = _medals [i];
            medalSeq.Append(medal.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBounce).OnStart(()=> medal.gameObject.SetActive(true)));
            medalSeq.Join(medal.rectTransform.DOAnchorPosY(310f,0.7f).SetEase(Ease.OutBounce));

            medalSeq.Join(_lights[i].DOFade(1f, 0.4f).SetDelay(0.3f));
            _lights[i].transform.localRotation = Quaternion.Euler(0,0,0);
            // The light rotation runs alone, outside the sequence, for 15 s, on unscaled time as
            // the game behind is paused.
            _lights[i].transform.DORotate(new Vector3(0, 0, 270f), 15f).SetUpdate(true);
            if (i > 0) {
                medalSeq.Join(_medals[i - 1].transform.DOScale(Vector3.zero, 0.7f));
                medalSeq.Join(_medals[i - 1].rectTransform.DOAnchorPosY(400f, 0.7f));
                medalSeq.Join(_lights[i - 1].DOFade(0, 0.3f));
            }
        }

        seq.Append (DOTween.To (() => _darkLayer.uvRect, x => _darkLayer.uvRect = x, new Rect (0.5f, 0f, 0.5f, 0.285f), 0.7f));
		// The interval is prepended, so the wipe of both layers starts 0.2 s into the sequence.
		seq.PrependInterval (0.2f);
		seq.Join (DOTween.To (() => _maskLayer.uvRect, x => _maskLayer.uvRect = x, new Rect (0.5f, 0f, 0.5f, 0.285f), 0.5f));
		// Tweens a local int from 0 to the score over 2.5 s, writes it to the text on each update
		// and stops the counting loop sound once it reaches the target.
		seq.Append (DOTween.To (() => score, x => score = x, _scoreValue, 2.5f).SetEase(Ease.OutCubic).OnUpdate(() => {
            _score.text = score.ToString("N0");
			if (score >= _scoreValue) {
				AudioController.Stop ("UI_ScoreCountLoop", 0.25f);
			}
		}));

        seq.Join(_tip.DOFade(1, 0.5f));
		seq.Join(_tipTitle.DOFade(1, 0.5f));
		seq.Join(_tipCompete.DOFade(1, 0.5f));
		seq.Join(_tipTitleCompete.DOFade(1, 0.5f));
        // medalSeq is joined only when at least one medal tier is earned.
        if (medalId >= 0) { 
            seq.Join(medalSeq.SetDelay(0.5f));
        }
        // The counting loop sound starts with the score fade and only for a positive score, so a
        // zero score leaves nothing to stop.
        seq.Join(_score.DOFade(1,0.2f).OnStart(()=> {
			if (_scoreValue > 0) {
				AudioController.Play ("UI_ScoreCountLoop");
			}			
		}));
		seq.Join(_ppImage.DOFade(1,1));
		// Five yoyo loops of 0.5 s pulse the image up to 1.2, and it ends enlarged because an odd
		// count finishes on the forward leg.
		seq.Join(_ppImage.transform.DOScale(Vector3.one*1.2f,0.5f).SetLoops(5, LoopType.Yoyo));

		seq.Join(_medalsGroup.transform.DOScale(Vector3.one, 2f).SetEase(Ease.OutBack));
		seq.Join(_medalsGroup.DOFade (1,1f));
		seq.Join (_title.rectTransform.DOAnchorPosY (0, 0.5f));
		seq.Append(_nextGameImage.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuad));

	    if (_highScoreValue > 0) {
		    seq.Join(_title.rectTransform.DOAnchorPosY(-80, 0.5f));
		    seq.Join(_highScoreTitle.rectTransform.DOAnchorPosY(0, 0.5f).SetDelay(0.5f));
		    seq.Join(_highScore.rectTransform.DOAnchorPosY(0, 0.5f).SetDelay(0.4f));
		}

        if (_compete.activeSelf) {

            // Each game takes 14 degrees from 297; for current index 3 the marker sits at 297 +
            // 14*2 = 325.
            _currentGame.eulerAngles = new Vector3(0,0,297+14*(currentGameIndex-1));

            Image currentGameImage = _gameMedals [currentGameIndex - 1];
            CompeteMode.Result lastResult = GM.CompeteMode.GetResult (currentGameIndex - 1);

            gameMedalSeq.Append(currentGameImage.transform.DOScale(Vector3.zero, 0.07f).OnComplete(() => currentGameImage.sprite = GM.Profile.GetMedal(lastResult.score)));
            gameMedalSeq.Append(currentGameImage.transform.DOScale(Vector3.one * 0.7f, 0.1f));

            // Rotate
            if (currentGameIndex < CompeteMode.GAMES) {
                // Advances the marker one slot to the next game; this step is skipped after the
                // final game.
                gameMedalSeq.Append(_currentGame.DORotate(new Vector3(0, 0, 297+14*currentGameIndex), 0.3f));
            }

            seq.Join(_nextGameImage.DOFade(1, 0.5f));
            seq.Append(_nextUp.rectTransform.DOAnchorPos(new Vector2(350, 15), 0.5f));
            seq.Join(_nextUp.DOFade(1, 0.5f));
            seq.Join(_nextGameTitle.rectTransform.DOAnchorPos(new Vector2(350, -25), 0.5f));
            seq.Join(_nextGameTitle.DOFade(1, 0.4f));

            seq.Join(gameMedalSeq);

        }

		// Unscaled update lets the whole intro play while timeScale is 0.
		seq.SetUpdate (true);
		seq.Play ();
	}

    /// <summary>
    /// Maps score to a medal tier: 1000 or more gives 2, 600 or more gives 1, 400 or more gives 0,
    /// and anything below 400 gives -1 for no medal.
    /// </summary>
    private int GetMedalID() {
        if (_scoreValue >= 1000)
            return 2;
        if (_scoreValue >= 600)
            return 1;
        if (_scoreValue >= 400)
            return 0;
        
        return -1;
    }

    int GetDigitCount(int number) {
        if (number < 1)
            return 1;
        // For positive numbers Log10 is one less than the digit count, e.g. 1245 gives floor(3.095
        // + 1) = 4; numbers below 1 count as one digit.
        return (int)Math.Floor(Math.Log10(number) + 1);
    }

    #endregion
}
