/*
 * Runs an archery minigame in which a left swipe draws the bow, device tilt plus random sway
 * steers a crosshair, and a raycast from the crosshair onto the board layer scores the shot by
 * ring. _gamePhase drives the flow: Wait, then Pulling when the swipe is recognized, then Release
 * once the swipe completes or time runs out, then Shot, Flight and Land, then back to Wait. After
 * MAX_NUM_SHOTS shots, or on timeout while waiting, the game finishes into Result. _timeoutCounter
 * is shared, being reset by Shot for the flight and by Land for the result camera, and
 * _landedOnBoard set at the shot picks the landing camera and the arrow's final pose. InitState
 * must run before StartGame, which fetches the HUDs that the triggers use.
 */
using UnityEngine;

using System;
using DG.Tweening;

public class Archery : GameBase
{
	#region enum

	private enum GamePhase
	{
		Wait,
		Pulling,
		Shot,
		Flight,
		Land,
		Result,
		Release,
	}

	#endregion

	#region struct
	[Serializable]
	struct BoardCircle
	{
		public float _points;
		public float _radius;

		public BoardCircle(float points, float radius)
		{
			_points = points;
			_radius = radius;
		}

		public float Score
		{
			// Grows with the square of the points, e.g. 10 points score 10*10*5 = 500.
			get { return _points * _points * 5; }
		}

		public static BoardCircle GetInvalid()
		{
			return new BoardCircle(0,-1);
		}

		public bool IsValid()
		{
			return _radius >= 0;
		}
	}

	#endregion

	#region inspector
	[SerializeField]
	private float _gameTimeout = 15f;
	
	[SerializeField] 
	private Transform _arrow;

	[SerializeField]
	private float _arrowSpeed = 30f;

	[SerializeField] 
	private Vector3 _arrowFailurePosition;

	[SerializeField] 
	private Vector3 _arrowFailureRotation;
	
	[SerializeField]
	private Transform _environment;

	[SerializeField]
	private Transform _bow;

	[SerializeField] 
	private BoardCircle[] _boardCircles;

	[SerializeField]
	private Transform _board;

	[SerializeField]
	private float _toResultCameraTimeout = 2f;
	
	[SerializeField]
	private Transform _missCamera;
	
	[SerializeField]
	private Transform _successCamera;

	[SerializeField]
	private float _resultCameraDuration = 1f;

	[SerializeField]
	private float _gizmoRadius;
	#endregion




	[SerializeField]
	private const float _swayVariationTime = 0.2f;
	[SerializeField]
	private const float _swayValue = 0.5f;
	private const int MAX_NUM_SHOTS = 3;
	private const float AIMING_FOV = 8.5f;
	private const float IDLE_BOW_BLEND = 40f;
	/// <summary>
	/// Restricts the shot raycast to layer 9 only.
	/// </summary>
	private const int BOARD_LAYER_MASK = 1 << 9;
	
	/// <summary>
	/// Raised with the running count of shots landing within 0.115 of the board centre; the count
	/// is cleared only in InitState, not by Reset.
	/// </summary>
	public static event Action<int> PrecissionResult;
	protected void OnPrecissionResult(int value)
	{
		if(PrecissionResult != null)
			PrecissionResult(value);
	}
	private int _precissionHits = 0; 
	
	private float _timeGameStarted;
	private float _lastSwayTime;
	private CrosshairHUD _crosshairHUD;
	private TextHUD _floatingScoreHUD;
	private HoldSwipe _holdSwipeHUD;
	[SerializeField]
	private float _crosshairSpeed = 1000f;
	private Vector2 _addSway = Vector2.zero;
	private TKSwipeRecognizer _swipeRecognizer;
	private Vector3 _initialAcceleration;
	private Matrix4x4 _calibrationMatrix;

	private Quaternion _initialModelRotation;

	private Transform _arrowInitialParent;
	private Vector3 _arrowInitialPos;
	private Quaternion _arrowInitialRot;

	private bool _updateArrowFlight = false;

	private SkinnedMeshRenderer _bowMesh;

	private Vector3 _localBowPosition;
	private Quaternion _localBowRotation;
	
