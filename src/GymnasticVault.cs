/*
 * Runs a vault minigame in three phases that UpdateState switches between through _gymState. In
 * the run phase, taps drive RunPhase, whose speed moves the avatar and sets the power bar and the
 * speed-line particles. When the avatar reaches the trigger, time slows and four random left or
 * right swipes must be entered within a real-time window. The time left, the run speed and the
 * wrong swipes then set a score, which picks the landing trick. InitState must build the HUDs,
 * gestures and RunPhase before StartGame opens the run phase.
 */
using UnityEngine;
using DG.Tweening;

public class GymnasticVault : GameBase, IState
{	
	/*******************************************/
	/************* CLASS  ATTRIBUTES ***********/
	/*******************************************/
		private const float MAX_WAIT_FOR_INPUT_TIME = 4f;
		private const float CAMERA_DISTANCE = 1.6f;
		private const float TOTAL_JUMP_TIME = 2f;
		/// <summary>
		/// Both the length of the swipe sequence and the wrong-swipe count that zeroes the score.
		/// </summary>
		private const int NUM_SWIPES = 4;

		/// <summary>
		/// The run-phase camera blends from this pose toward
		/// _nextCameraPosition/_nextCameraRotation.
		/// </summary>
		private Vector3 _initialCameraPosition = new Vector3(-CAMERA_DISTANCE, 1.8f, -1.5f);
		private Vector3 _initialCameraRotation = new Vector3(24f, 30f, 0f);

		private Vector3 _nextCameraPosition = new Vector3(-5.0f, 2.5f, 0f);
		private Vector3 _nextCameraRotation = new Vector3(0f, 90f, 0f);

		#region Camera

			private Vector3 _firsfinalCameraPosition = new Vector3(-4.8f, 2.5f, 3.5f);
			private Vector3 _midfinalCameraPosition = new Vector3(-4.0f, 3f, 7f);
			private Vector3 _finalCameraPosition = new Vector3(-4.0f, 1.75f, 9f);
			private Vector3 _finalCameraRotation = new Vector3(0f,114f,0f);
			/// <summary>
			/// Subtracted from 2 in MoveCamera, so the camera path spans 1.5 seconds of game time.
			/// </summary>
			private float _advanceFactor = 0.5f;
			/// <summary>
			/// Set every frame of the run-phase blend so that MoveCamera starts from wherever that
			/// blend left the camera.
			/// </summary>
			private Vector3 _cameraBlendStartPosition;
			private Vector3 _cameraBlendStartRotation;

		#endregion

	/*******************************************/
	/************* UNITY ATTRIBUTES ************/
	/*******************************************/

		#region Particles

			[SerializeField] private ParticleSystem _dirtyParticles;
			[SerializeField] private ParticleSystem _speedLinesParticles;

		#endregion

		#region Enviroment

			[SerializeField] private Transform _environment;
		
		#endregion

	/*******************************************/
	/************* AUXILIAR ATTRIBUTES *********/
	/*******************************************/

		private GymnasticAnimatorController _gymController;

		private TKSwipeRecognizer _swipeRecognizer;

		/// <summary>
		/// Normalized animation time of the chosen trick at which the landing sound plays.
		/// </summary>
		private float _finalAnimationSound;
		private int _finalAnimationHash;
		private bool _audioPlayed;

		#region State

			private enum GymnasticState
			{
				none = 0,
				run = 1,
				jump = 2,
				finishJump = 3
			}

			private GymnasticState _gymState;

		#endregion

		#region Gestures

			[SerializeField] private Transform _enterJumpstateTrigger;

			private MultiSwipeHUD _swipeHUD;
			private Tap _tapGesture;

		#endregion	

		#region Powerbar

			private PowerBarHUD _powerBar;

		#endregion

		#region Timers

			private float _jumpStartTime;
			private float _timeLeftForInput;
		#endregion

		#region Punctuation

			/// <summary>
			/// Capped at NUM_SWIPES by OnSwipe.
			/// </summary>
			private int _swipesPerformed;
			private int _wrongSwipes;

			/// <summary>
			/// Normalized run speed times 100, captured on the frame the trigger is reached.
			/// </summary>
			private float _runningScore;
			/// <summary>
			/// Negative means not yet computed; GetScore fills it once and returns the cached value
			/// afterwards.
			/// </summary>
			private float _score;

