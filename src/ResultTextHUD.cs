/*
 * Shows one of three result images with a matching sound, scaling it in from double size while
 * fading it in, and can hide it again after a timeout. Images are indexed by the Result enum
 * value, so _textImages must follow Perfect, Good, Miss order. Init must run first to build the
 * transform cache and make every image transparent, and Update drives the auto-hide timer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultTextHUD : PanelBase {

	const float T_SHOW = 0.5f;
	const float T_HIDE = 0.5f;
	const float DEFAULT_TIMEOUT = 1f;

	[SerializeField] Image[] _textImages;
	Transform[] _textTransforms;

	/// <summary>
	/// Null when nothing is on screen; otherwise the result whose image is shown or still fading
	/// out.
	/// </summary>
	Result? _currentShowedText;

	bool _timerRunning;
	float _timer;

    float _timeLimit = DEFAULT_TIMEOUT;
    float _tshow = T_SHOW;
    float _thide = T_HIDE;

    public bool isRunning
    {
        get { return _timerRunning; }
    }
    
    public override void Init()
    {
        base.Init();

        _tshow = T_SHOW;
        _thide = T_HIDE;

        Color hideColor = new Color (1, 1, 1, 0);

		_currentShowedText = null;
        _timeLimit = DEFAULT_TIMEOUT;

        _timer = 0f;
		_timerRunning = false; 

		_textTransforms = new Transform[_textImages.Length];
		for (int i = 0; i < _textImages.Length; ++i) {
			_textImages[i].color = hideColor;
			_textTransforms [i] = _textImages [i].transform;
		}
	}

	public void ShowResult(Result result, bool autoHide = true) {
		switch (result) {
			case Result.Perfect:
				AudioController.Play ("Shared_Perfect");
                break;
            case Result.Good:
				AudioController.Play ("Shared_Good");
                break;
            case Result.Miss:
				AudioController.Play ("Shared_Bad");
                break;
        }
        Show ();

        // Clears any previous result at once, killing its tweens, so two result images never
        // overlap.
        if (_currentShowedText != null) {
			HideResult (true); // Hide current shown instantly
		}

		var textTransform = _textTransforms [(int)result];
		var textImage = _textImages[(int)result];

		textTransform.localScale = Vector3.one*2f;
		textImage.color = new Color (1, 1, 1, 0);

		textTransform.DOScale (Vector3.one, _tshow);
		textImage.DOFade (1, _tshow);

		_currentShowedText = result;

		// With autoHide false the result stays until Hide or another ShowResult replaces it.
		if (autoHide) {
			_timerRunning = true;
			_timer = 0;
		}
    }

	public override void Hide() {
		KillTweens ();
		HideResult (true);
        base.Hide ();
    }

    /// <summary>
    /// These settings last until the next call or Init, which restores the one-second timeout and
    /// half-second tweens.
    /// </summary>
    public void SetTimeOut(float timeout, float tshow = T_SHOW, float thide = T_HIDE) {
        _timeLimit = timeout;
        _tshow = tshow;
        _thide = thide;

    }

	void Update() {
		if (_timerRunning) {
			_timer += Time.deltaTime;
			// The timer counts scaled time, so while timeScale is 0 the result stays on screen.
			if (_timer >= _timeLimit) {
				HideResult ();
			}
		}
	}

    private void HideResult(bool instant=false) {
		if (_currentShowedText != null) {
			var textTransform = _textTransforms [(int)_currentShowedText];
			var textImage = _textImages[(int)_currentShowedText];
			KillTweens ();
			
			if (instant) {
				textTransform.localScale = Vector3.zero;
				textImage.color = new Color (1, 1, 1, 0);
				_currentShowedText = null;
			} else {
				textTransform.DOScale(Vector3.zero, _thide);
				// The base call skips this class's Hide override, so tweens are not killed
				// mid-fade. The result stays current while it fades, so that a new result
				// clears it and kills the fade.
				textImage.DOFade(0, _thide).OnComplete (() => base.Hide ());
			}

			_timerRunning = false;
		}
	}

    private void KillTweens() {
		for (int i = 0; i < _textImages.Length; ++i) {
			DOTween.Kill (_textImages [i], false);
			// The null check lets KillTweens run before Init has built _textTransforms.
			if (_textTransforms != null && _textTransforms[i] != null) {
				DOTween.Kill(_textTransforms[i], false);
			}
		}
    }

	public enum Result {
		Perfect,
		Good,
		Miss
	}
}
