/*
 * Plays the pre-game countdown. The title and tutorial appear at once, then 3, 2, 1 and GO one
 * second apart, then the finish callback runs, and then the intro reports itself done. The DOTween
 * sequence is built backwards with Prepend calls, so the last callback added runs first. Callbacks
 * registered with OnTick fire on the matching number.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

public class IntroState : IState {

	public enum Tick { Three, Two, One }

	IntroHUD _uiIntroHUD;
	float _timer;

	List<string> _display;
	List<float> _timeOut;
	Dictionary<Tick, Action> _action;

	private Action finish;

	string _title;
	string _index;
	string _tutorial;
	Type[] _tutorialHUDS;

	Sequence _countDownSequence;
	bool _endState;

	/// <summary>
	/// The index text "current / max" appears only while the compete mode state is running. Title,
	/// tutorial and tutorial HUDs are read from the game once, here.
	/// </summary>
	public IntroState(IGame game, int size = 3) {
		if (Singleton<GameManager>.Instance.StateMachine.HasState(Singleton<GameManager>.Instance.CompeteMode)) {
			_index = string.Format("{0} / {1}", Singleton<GameManager>.Instance.CompeteMode.GetCurrentIndex(), Singleton<GameManager>.Instance.CompeteMode.GetMaxIndex());
		} else {
			_index = string.Empty;
		}

		_title = game.GetName();
		_tutorial = game.GetTutorial();

		_action = new Dictionary<Tick, Action>();

		_tutorialHUDS = game.GetTutorialHUDS();

		_uiIntroHUD = Singleton<UIManager>.Instance.GetHUD<IntroHUD>();
	}

	#region IState implementation
	/// <summary>
	/// Timeline from the start: title at 0 s, "3" at 3 s, "2" at 4 s, "1" at 5 s, GO at 6 s, finish
	/// callback at 6.7 s, end flag at 7.0 s.
	/// </summary>
	public void InitState() {
		_countDownSequence = DOTween.Sequence();

		_countDownSequence.PrependCallback(() => {
			_endState = true;
		});
		_countDownSequence.PrependInterval(0.3f);

		_countDownSequence.PrependCallback(() => {
			Run(finish);
		});
		_countDownSequence.PrependInterval(0.7f);

		_countDownSequence.PrependCallback(() => {
			_uiIntroHUD.UpdateDisplay("GO", 1);
			AudioController.Play("UI_Go", 1, 0.5f);
			_uiIntroHUD.HideOverlay();
		});
		_countDownSequence.PrependInterval(1f);

		_countDownSequence.PrependCallback(() => {
			_uiIntroHUD.UpdateDisplay("1", 1);
			AudioController.Play("UI_321", 1, 0.5f);
			Run(Tick.One);
		});
		_countDownSequence.PrependInterval(1f);

		_countDownSequence.PrependCallback(() => {
			_uiIntroHUD.UpdateDisplay("2", 1);
			AudioController.Play("UI_321", 1, 0.5f);
			Run(Tick.Two);
		});
		_countDownSequence.PrependInterval(1f);

		_countDownSequence.PrependCallback(() => {
			_uiIntroHUD.UpdateDisplay("3", 1);
			AudioController.Play("UI_321", 1, 0.5f);
			_uiIntroHUD.ShowCountDown();
			Run(Tick.Three);
		});
		_countDownSequence.PrependInterval(3);

		_countDownSequence.PrependCallback(() => {
			_uiIntroHUD.UpdateTitle(_title);
			_uiIntroHUD.UpdateTutorial(_tutorial);
			_uiIntroHUD.UpdateIndex(_index);
			if (_tutorialHUDS != null) {
				for (int t=0; t<_tutorialHUDS.Length; t++) {
					_uiIntroHUD.EnableTutorialHUD(_tutorialHUDS[t]);
				}
			}
		});

		_uiIntroHUD.Init();
		_endState = false;
	}

	/// <summary>
	/// Only one finish callback is kept; a later call replaces it.
	/// </summary>
	public void OnFinish(Action callback) {
		finish = callback;
	}

	/// <summary>
	/// Dictionary.Add throws if the same tick is registered twice.
	/// </summary>
	public void OnTick(Tick time, Action callback) {
		_action.Add(time, callback);
	}

	public bool UpdateState() {
		return _endState;
	}

	/// <summary>
	/// Pausing the sequence stops any callbacks not yet run, including finish, when the intro is
	/// ended early.
	/// </summary>
	public void FinishState() {
		_countDownSequence.Pause();

		_uiIntroHUD.Finish();
	}
	#endregion

	private void Run(Action action) {
		if (action != null)
			action();
	}

	private void Run(Tick tick) {
		Action action;

		if (_action.TryGetValue(tick, out action))
			Run(action);
	}
}
