/*
 * Runs a timed boxing minigame. The opponent guards, then either charges a punch or feints. The
 * player scores by tapping during a real charge, but takes a hit for tapping early, tapping at a
 * feint, or letting the charge run out. InitState sets up props, a tap recognizer and two animator
 * controllers, then enters Intro. UpdateState sends each frame to a per-state check that moves on
 * through GoToState, which resets the state clock and plays that state's animations, tweens and
 * sounds. After 15 seconds of fighting, the averaged score decides which boxer is knocked out.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Boxing : GameBase
{
	// ********************* CONST ************************
	const float TOTAL_GAME_TIME = 15f;
	/// <summary>
	/// Durations are in seconds; guard and charge lengths are drawn at random between their MIN and
	/// MAX each time those states begin.
	/// </summary>
	const float INTRO_TIME = 2f;
	const float SETUP_TIME = 1.5f;
	const float FINISH_TIME = 2.5f;
	const float MIN_BLOCK_TIME = 0.2f;
	const float MAX_BLOCK_TIME = 0.7f;
	const float MIN_CHARGE_TIME = 0.7f;
	const float MAX_CHARGE_TIME = 1.0f;
	const float ATTACK_TIME = 1.0f;
	const float COUNTER_ATTACK_CHANCE = 0.25f;
	const float FINISH_START_TIME = 1.0f;
	const float FAKE_TIME = 0.2f;
	const int SCORE_INCREMENT = 15;
	const float FAKE_CHANCE = 0.5f;
	/// <summary>
	/// Subtracted on each received hit, but only when the score is at least this large, so the
	/// score never drops below zero this way.
	/// </summary>
	const float COUNTER_ATTACK_PENALTY = 150f;
	/// <summary>
	/// Turns seconds of charge left at the tap into points: 0.4 s left gives 1000, the Perfect
	/// threshold, and 0.6 s or more reaches the 1500 cap.
	/// </summary>
	const float HIT_SCORE_MULTIPLIER = 2500f;

	/// <summary>
	/// Only states other than Intro, Setup, PrepareFinish and Finish count toward TOTAL_GAME_TIME.
	/// </summary>
	enum BoxingState
	{
		Intro,
		Setup,
		Blocking,
		ChargeAttack,
		Attack,
		PlayerAttack,
		FakeStart,
		FakeEnd,
		Counter,
		PrepareFinish,
		Finish
	}

	// ********************* FIELDS ************************

	public Color playerPropsColor;
	public Color opponentPropsColor;
	public Vector3 startCameraPosition;
	public Vector3 fightCameraPosition;
	public Vector3 startCameraRotation;
	public Vector3 fightCameraRotation;
	public Vector3 introAvatarPosition;
	public Vector3 introOpponentPosition;
	public Vector3 setupAvatarPosition;
	public Vector3 setupOpponentPosition;
	[SerializeField]
	Transform[] _headGear;
	[SerializeField]
	Transform _opponentLeftHandPiece;
	[SerializeField]
	Transform _opponentRightHandPiece;
	[SerializeField]
	Transform _opponentLeftWristPiece;
	[SerializeField]
	Transform _opponentRightWristPiece;
	[SerializeField]
	Transform _playerLeftHandPiece;
	[SerializeField]
	Transform _playerRightHandPiece;
	[SerializeField]
	Transform _playerLeftWristPiece;
	[SerializeField]
	Transform _playerRightWristPiece;
	[SerializeField]
	PlayerModel _opponent;
	[SerializeField]
	Transform _environment;
	[SerializeField]
	SmoothFollowObject _cameraFollow;
	[SerializeField]
	Transform _lookAtObject;
    

	BoxingState _boxingState;
	/// <summary>
	/// Fighting time only; it does not advance during Intro, Setup, PrepareFinish or Finish.
	/// </summary>
	float _time;
	/// <summary>
	/// Seconds spent in the current state; GoToState resets it, so each per-state update compares
	/// it with that state's duration.
	/// </summary>
	float _stateTime;
	TKTapRecognizer _tapRecognizer;
	/// <summary>
	/// Set when Blocking begins and cleared when Attack begins; OnTap ignores taps while it is
	/// false.
	/// </summary>
	bool _allowTaps;
	
	int _receivedHits;
	int _successfulHits;
	float _score;
	bool _isCounterAttack;
	/// <summary>
	/// Stays true only if the player never takes a hit; FinishGame reports it through
	/// PrecissionResult.
	/// </summary>
	bool _notHit;

	Transform _opponentTransform;
	Transform _avatarTransform;
	BoxingAnimatorController _modelAnimator;
	BoxingAnimatorController _opponentAnimator;

	float _blockingTime;
	/// <summary>
	/// Length of the current charge; AttackOpponent scores a tap by how much of it remains.
	/// </summary>
	float _chargeTime;

	Tap _tap;
	ResultTextHUD _resultHUD;

	// ********************* DELEGATES ************************
	public static event Action<bool> PrecissionResult;

	// ********************* EVENTS ************************
	protected void OnPrecissionResult(bool value)
	{
		// Raises the static event only when it has subscribers, since invoking a null delegate
		// throws.
		if (PrecissionResult != null)
			PrecissionResult(value);
	}

	// ********************* METHODS ************************
	public override string GetName()
	{
		return LM.game.boxing.title;
	}

	public override string GetTutorial()
	{
		return LM.game.boxing.tutorial;
	}

	public override string GetTip()
	{
		return LM.game.boxing.tip;
	}

	public override Type[] GetTutorialHUDS()
	{
		return new Type[] { typeof(TapTutorialHUD2) };
	}

	public override void InitState()
	{
		_notHit = true;
		base.InitState();

		// Parents a random avatar under the opponent model, keeping its local pose rather than its
		// world position.
		GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);

		AudioController.Play ("UI_AmbianceLoop_Indoor").FadeIn (0.5f);

		_successfulHits = 0;
		_receivedHits = 0;
		_tapRecognizer = new TKTapRecognizer ();
		_tapRecognizer.gestureRecognizedEvent += OnTap;
		_allowTaps = false;
		_score = 0f;
		_stateTime = 0f;
		_time = 0f;
		// Once registered, every recognized tap reaches OnTap until FinishState detaches the
		// handler.
		TouchKit.addGestureRecognizer (_tapRecognizer);

		_opponentTransform = _opponent.GetComponent<Transform> ();
		_avatarTransform = _model.GetComponent<Transform> ();

		_opponentAnimator = new BoxingAnimatorController ();
		_modelAnimator = new BoxingAnimatorController ();

		_opponentAnimator.Initialize (_opponent.Avatar);
		_modelAnimator.Initialize (_model.Avatar);

		AttachProps ();

		_cameraModel.transform.localPosition = startCameraPosition;
		_cameraModel.transform.localRotation = Quaternion.Euler (startCameraRotation);
		GM.LoadEnviroment (Enviroments.IndoorArena, _environment);


		_tap = UI.GetHUD<GesturesHUD> ().GetGesture<Tap> ();
		_tap.Init ();
		// The prompt starts hidden; ChargeAttack shows it, and Blocking, Finish and any accepted
		// tap hide it.
		_tap.Hide ();

		_resultHUD = UI.GetHUD<ResultTextHUD> ();
		_resultHUD.Init ();
		_resultHUD.Hide ();

		// Entering Intro places both boxers at their intro positions and starts the walk-in
		// tweens.
		GoToState (BoxingState.Intro);
	}

	public override bool UpdateState()
	{
		// State logic runs only before the base game reaches Finish; base.UpdateState is still
		// called every frame.
		if (_gameState < GameState.Finish) {
			switch (_boxingState)
			{
				case BoxingState.Intro: 		UpdateIntroState(); 		break;
				case BoxingState.Blocking: 		UpdateBlockingState(); 		break;
				case BoxingState.ChargeAttack: 	UpdateChargeAttackState();	break;
				case BoxingState.Attack: 		UpdateAttackState(); 		break;
				case BoxingState.PlayerAttack: 	UpdatePlayerAttackState();	break;
				case BoxingState.PrepareFinish: UpdateFinishStartState();	break;
				case BoxingState.FakeStart:
				case BoxingState.FakeEnd: 		UpdateFake(); 				break;
				case BoxingState.Counter:       break;
				case BoxingState.Finish:        UpdateFinishState();		break;
			}

			_stateTime += Time.deltaTime;

			// Only fighting states advance the game clock, so the intro and the wind-down don't
			// shorten the fight. PrepareFinish is entered from whatever state is current, and
			// since it stops the clock itself, that switch happens once.
			if (_boxingState != BoxingState.Intro && _boxingState != BoxingState.Setup && _boxingState != BoxingState.Finish && _boxingState != BoxingState.PrepareFinish) {
				_time += Time.deltaTime;

				if (_time >= TOTAL_GAME_TIME)
					GoToState (BoxingState.PrepareFinish);
			}

		}

		return base.UpdateState ();
	}

	public override void FinishState()
	{
		// AttachProps tinted the shared head gear materials, which affects every renderer using
		// them, so both are set back to white.
		_headGear[0].GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
		_headGear[1].GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
		// Props were attached to avatar bones; reparenting them under this object takes them off
		// the avatars.
		foreach (var gear in _headGear)
		{
			gear.SetParent(transform);
		}

		_playerLeftHandPiece.SetParent(transform);
		_playerLeftWristPiece.SetParent(transform);
		_opponentLeftHandPiece.SetParent(transform);
		_opponentLeftWristPiece.SetParent(transform);
		_playerRightHandPiece.SetParent(transform);
		_playerRightWristPiece.SetParent(transform);
		_opponentRightHandPiece.SetParent(transform);
		_opponentRightWristPiece.SetParent(transform);

		// Detaching OnTap keeps later taps from driving this game.
		_tapRecognizer.gestureRecognizedEvent -= OnTap;
		_tapRecognizer = null;

		_opponentAnimator = null;
		_modelAnimator = null;

		_lookAtObject.SetParent(transform);

		_cameraFollow.StopFollowing();
		_resultHUD.Hide();

		AudioController.Stop("Shared_RunLoop1");

		base.FinishState();
	}

	public override float GetScore()
	{
		// Averages the score over every exchange, landed plus received, clamped to 0..1500. For
		// example, landed hits of 1000 and 1250 plus one received hit (penalty 150) give 2100 / 3
		// = 700. With no exchanges it returns 0 instead of dividing by zero.
		int hits = _successfulHits + _receivedHits;

		return hits == 0 ? 0 : Mathf.Clamp(_score / hits, 0f, 1500f);
	}

	// ********************* PRIVATE ************************

	protected override void StartGame()
	{
		// Once the base game starts, the fight loop begins at Blocking.
		base.StartGame();
		GoToState (BoxingState.Blocking);
	}

	protected override void FinishGame()
	{
		// Reports whether the player got through without being hit, then hides the HUDs.
		OnPrecissionResult(_notHit);
		_tap.Hide();
		_resultHUD.Hide();
		base.FinishGame();
	}

	void AttachProps()
	{
		// Only a male player avatar wears head gear; the opponent's head gear is always attached
		// and tinted.
		if (_model.Avatar.Gender == Gender.Male)
		{
			_headGear[0].gameObject.SetActive(true);
			_model.Avatar.Attach(_headGear[0], Bones.Head, false);
			_headGear[0].localPosition = Vector3.zero;
			_headGear[0].localRotation = Quaternion.identity;
			_headGear[0].GetComponent<MeshRenderer>().sharedMaterial.SetColor ("_Color", playerPropsColor);
		}
		else
		{
			_headGear[0].gameObject.SetActive(false);
		}
		
		_opponent.Avatar.Attach(_headGear[1], Bones.Head, false);
		_headGear[1].localPosition = Vector3.zero;
		_headGear[1].localRotation = Quaternion.identity;

		// Attach hand items
		_model.Avatar.Attach(_playerLeftHandPiece, Bones.LeftHand, false);
		_model.Avatar.Attach(_playerLeftWristPiece, Bones.LeftForeArm, false);
		_model.Avatar.Attach(_playerRightHandPiece, Bones.RightHand, false);
		_model.Avatar.Attach(_playerRightWristPiece, Bones.RightForeArm, false);
		
		_opponent.Avatar.Attach(_opponentLeftHandPiece, Bones.LeftHand, false);
		_opponent.Avatar.Attach(_opponentLeftWristPiece, Bones.LeftForeArm, false);
		_opponent.Avatar.Attach(_opponentRightHandPiece, Bones.RightHand, false);
		_opponent.Avatar.Attach(_opponentRightWristPiece, Bones.RightForeArm, false);

		// Each prop is zeroed in local space after attaching, so it sits at its bone's origin.
		_playerLeftHandPiece.localPosition = Vector3.zero;
		_playerLeftHandPiece.localRotation = Quaternion.identity;
		_playerLeftWristPiece.localPosition = Vector3.zero;
		_playerLeftWristPiece.localRotation = Quaternion.identity;

		_playerRightHandPiece.localPosition = Vector3.zero;
		_playerRightHandPiece.localRotation = Quaternion.identity;
		_playerRightWristPiece.localPosition = Vector3.zero;
		_playerRightWristPiece.localRotation = Quaternion.identity;
		
		_opponentLeftHandPiece.localPosition = Vector3.zero;
		_opponentLeftHandPiece.localRotation = Quaternion.identity;
		_opponentLeftWristPiece.localPosition = Vector3.zero;
		_opponentLeftWristPiece.localRotation = Quaternion.identity;
		
		_opponentRightHandPiece.localPosition = Vector3.zero;
		_opponentRightHandPiece.localRotation = Quaternion.identity;
		_opponentRightWristPiece.localPosition = Vector3.zero;
		_opponentRightWristPiece.localRotation = Quaternion.identity;

		_headGear[1].GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", opponentPropsColor);

		// The look-at point sits 0.15 above the player's head bone; from Setup on, the follow
		// camera tracks it.
		_model.Avatar.Attach(_lookAtObject, Bones.Head, false);
		_lookAtObject.localPosition = new Vector3(0, 0.15f, 0);
	}

	void UpdateIntroState()
	{
		if (_stateTime >= INTRO_TIME)
		{
			GoToState(BoxingState.Setup);
		}

		// From 1.5 s on, idle animations are set every frame until Setup is entered at 2 s. After
		// that switch the state clock reads 0, so this check stays false.
		if (_stateTime >= SETUP_TIME)
		{
			_modelAnimator.GoToIdle();
			_opponentAnimator.GoToIdle();
		}
	}

	void UpdateBlockingState()
	{
		if (_stateTime > _blockingTime)
		{
			// After the random guard time, the opponent feints or charges with equal odds.
			if(UnityEngine.Random.value <= FAKE_CHANCE)
				GoToState(BoxingState.FakeStart);
			else
				GoToState(BoxingState.ChargeAttack);
		}
	}

	void UpdateChargeAttackState()
	{
		if(_stateTime > _chargeTime)
		{
			GoToState(BoxingState.Attack);
		}
	}

	/// <summary>
	/// Received and landed punches both hold for ATTACK_TIME before the guard resets to Blocking.
	/// </summary>
	void UpdateAttackState()
	{
		if(_stateTime > ATTACK_TIME)
		{
			GoToState(BoxingState.Blocking);
		}
	}

	void UpdatePlayerAttackState()
	{
		if (_stateTime > ATTACK_TIME) {
			GoToState(BoxingState.Blocking);
		}
	}

	void UpdateFinishStartState()
	{
		if (_stateTime > FINISH_START_TIME) {
			GoToState(BoxingState.Finish);
		}
	}

	void UpdateFinishState()
	{
		if (_stateTime >= FINISH_TIME)
			FinishGame();
	}

	/// <summary>
	/// A feint holds a charge pose for FAKE_TIME, then an idle pose for FAKE_TIME, 0.4 s in all,
	/// before returning to Blocking.
	/// </summary>
	void UpdateFake()
	{
		if (_stateTime >= FAKE_TIME)
		{
			if (_boxingState == BoxingState.FakeStart)
				GoToState(BoxingState.FakeEnd);
			else
				GoToState(BoxingState.Blocking);
		}
	}

	void AttackOpponent()
	{
		_successfulHits ++;
		// Scores by charge time left. With a 0.9 s charge, a tap at 0.5 s leaves 0.4 s for 1000
		// points (Perfect), and a tap at 0.8 s leaves 0.1 s for 250 (Good).
		float hitScore = GetHitScore(_chargeTime - _stateTime);
		_score += hitScore;

		// Switching to PlayerAttack ends the charge, so UpdateChargeAttackState can't also land
		// the opponent's punch.
		GoToState(BoxingState.PlayerAttack);

		if (hitScore >= 1000f) {
			_resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
		}
		else
        {
			_resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
		}

		// Plays one of two impact sounds at random alongside the grunt; GetHit uses the same pair.
		AudioController.Play(UnityEngine.Random.value < 0.5f ? "Boxing_Punch" : "Boxing_Block", 1.0f, 0.1f, 0);
		AudioController.Play("Shared_Grunt", 1.0f, 0.15f, 0);

		ShakeCamera(0.1f);
	}

	float GetHitScore(float timerLeft)
	{
		// A zero or negative remainder yields 0, and anything above 0.6 s is capped at 1500.
		return Mathf.Clamp(timerLeft * HIT_SCORE_MULTIPLIER, 0, 1500);
	}

	void GetHit()
	{
		_notHit = false;
		_receivedHits ++;
		// Clearing the flag means the next real charge ends in the charged-punch animation, unless
		// another early tap sets it again.
		if (_isCounterAttack)
			_isCounterAttack = false;

		// The penalty is skipped when the score is below 150, so received hits never push it under
		// zero.
		if (_score >= COUNTER_ATTACK_PENALTY)
			_score -= COUNTER_ATTACK_PENALTY;

		_resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);

		ShakeCamera(0.1f);

		AudioController.Play(UnityEngine.Random.value < 0.5f ? "Boxing_Punch" : "Boxing_Block", 1.0f, 0.1f, 0);
		AudioController.Play("Shared_Grunt", 1.0f, 0.15f, 0);
	}

	void ShakeCamera(float delay = 0)
	{
		// Shakes the camera for 1 s with strength 0.15, vibrato 10 and randomness 90, after the
		// given delay.
		_cameraModel.transform.DOShakePosition (1f, 0.15f, 10, 90, false).SetDelay(delay);
	}

	void GoToState(BoxingState state)
	{
		_boxingState = state;
		// Every Update*State duration check relies on the clock being reset here.
		_stateTime = 0f;

		switch(state)
		{
			case BoxingState.Intro:
				_opponentTransform.localPosition = introOpponentPosition;
				_avatarTransform.localPosition = introAvatarPosition;

				// The walk-in tweens end 0.2 s before INTRO_TIME, so both boxers stand at their
				// setup positions when Setup begins.
				_opponentTransform.DOLocalMove(setupOpponentPosition, INTRO_TIME - 0.2f);
				_avatarTransform.DOLocalMove(setupAvatarPosition, INTRO_TIME- 0.2f);

				_cameraModel.transform.DOLocalMove(fightCameraPosition, SETUP_TIME);
				_cameraModel.transform.DOLocalRotate(fightCameraRotation, INTRO_TIME - 0.2f);

				AudioController.Play("Shared_RunLoop1", _avatarTransform);
				AudioController.Play("Shared_RunLoop1", _opponentTransform);
				break;
			case BoxingState.Setup:
				CountDown();

				AudioController.Stop("Shared_RunLoop1");

				// From Setup on, the camera follows the look-at point above the player's head.
				_cameraFollow.SetFollowObject(_lookAtObject);
				_cameraFollow.StartFollowing(true, true);
				break;
			case BoxingState.ChargeAttack:
				_tap.Show();
				_opponentAnimator.GoToCharge();
				_chargeTime = UnityEngine.Random.Range(MIN_CHARGE_TIME, MAX_CHARGE_TIME);
				break;
			case BoxingState.FakeStart:
				_chargeTime = FAKE_TIME;
				_opponentAnimator.GoToCharge();
				break;
			case BoxingState.FakeEnd:
				_opponentAnimator.GoToIdle();
				_chargeTime = FAKE_TIME;
				break;
			case BoxingState.Blocking:
				_tap.Hide();
				_opponentAnimator.GoToIdle();
				_modelAnimator.GoToIdle();

				// Each return to Blocking snaps both boxers back to their setup positions and
				// draws a fresh guard time.
				_opponentTransform.localPosition = setupOpponentPosition;
				_avatarTransform.localPosition = setupAvatarPosition;
				_blockingTime = UnityEngine.Random.Range(MIN_BLOCK_TIME, MAX_BLOCK_TIME);
				_allowTaps = true;
				break;
			case BoxingState.Attack:
				// An early tap sets _isCounterAttack, which picks the opponent-punch animation
				// instead of the charged punch; either way the player takes the hit through
				// GetHit.
				if(!_isCounterAttack)
					_opponentAnimator.GoToChargedPunch();
				else
                {
					_opponentAnimator.GoToOpponentPunch();
				}

				_modelAnimator.GoToDamaged();
				_allowTaps = false;
				GetHit();
				break;
			case BoxingState.PrepareFinish:
				_modelAnimator.GoToIdle();
				_opponentAnimator.GoToIdle();
				break;
			case BoxingState.Finish:
				_tap.Hide();
				_resultHUD.Hide();
				// A final score below WIN_TRESHOLD knocks the player out, otherwise the opponent;
				// the KO animation plays after a FAKE_TIME delay through a DOTween call.
				if(GetScore() < WIN_TRESHOLD)
				{
					DOVirtual.DelayedCall(FAKE_TIME, _modelAnimator.GoToKO);
					_opponentAnimator.GoToWin();
				}
				else
				{
					_modelAnimator.GoToWin();
					DOVirtual.DelayedCall(FAKE_TIME, _opponentAnimator.GoToKO);
				}

				AudioController.Play("Boxing_Punch", 1.0f, 0.3f, 0);
				AudioController.Play("Shared_Grunt", 1.0f, 0.3f, 0);
				AudioController.Play("Shared_HitFloor", 1.0f, 0.8f, 0);

				ShakeCamera(0.3f);
				break;
			case BoxingState.PlayerAttack:
				_modelAnimator.GoToPunch();
				_opponentAnimator.GoToDamaged();
				break;
		}
	}

	// ********************* INPUT ************************

	void OnTap(TKTapRecognizer tap)
	{
		// Taps are ignored before the fight starts and from Attack until the next Blocking.
		if (_allowTaps)
		{
			switch(_boxingState)
			{
				// Tapping during the guard is punished: the player's punch plays, but the state
				// jumps to Attack and the player takes the hit.
				case BoxingState.Blocking:
					_modelAnimator.GoToPunch();
					_isCounterAttack = true;
					
					if(_isCounterAttack)
						GoToState(BoxingState.Attack);
					break;
				case BoxingState.ChargeAttack:
					AttackOpponent();
					break;
				// Tapping at either phase of a feint is likewise answered with the opponent's
				// counter punch.
				case BoxingState.FakeStart:
				case BoxingState.FakeEnd:
					_isCounterAttack = true;
					if(_isCounterAttack)
					{
						GoToState(BoxingState.Attack);
					}
					else
 					{
						_modelAnimator.GoToPunch();
					}
					break;
			}
			
			// Any accepted tap hides the prompt, including taps in states with no case here, such
			// as PlayerAttack.
			_tap.Hide();
			
		}
	}
}