	private Transform _bowOriginalParent;

	private ArcheryAnimatorController _modelAnimator;

	private Vector3 _targetPos;

	private bool _landedOnBoard;

	private float _timeoutCounter = 0;
	private float _score = 0;

	private bool _waitingForPull = false;
	
	private int _currentNumberOfShots = 0;
	
	#region flow state graph
	private GamePhase _gamePhase;
	#endregion




	private float TimeSinceGameStarted
	{
		get{ return Time.time - _timeGameStarted; }
	}
	
	protected override float GameTimeout { get { return _gameTimeout; } }

	#region IState
	
	public override Type[] GetTutorialHUDS()
	{
		return new Type[] { typeof(ArcherySwipeTutorialHUD), typeof(TiltTutorialHUD), typeof(AimTutorialHUD) };
	}
	
	public override void InitState()
	{
		_precissionHits = 0;
		base.InitState();
		GM.LoadEnviroment(Enviroments.Grassfield, _environment);
		AudioController.Play("UI_AmbianceLoop_Field").FadeIn(0.5f);
		
		// Captures the arrow and bow local poses before Reset, which restores them, and before
		// anything reparents them.
		_modelAnimator = new ArcheryAnimatorController();
		_modelAnimator.Initialize(_model.Avatar);

		_arrowInitialPos = _arrow.localPosition;
		_arrowInitialRot = _arrow.localRotation;
		_arrowInitialParent = _arrow.parent;

		_localBowPosition = _bow.localPosition;
		_localBowRotation = _bow.localRotation;
		_bowOriginalParent = _bow.parent;
		
		_bowMesh = _bow.GetChild(0).GetComponent<SkinnedMeshRenderer>();
		_bowMesh.SetBlendShapeWeight(0, IDLE_BOW_BLEND);
		
		_initialModelRotation = _model.transform.localRotation;
		
		_cameraModel.SetFOV(AIMING_FOV);
		
		GestureInit();
		// Reset puts the bow back under its original parent, so it is attached to the left hand
		// only afterwards and given its captured local pose again.
		Reset();
		
		_model.Avatar.Attach(_bow, Bones.LeftHand, false);
		_bow.localPosition = _localBowPosition;
		_bow.localRotation = _localBowRotation;
		
		SetArrowToHand();
		CountDown();
	}
	
	public override bool UpdateState()
	{
		if (_gameState == GameState.Play)
		{
			if (_gamePhase == GamePhase.Flight)
			{
				UpdateArrowFlight();
			}
			else if (_gamePhase == GamePhase.Land)
			{
				_timeoutCounter += Time.deltaTime;
				if (_timeoutCounter >= _resultCameraDuration)
					Trigger2Idle();
			}
			else if (_gamePhase == GamePhase.Pulling)
			{
				//point to crosshair
				Vector2 crosshairScreenPos = _crosshairHUD.GetScreenPosition();
				// Passes the camera's world z as the depth for the crosshair's screen point.
				Vector3 targetPos = GM.MainCamera.ScreenToWorldPoint(new Vector3(crosshairScreenPos.x, crosshairScreenPos.y, _cameraModel.transform.position.z));
				// Turns the model along the line between it and that point, composed with its
				// starting rotation, so the aim follows the crosshair while pulling.
				_model.transform.localRotation = Quaternion.LookRotation(_model.transform.position - targetPos, _model.transform.up) * _initialModelRotation;

				if (IsGameOutOfTime())
					_waitingForPull = true;

				if (_waitingForPull)
				{
					// The release waits until the pull animation has finished at least one loop.
					if (_modelAnimator.GetLoopCountOf(_modelAnimator.PullHash) >= 1)
					{
						_waitingForPull = false;
						Trigger2Release();
					}
				}

				float timePulling = _modelAnimator.GetTimeOf(_modelAnimator.PullHash);
				// Narrows the FOV from 8.5 toward 7 over the first unit of pull time, e.g. 0.5
				// gives 7.75; past 1 the last value stays.
				if (timePulling <= 1)
					_cameraModel.SetFOV(Mathf.Lerp(AIMING_FOV, 7, timePulling));
				
			}
			else if (_gamePhase == GamePhase.Wait)
			{
				if (IsGameOutOfTime())
					FinishGame();
			}
			else if (_gamePhase == GamePhase.Release)
			{
				// The arrow leaves at 0.04 normalized release time, the same point where the bow
				// blend below starts to relax.
				if (_modelAnimator.GetNormTimeOf(_modelAnimator.ReleaseHash) >= 0.04f)
				{
					Trigger2Shot();
				}
			}

			//bow animation
			float pullNormTime = _modelAnimator.GetNormTimeOf(_modelAnimator.PullHash);
			float releaseNormTime = _modelAnimator.GetNormTimeOf(_modelAnimator.ReleaseHash);

			if (pullNormTime >= 0 && _modelAnimator.GetLoopCountOf(_modelAnimator.PullHash) < 1)
			{
				//0->1 (0.4->0.8)
				_bowMesh.SetBlendShapeWeight(0, ((pullNormTime - 0.4f) / 0.4f) * 100);
			}
			else if (releaseNormTime >= 0 && _modelAnimator.GetLoopCountOf(_modelAnimator.ReleaseHash) < 1)
			{
				//1->0 (0.04->0.06)
				_bowMesh.SetBlendShapeWeight(0, 100 - ((releaseNormTime - 0.04f) / 0.02f) * 100);
			}
			else if (_modelAnimator.GetLoopCountOf(_modelAnimator.IdleHash) >= 0)
			{
				_bowMesh.SetBlendShapeWeight(0, IDLE_BOW_BLEND);
			}
		}
		return base.UpdateState();
	}
	