		#endregion

		#region Controllers
			private RunPhase _runPhase;
		#endregion

	/*******************************************/
	/************* INTERFACE METHODS ***********/
	/*******************************************/

		public override string GetName(){ return LM.game.gymnastics.title; }
		public override string GetTutorial(){ return LM.game.gymnastics.tutorial; }
		public override string GetTip(){ return LM.game.gymnastics.tip; }
		public override float GetScore() 
		{ 
			// The first call fixes the score. Because GoToFinishJumpState calls this at the end of
			// input, later swipes or timer changes have no effect. Example: 1.5 s left, running
			// score 90 and one wrong swipe give 1.5*90*8*0.5 = 540.
			if (_score < 0)
			{
				float swipeFactor = 1;

				// Zero wrong swipes keep the factor at 1, and four wrong swipes zero the score.
				switch (_wrongSwipes)
				{
					case 1:
						swipeFactor = 0.5f;
						break;
					case 2:
						swipeFactor = 0.25f;
						break;
					case 3:
						swipeFactor = 0.1f;
						break;
					case NUM_SWIPES:
						swipeFactor = 0f;
						break;
				}

				_score = _timeLeftForInput * _runningScore * 8f * swipeFactor;
			}

			// Example: 4 s left and a running score of 100 with no wrong swipes give 3200, which
			// is clamped to 1500.
			return Mathf.Clamp(_score, 0, 1500.0f); 
		}
		
		public override System.Type[] GetTutorialHUDS()	{ return new System.Type[] { typeof(TapTutorialHUD), typeof(SwipeSequenceTutorialHUD), }; }


	public override void InitState() 
	{
		base.InitState();

		_tapGesture = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();

		_gymState = GymnasticState.none;
		_swipeHUD = UI.GetHUD<MultiSwipeHUD>();

		_powerBar = UI.GetHUD<PowerBarHUD>();

		GM.LoadEnviroment(Enviroments.IndoorArena, _environment);
		AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);

		GestureInit();

		_gymController = new GymnasticAnimatorController();
		_gymController.Initialize(_model.Avatar);

		_swipesPerformed = 0;
		_wrongSwipes = 0;

		_jumpStartTime = 0f;
		_timeLeftForInput = 0f;

		// Sentinel that makes the next GetScore recompute.
		_score = -1;
		_audioPlayed = false;

		// Each of the four entries is the straight swipe of a random side.
		Gesture[] gestures = new Gesture[] {
			(Random.value > 0.5f) ? Gesture.SwipeLeftStraight : Gesture.SwipeRightStraight,
			(Random.value > 0.5f) ? Gesture.SwipeLeftStraight : Gesture.SwipeRightStraight,
			(Random.value > 0.5f) ? Gesture.SwipeLeftStraight : Gesture.SwipeRightStraight,
			(Random.value > 0.5f) ? Gesture.SwipeLeftStraight : Gesture.SwipeRightStraight
		};

		_swipeHUD.Initialize(gestures, MAX_WAIT_FOR_INPUT_TIME);

		_runningScore = 0;

		_runPhase = new RunPhase();