	public override void FinishState()
	{
		// Returns the bow and arrow to their original parents and clears the score and shot count
		// before the base state shuts down.
		Reset();
		if (_holdSwipeHUD != null)
			_holdSwipeHUD.Finish();
		
		base.FinishState();
	}
	
	protected override void StartGame()
	{
		base.StartGame();
		UIInit();
		ResetUI();

		_gamePhase = GamePhase.Wait;
		
		// Starts the clock that IsGameOutOfTime measures against _gameTimeout.
		_timeGameStarted = Time.time;
		
		// Takes the current device tilt as neutral, so the crosshair stays still in the pose the
		// player holds at start.
		CalibrateAccelerometer();
		Trigger2Idle();
	}
	
	protected override void FinishGame()
	{
		if (_crosshairHUD != null)
			_crosshairHUD.Hide();
		if (_floatingScoreHUD != null)
			_floatingScoreHUD.Hide();
		if (_holdSwipeHUD != null)
			_holdSwipeHUD.Hide();
		
		// Stops new pulls from being recognized once the game is over.
		_swipeRecognizer.enabled = false;
		
		Trigger2Result();
		base.FinishGame();
	}
	
	protected override void UpdateUI()
	{
		base.UpdateUI();
		UpdateCrosshair();
	}
	
	public override string GetName() { return LM.game.archery.title; }
	public override string GetTutorial() { return LM.game.archery.tutorial; }
	public override string GetTip() { return LM.game.archery.tip; }
	
	public override float GetScore() { return _score; }
	
	#endregion

	#region Flight

	private void UpdateArrowFlight()
	{
		if(_updateArrowFlight)
		{
			_timeoutCounter += Time.deltaTime;

			// Flight assumes the board lies toward lower z; the arrow steps _arrowSpeed*deltaTime
			// along the line, e.g. 30*0.02 = 0.6 units per frame, and snaps once it passes the
			// target's z.
			if (_arrow.position.z > _targetPos.z)
			{
				_arrow.position += (_targetPos - _arrow.position).normalized * _arrowSpeed* Time.deltaTime;
			}
			else
			{
				_arrow.position = _targetPos;
			}

			// Landing is timed, not tied to arrival: a miss aimed 9999 units out is still in the
			// air when this fires.
			if (_timeoutCounter >= _toResultCameraTimeout)
			{
				_updateArrowFlight = false;
				Trigger2Land();
			}

		}
	}
	

	#endregion 




	#region reusable methods
	
	private void ResetUI()
	{
		_crosshairHUD.Init();
		_crosshairHUD.UpdatePosition(0, 0);
		_crosshairHUD.Hide();
		
		_floatingScoreHUD.Init();
		_floatingScoreHUD.Hide();
	}
	
	private void Reset()
	{

		_bow.SetParent(_bowOriginalParent);
		_bow.localPosition = _localBowPosition;
		_bow.localRotation = _localBowRotation;
		
		_arrow.SetParent(_arrowInitialParent);
		_arrow.localPosition = _arrowInitialPos;
		_arrow.localRotation = _arrowInitialRot;

		SetScore(0);

		_waitingForPull = false;
		// Clearing the shot count here lets InitState and FinishState both start from zero shots.
		_currentNumberOfShots = 0;
	}
	
	private void UpdateCrosshair()
	{
		Vector3 dir = GetAccelerometer();
		
		Vector2 direction;
		direction.x = dir.x;
		direction.y = dir.y;
		
		
		// move the crosshair along the device tilt
		var movement = Vector2.zero;
		// Dead zone: tilt with magnitude below about 0.07 does not move the crosshair.
		if( direction.sqrMagnitude > 0.005f ) {
			// E.g. tilt x 0.2 at speed 1000 and deltaTime 0.02 moves 4 units.
			movement += direction * ( _crosshairSpeed * Time.deltaTime );
		}
		
		GetNextSway();
		// The same sway offset is added every frame until GetNextSway picks a new one.
		movement += _addSway;
		
		Rect uiRect = UI.rectTransform.rect;
		Vector2 crosshairAnchoredPos = _crosshairHUD.GetAnchoredPosition();
		float posX = crosshairAnchoredPos.x + movement.x;
		// Each axis is dropped on its own if it would leave the UI rect, so the crosshair can
		// still slide along an edge.
		if (posX< 0 || posX > uiRect.width)
			movement.x = 0;
		float posY = crosshairAnchoredPos.y + movement.y;
		if (posY < 0 || posY> uiRect.height)
			movement.y = 0;
		
		_crosshairHUD.Move(movement.x, movement.y);
		
		Vector2 boardScreenPosition =  _cameraModel.WorldToScreenPoint(_board.position);
		boardScreenPosition = _crosshairHUD.NormalizeScreenPosition(boardScreenPosition);
		
		Vector2 crosshairToBoard = _crosshairHUD.GetAnchoredPosition() - boardScreenPosition;
		
		// Keeps the crosshair within 90 units of the board's screen position, e.g. one 120 units
		// right of the board is pulled back to 90 right.
		if (crosshairToBoard.magnitude >= 90)
		{
			_crosshairHUD.UpdatePosition(boardScreenPosition.x + (crosshairToBoard.normalized.x * 90), boardScreenPosition.y + (crosshairToBoard.normalized.y * 90));
		}
	}
	