		CountDown();
	}

	public override void FinishState() 
	{
		_gymController = null;
		base.FinishState();
	}

	public override bool UpdateState() 
	{
		if (_gameState == GameState.Play) 
		{
			if ( _gymState == GymnasticState.run )
			{
				_runPhase.UpdateRun(_model._movement.speed.x);

				_model.Avatar.Move(_runPhase.Values.normalizedSpeed);

				_model._movement.speed.x = _runPhase.Values.speed;

				// The camera blend starts halfway between the origin and the trigger.
				float cameraBlendStartX = (_enterJumpstateTrigger.transform.localPosition.x / 2f);

				var em = _speedLinesParticles.emission;
				// MinMaxCurve is a struct, so the modified copy must be written back through
				// em.rate. A normalized speed of 0.6 gives 4 particles per second.
				ParticleSystem.MinMaxCurve rateOverTime = em.rate;
				float newRate = _runPhase.Values.normalizedSpeed * 5.0f + 1.0f;
				rateOverTime.constantMin = newRate;
				rateOverTime.constantMax = newRate;
				em.rate = rateOverTime;


				if (_model.transform.localPosition.x >= _enterJumpstateTrigger.localPosition.x )
				{
					_runningScore = _runPhase.Values.normalizedSpeed;
					_runningScore *= 100;
					_runPhase.DisableTaps();
					GoToJumpState();
				}
				else if (_model.transform.localPosition.x > cameraBlendStartX)
				{
					// Runs 0 at cameraBlendStartX to 1 at the trigger, since the trigger sits at
					// twice cameraBlendStartX.
					float alpha = (_model.transform.localPosition.x - (cameraBlendStartX)) / cameraBlendStartX;
					_cameraModel.transform.localPosition = Vector3.Lerp(_initialCameraPosition, _nextCameraPosition, alpha);
					_cameraModel.transform.localEulerAngles = Vector3.Lerp(_initialCameraRotation, _nextCameraRotation, alpha);

					// If the avatar crosses the trigger with no frame in this range, these fields
					// keep their earlier values.
					_cameraBlendStartPosition = _cameraModel.transform.localPosition;
					_cameraBlendStartRotation = _cameraModel.transform.localEulerAngles;
				}
			}
			else if ( _gymState == GymnasticState.jump )
			{
				//Time left for input
				_timeLeftForInput = Mathf.Clamp(_timeLeftForInput - Time.deltaTime / Time.timeScale, 0, MAX_WAIT_FOR_INPUT_TIME);

				MoveCamera();

				// Running out of time gives a time factor of 0, so the score is 0 whatever swipes
				// were made.
				if (_swipesPerformed >= NUM_SWIPES || _timeLeftForInput <= 0)
				{
					//Go to finish animation!!!
					GoToFinishJumpState();
				}
			}
			else if ( _gymState == GymnasticState.finishJump )
			{
				// Measured in scaled time from the start of the jump, so it also counts the
				// slow-motion input phase.
				float jumpTime = Time.time - _jumpStartTime;
				var currentState = _gymController.GetCurrentState();

				if( currentState.shortNameHash == _finalAnimationHash )
				{
					// Fires once, on the first frame past the landing point of the chosen trick.
					if(currentState.normalizedTime >= _finalAnimationSound && !_audioPlayed)
					{
						AudioController.Play("Shared_LandOnBed");
						_audioPlayed = true;
					}
				}

				if (jumpTime > TOTAL_JUMP_TIME)
					FinishGame();
				else
					MoveCamera();
			}
		}

		return base.UpdateState();
	}

	#region Custom Update

		protected override void UpdateUI()
		{
			base.UpdateUI();

			if (_gymState == GymnasticState.run)
			{
				_powerBar.UpdateBar(_runPhase.Values.normalizedSpeed);

				// Hysteresis: the tap hint hides above 0.6 and shows below 0.3, and between the
				// two it keeps its last state.
				if (_runPhase.Values.normalizedSpeed > 0.6f)
				{
					_tapGesture.Hide();
				}
				else if (_runPhase.Values.normalizedSpeed < 0.3f)
				{
					_tapGesture.Show();
				}
			}
		}

	#endregion

	#region Logic


		protected override void StartGame()
		{
			base.StartGame();

			//Run
			_tapGesture.SetSpeed(0.1f);
			_tapGesture.Init();
			_tapGesture.Hide();

			_gymState = GymnasticState.run;
			_runPhase.StartRun();

			_powerBar.Show();

			_dirtyParticles.Play();

			_speedLinesParticles.Play();

			_gymController.GoToNextState();

			AudioController.Play("Shared_RunLoop2", _model.transform);
		}

		protected override void FinishGame()
		{
			base.FinishGame();

			_gymState = GymnasticState.none;

		}

	#endregion

	/*******************************************/
	/************* CLASS METHODS ***************/
	/*******************************************/

		#region GesturesInit

			protected void GestureInit()
			{
				// The recognizer is registered here but stays disabled until GoToJumpState, so
				// run-phase swipes are ignored.
				_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.All, 0.25f, 2);
				_swipeRecognizer.gestureRecognizedEvent += OnSwipe;
				TouchKit.addGestureRecognizer(_swipeRecognizer);

				_swipeRecognizer.enabled = false;
			}

		#endregion

		#region MoveToFinalPosition

			private void MoveCamera()
			{
				float finalFactor = 2f - _advanceFactor;
				// Scaled time divided by 1.5. For example, 0.3 s after the jump gives 0.2, which
				// is 80% of the first segment.
				float cameraTime = (Time.time - _jumpStartTime) / finalFactor;

				if (cameraTime < 0.25f)
				{
					_cameraModel.transform.localPosition = Vector3.Lerp(_cameraBlendStartPosition, _firsfinalCameraPosition, cameraTime*4);
				}
				else if (cameraTime < 0.8f)
				{
					_cameraModel.transform.localPosition = Vector3.Lerp(_firsfinalCameraPosition, _midfinalCameraPosition, Utils.Map(cameraTime, 0.25f, 0.8f, 0, 1));
				}else
				{
					_cameraModel.transform.localPosition = Vector3.Lerp(_midfinalCameraPosition, _finalCameraPosition, Utils.Map(cameraTime, 0.8f, 1, 0, 1));
				}
				
				// Vector3.Lerp clamps t, so the rotation reaches its final value at half of
				// cameraTime, while the position is still moving.
				_cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraBlendStartRotation, _finalCameraRotation, cameraTime * 2);
			}

		#endregion

		#region OnGesture

			private void OnSwipe(TKSwipeRecognizer swipe)
			{
				// Any direction that does not match the HUD's current gesture, including none,
				// counts as wrong.
				bool isCorrect = false;

				if (swipe.completedSwipeDirection == TKSwipeDirection.Up)
				{
					if (_swipeHUD.GetCurrentGesture() == Gesture.SwipeUp)
					{
						isCorrect = true;
					}
				}
				else if (swipe.completedSwipeDirection == TKSwipeDirection.Down)
				{
					if (_swipeHUD.GetCurrentGesture() == Gesture.SwipeDown)
					{
						isCorrect = true;
					}
				}
				else if (swipe.completedSwipeDirection == TKSwipeDirection.Left)
				{
					if (_swipeHUD.GetCurrentGesture() == Gesture.SwipeLeftStraight)
					{
						isCorrect = true;
					}
				}
				else if (swipe.completedSwipeDirection == TKSwipeDirection.Right)
				{
					if (_swipeHUD.GetCurrentGesture() == Gesture.SwipeRightStraight)
					{
						isCorrect = true;
					}
				}

				_swipeHUD.HideCurrentGesture(isCorrect);

				if (_swipesPerformed < NUM_SWIPES)
					_swipesPerformed++;

				// Stops further input after the fourth swipe. UpdateState then sees the count and
				// ends the jump.
				if (_swipesPerformed == NUM_SWIPES)
					_swipeRecognizer.enabled = false;

				if (!isCorrect)
					_wrongSwipes++;
			}

		#endregion

		#region	Funcitons 

			private void GoToJumpState()
			{
				_tapGesture.Hide();
				_tapGesture.Finish();
				_model._movement.speed.x = 0;
				_jumpStartTime = Time.time;
				// Slow motion for the swipe phase; GoToFinishJumpState restores 1.
				Time.timeScale = 0.09f;

				AudioController.Stop("Shared_RunLoop2");

				_gymState = GymnasticState.jump;

				_swipeRecognizer.enabled = true;

				// Reset after _jumpStartTime so that the real-time input window starts at the same
				// moment as the camera path.
				_timeLeftForInput = MAX_WAIT_FOR_INPUT_TIME;

				_powerBar.Lock(true);

				DOVirtual.DelayedCall(0.1f, _powerBar.Hide);
				_swipeHUD.Show();
				_gymController.GoToNextState();



				_dirtyParticles.Stop();
				_speedLinesParticles.Stop();
			}

			private void GoToFinishJumpState()
			{
				Time.timeScale = 1f;
				_swipeHUD.Hide();
				_gymState = GymnasticState.finishJump;

				// Computing the score here caches it for the rest of the game. It picks the trick,
				// its animation hash and its landing-sound time.
				if (GetScore() >= 1000)
				{
					_gymController.GoToPerfect();
					_finalAnimationSound = 0.543f;
					_finalAnimationHash = _gymController.PerfectTrick;
				}
				else if (GetScore() >= WIN_TRESHOLD)
				{
					_gymController.GoToGood();
					_finalAnimationSound = 0.452f;
					_finalAnimationHash = _gymController.GoodTrick;
				}
				else
				{
					_gymController.GotoWrong();
					_finalAnimationSound = 0.724f;
					_finalAnimationHash = _gymController.BadTrick;
				}
			}

		#endregion
}