	protected virtual void GestureInit()
	{
		_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Left, 0.25f , 4);
		_swipeRecognizer.gestureCompleteEvent += OnSwipeComplete;
		_swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognizer;
		// Stays off until Trigger2Idle enables it, so swipes before the countdown ends or during a
		// shot do nothing.
		_swipeRecognizer.enabled = false;
		TouchKit.addGestureRecognizer(_swipeRecognizer);
	}
	
	protected virtual void UIInit()
	{
		_crosshairHUD = UI.GetHUD<CrosshairHUD>();
		_floatingScoreHUD = UI.GetHUD<TextHUD>();
		_holdSwipeHUD = UI.GetHUD<GesturesHUD>().GetGesture<HoldSwipe>();
		_holdSwipeHUD.Init();
		_holdSwipeHUD.SetLoop(true);
		_holdSwipeHUD.Hide();
	}
	
	private void OnSwipeComplete(TKSwipeRecognizer swipeObj)
	{
		// Only queues the release; UpdateState fires it once the pull animation has looped.
		_waitingForPull = true;
	}
	
	private void OnSwipeRecognizer(TKSwipeRecognizer swipeObj)
	{
		Trigger2Pull();
	}
	
	
	private float ResolveHit(float hitRadius)
	{
		float circleValue = 0;
		
		// Index 0 bounds the whole board, so hits beyond its radius score 0; an empty array makes
		// this read throw.
		if (hitRadius <= _boardCircles[0]._radius)
		{
			BoardCircle circle = GetCircleByRadius(hitRadius);
			if (circle.IsValid()) 
			{
				circleValue = circle.Score;
			}	
		}
		
		return circleValue;
	}
	
	private BoardCircle GetCircleByRadius(float checkRadius)
	{
		// Scans from the last ring down and returns the first that covers the radius, e.g. radii
		// [0.5, 0.3, 0.1] and a hit at 0.2 give ring 1.
		for (int i = _boardCircles.Length - 1; i >= 0; i--)
		{
			if (checkRadius <= _boardCircles[i]._radius)
			{
				return _boardCircles[i];
			}
		}
		return BoardCircle.GetInvalid();
	}

	#endregion 

	#region triggers
	
	public void Trigger2Pull()
	{	
		_gamePhase = GamePhase.Pulling;
		AudioController.Play("Archery_Pull");
		_crosshairHUD.Show();
		
		_modelAnimator.GoToPull();
		// Starts the bow blend from straight so the pull blend in UpdateState rises from 0.
		_bowMesh.SetBlendShapeWeight(0, 0);
		
		_holdSwipeHUD.Hide();
	}
	
	public void Trigger2Idle()
	{
		_gamePhase = GamePhase.Wait;
		
		_modelAnimator.GoToIdle();
		
		_swipeRecognizer.enabled = true;
		
		_cameraModel.Reset();
		_cameraModel.SetFOV(AIMING_FOV);
		
		_floatingScoreHUD.UpdateDisplay("0");
		_floatingScoreHUD.Hide();
		
		_holdSwipeHUD.Show();

		// Runs before the shot-count check, so the arrow is back in hand even when the game ends
		// here.
		SetArrowToHand();

		if (_currentNumberOfShots >= MAX_NUM_SHOTS)
		{
			FinishGame();
		}
	}
	
	public void Trigger2Shot()
	{
		_gamePhase = GamePhase.Shot;

		AudioController.Play("Archery_Release");

		_swipeRecognizer.enabled = false;
		
		Vector2 pos = _crosshairHUD.GetScreenPosition();

		Vector3 screenPoint = new Vector3(pos.x, pos.y, _cameraModel.transform.position.z - _board.position.z);
		Ray ray = GM.MainCamera.ScreenPointToRay(screenPoint);
		
		RaycastHit hit;
		Physics.Raycast(ray, out hit, float.MaxValue, BOARD_LAYER_MASK);
		
		if (hit.collider != null)
		{
			// Converting to Vector2 drops z, so the radius is measured in the board's XY plane.
			Vector2 toCenter = _board.position - hit.point;
			float hitRadius = toCenter.magnitude;

			if (hitRadius <= 0.115f)
			{
				OnPrecissionResult(++_precissionHits);
			}
			
			float points = ResolveHit(hitRadius);
			
			_floatingScoreHUD.UpdateDisplay(points.ToString());
			// Score is added even when 0 points are earned.
			AddScore(points);

			_targetPos = hit.point;

			// A zero-point hit on the board collider counts as a miss: the arrow is sent 9999
			// units along the ray instead of stopping on the board.
			if (points - Mathf.Epsilon <= 0)
			{
				_landedOnBoard = false;
				_targetPos = _arrow.position + (ray.direction * 9999);
			}
			else
			{
				_landedOnBoard = true;
			}
		}
		else
		{
			_targetPos = _arrow.position + (ray.direction * 9999);
			_landedOnBoard = false;
		}

		_arrow.SetParent(null);
		// Unparented so the arrow flies in world space and points along the aim ray.
		_arrow.localRotation = Quaternion.LookRotation(ray.direction);
		
		_updateArrowFlight = true;
		// Flight reuses _timeoutCounter to time the switch to Land.
		_timeoutCounter = 0;

		_currentNumberOfShots++;
		Trigger2Flight();
	}

	public void Trigger2Release()
	{
		_gamePhase = GamePhase.Release;
		_waitingForPull = false;
		_modelAnimator.GoToRelease();
	}

	private void SetLandCamera()
	{
		// Widens the view from the aiming FOV for the landing shot.
		_cameraModel.SetFOV(60);
		_crosshairHUD.Hide();
		
		if (_landedOnBoard)
		{
			_cameraModel.transform.position = _successCamera.position;
			_cameraModel.transform.rotation = _successCamera.rotation;
			AudioController.Play("Shared_ArrowImpact", 1, 0.25f, 0);
		}
		else
		{
			_cameraModel.transform.position = _missCamera.position;
			_cameraModel.transform.rotation = _missCamera.rotation;
			AudioController.Play("Shared_BounceOnGrass", 1, 0.5f, 0);
		}
	}
	
	public void Trigger2Flight()
	{
		_gamePhase = GamePhase.Flight;
		// With the default 2 s the camera cuts at 1.1 s on a hit and 1.6 s on a miss, before Land
		// at 2 s; DOTween's false here makes the delay follow time scale.
		float duration = _toResultCameraTimeout - 0.9f;
		if (!_landedOnBoard)
			duration += 0.5f;

		DOVirtual.DelayedCall(duration, SetLandCamera, false);
	}
	
	public void Trigger2Land()
	{	
		_gamePhase = GamePhase.Land;

		_model.transform.localRotation = _initialModelRotation;
		
		if (!_landedOnBoard)
		{
			// Missed arrows are shown at a fixed failure pose rather than where their flight
			// ended.
			_arrow.position = _arrowFailurePosition;
			_arrow.eulerAngles = _arrowFailureRotation;
		}
		
		// Restarted so the Land phase waits _resultCameraDuration before Trigger2Idle.
		_timeoutCounter = 0f;
	}
	public void Trigger2Result()
	{
		_gamePhase = GamePhase.Result;

		if(GetScore() >= WIN_TRESHOLD)
			_modelAnimator.GoToWin();
		else
			_modelAnimator.GoToLose();
	}

	#endregion

	#region internal methods

	void CalibrateAccelerometer()
	{
		_initialAcceleration = Input.acceleration;
		// Rotation taking (0,0,-1) onto the reading at calibration; its inverse maps that reading
		// back to (0,0,-1), whose zero x and y leave the crosshair still.
		Quaternion rotationQuaternion =  Quaternion.FromToRotation(new Vector3(0, 0, -1), _initialAcceleration);
		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotationQuaternion, new Vector3(1,1,1));
		_calibrationMatrix = matrix.inverse;
	}
	
	private Vector3 GetAccelerometer()
	{
		return _calibrationMatrix.MultiplyVector(Input.acceleration);
	}
	
	private void GetNextSway()
	{
		// Picks a new random offset per axis in [-0.5, 0.5] each time more than 0.2 s have passed.
		if (Time.time - _lastSwayTime > _swayVariationTime)
		{
			_addSway.x = Mathf.Clamp(UnityEngine.Random.Range(-_swayValue, _swayValue), -1, 1);
			_addSway.y = Mathf.Clamp(UnityEngine.Random.Range(-_swayValue, _swayValue), -1, 1);
			
			_lastSwayTime = Time.time;
		}
	}
	
	private void AddScore(float addScore)
	{
		_score += addScore;
	}
	
	private void SetScore(float score)
	{
		_score = score;
	}
	
	private void SetArrowToHand()
	{
		_model.Avatar.Attach(_arrow, Bones.RightFinger, false);
		// Reapplies the local pose captured in InitState so the arrow sits the same way in the
		// hand each time.
		_arrow.localPosition = _arrowInitialPos;
		_arrow.localRotation = _arrowInitialRot;
	}
	
	private bool IsGameOutOfTime()
	{
		return TimeSinceGameStarted >= _gameTimeout;
	}

	#endregion

	#region DEBUG

	/// <summary>
	/// Draws a yellow sphere at the board position in the editor, sized by _gizmoRadius.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(_board.position, _gizmoRadius);
	}

	#endregion
	
}
