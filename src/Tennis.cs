/*
 * Runs a tilt-controlled tennis rally against a scripted opponent: each frame the calibrated
 * accelerometer moves the player, the ball flies in an arc between two court points, and a small
 * state machine moves and animates the opponent. The ball and the opponent share one timer pair,
 * _time and _timeout, which NextPoint resets for every shot. When that timer nearly runs out,
 * UpdateBall either scores a return (if the player stands near the landing marker) or lets the
 * ball fly on. After the match clock expires, one scripted final exchange sends the ball past the
 * loser before FinishGame. Court x and y are the ground plane and z is ball height; the player's
 * half has positive y.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Implementación del juego 'Tennis'
/// </summary>
public class Tennis : GameBase {
  #region Constantes
  /// <summary>
  /// Seconds of play, loaded into _timeLimit by StartGame and counted down in UpdateUI.
  /// </summary>
  private const float GAME_TIME                    = 15f;
  /// <summary>
  /// Largest planar distance between player and landing marker that still counts as a scored
  /// return.
  /// </summary>
  private const float MAX_DISTANCE                 = 2.2f;
  private const float ServeBallTime                = 1.5f;
  private const float toOpponentBallTime           = 1f;
  /// <summary>
  /// Flight time of the opponent's first return; each later return subtracts a random amount
  /// between MinSpeedUp and MaxSpeedUp, so rallies speed up.
  /// </summary>
  private const float toPlayerBallTimeStart = 2f;
  private const float MinSpeedUp                   = 0.1f;
  private const float MaxSpeedUp                   = 0.2f;
  
  /// <summary>
  /// Extra seconds granted once the clock has run out, for the final exchange to play out.
  /// </summary>
  private const float EndOfMatchTime                = 5.5f;

  private const float cameraFOV                    = 20f;
  /// <summary>
  /// Also the remaining flight time below which UpdateBall resolves the current shot.
  /// </summary>
  private const float moveTimeThreshold            = 0.05f;
  private const float moveSpeedThreshold            = 0.4f;
  /// <summary>
  /// A shot starting or ending with |y| below this is treated as near the net and gets a taller
  /// arc.
  /// </summary>
  private const float minDistanceToNet              = 3f;
  /// <summary>
  /// During the end-of-match flight, a ball extrapolated beyond this y is mirrored back, as if
  /// bouncing off a back wall.
  /// </summary>
  private const float wallY                        = -22f;
  private const float maxIASpeed                   = 4.5f;
  private const float maxIAYSpeed                  = 4f;

  private const float _NetZ                         = 9.31f;

  /// <summary>
  /// Last time the tilt was close to the current speed on each axis; CalculatePlayerMove only
  /// accepts a new tilt once it has differed for moveTimeThreshold seconds.
  /// </summary>
  float _lastSpeedXTime;
  float _lastSpeedYTime;
    
  #endregion

  /// <summary>
  /// Besides driving the opponent, the state tells UpdateBall where the ball is heading: moveCenter
  /// means toward the player, moveBall means toward the opponent.
  /// </summary>
  private enum AIState {
    idle,
    serve,
    moveServe,
    moveCenter,
    moveBall
  }

  [SerializeField]
  private PlayerModel _opponent;

  [SerializeField]
  private TargetIndicator _hitPoint;

  /// <summary>
  /// Pelota
  /// </summary>
  [SerializeField]
  private Transform _ball;

  /// <summary>
  /// Racketa
  /// </summary>
  [SerializeField]
  private Transform[] _rackets;

  
  private Vector3 _initialAcceleration = Vector3.zero;
  private Matrix4x4 _calibrationMatrix;
  private Gyro _tiltGesture;
  private float _timeout;
  /// <summary>
  /// Flight duration of the current shot; progress everywhere is (_time - _timeout) / _time,
  /// running from 0 to 1.
  /// </summary>
  private float _time;
  /// <summary>
  /// Match clock; after the finish begins it is reused as the EndOfMatchTime countdown.
  /// </summary>
  private float _timeLimit;
  /// <summary>
  /// The player's court bounds; GetNewPosition also draws landing points from this rectangle.
  /// </summary>
  private Vector2 _maxPos = new Vector2(4.2f, 12f);
  private Vector2 _minPos = new Vector2(-4.2f, 3f);
  private float _scoreSum;
  /// <summary>
  /// Current flight time for opponent returns, starting at toPlayerBallTimeStart.
  /// </summary>
  private float _scoreTime;
  /// <summary>
  /// Start and end of the current ball flight.
  /// </summary>
  private Vector3 _lastPoint;
  private Vector3 _currentPoint;
  private TennisAnimationController _playerAnimator;
  private TennisAnimationController _opponentAnimator;
  /// <summary>
  /// Lets the player's swing animation fire only once per incoming shot.
  /// </summary>
  private bool _allowSmash;
  private bool _finishMatch;
  /// <summary>
  /// One-shot flags that allow exactly one scripted final hit per side after the clock ends.
  /// </summary>
  private bool _lastPlayerAction;
  private bool _lastAIAction;
  private Vector3 _lastPlayerPosition;
  /// <summary>
  /// Flight time left when the finish began, used to time the player's automatic walk to the ball.
  /// </summary>
  private float _endOfMatchTimer;
  private float _previousFov;

  private PoolableReference<AudioObject> _opponentWalkSfx;
  private PoolableReference<AudioObject> _playerWalkSfx;

  private AIState _aiState;
  /// <summary>
  /// Makes the opening serve land on the right-hand side (positive x).
  /// </summary>
  private bool _isFirstServe = true;

  readonly Vector2 aiServePosition     = new Vector2(-5f, -10f);
  readonly Vector2 aiCenterPosition    = new Vector2(0f, -7f);
  public override string GetName() {
    return LM.game.tennis.title;
  }

  public override string GetTutorial() {
    return LM.game.tennis.tutorial;
  }

  public override string GetTip() {
    return LM.game.tennis.tip;
  }

  public override System.Type[] GetTutorialHUDS() {
    return new System.Type[]{
      typeof(TiltTutorialHUD),
      typeof(TargetTutorialHUD)
    };
  }
	
	/// <summary>
	/// Resets per-match state, loads a random opponent and attaches a racket to each avatar's right
	/// finger; the shadow distance and camera FOV changed here are restored in FinishState.
	/// </summary>
	public override void InitState () {
		base.InitState();

    _isFirstServe = true;
    QualitySettings.shadowDistance = 70f;

    AudioController.Play("UI_AmbianceLoop_Court").FadeIn(0.5f);

    _hitPoint.Init();
    _hitPoint.Hide();
    _ball.gameObject.SetActive(false);
    _scoreSum = 0;
    _scoreTime = toPlayerBallTimeStart;

    _playerAnimator = new TennisAnimationController();
    _playerAnimator.Initialize(_model.Avatar);

    LoadOpponent();
    _opponent.transform.localPosition = aiServePosition;

    _tiltGesture = UI.GetHUD<GesturesHUD>().GetGesture<Gyro>();

    CountDown();

    _model.Avatar.Attach(_rackets[0], Bones.RightFinger);
    _opponent.Avatar.Attach(_rackets[1], Bones.RightFinger);
    
    _rackets[0].localPosition = new Vector3( 0.052f, -0.033f, 0.062f );
    _rackets[0].localRotation = Quaternion.Euler( 39.69f, 293.93f, 281f );
    _rackets[1].localPosition = new Vector3( 0.052f, -0.033f, 0.062f );
    _rackets[1].localRotation = Quaternion.Euler( 39.69f, 293.93f, 281f );

    _finishMatch = false;
    
    // Saved so FinishState can put the camera back.
    _previousFov = GM.MainCamera.fieldOfView;
    GM.MainCamera.fieldOfView = cameraFOV;
  }

  void PlayPlayerWalk() {
    // Starts a new loop only when none is held or the pooled reference no longer yields an object,
    // so calling this every frame does not stack sounds.
    if (_playerWalkSfx == null || (_playerWalkSfx != null && _playerWalkSfx.Get() == null)) {
      _playerWalkSfx = new PoolableReference<AudioObject>(AudioController.Play("Shared_RunLoop1", _model.transform));
    }
  }

  void PlayOpponentWalk() {
    if (_opponentWalkSfx == null || (_opponentWalkSfx != null && _opponentWalkSfx.Get() == null)) {
      _opponentWalkSfx = new PoolableReference<AudioObject>(AudioController.Play("Shared_RunLoop1", _opponent.transform));
    }
  }

  /// <summary>
  /// Stops the loop and drops the reference so the next PlayPlayerWalk starts a fresh one.
  /// </summary>
  void StopPlayerWalk() {
    if (_playerWalkSfx != null && _playerWalkSfx.Get() != null) {
      _playerWalkSfx.Get().Stop();
      _playerWalkSfx = null;
    }
  }

  void StopOpponentWalk() {
    if (_opponentWalkSfx != null && _opponentWalkSfx.Get() != null) {
      _opponentWalkSfx.Get().Stop();
      _opponentWalkSfx = null;
    }
  }

  /// <summary>
  /// During play the order is input, clock, ball, then opponent; during the finish, ball,
  /// end-of-match checks, then opponent; once finished, only the ball keeps moving.
  /// </summary>
  public override bool UpdateState () {
    _gameSM.Update();

    if (_gameState == GameState.Play) {

      if (!_finishMatch) {
        CalculatePlayerMove();

        UpdateUI();
        UpdateBall();
        UpdateAI();

        if (_timeLimit <= 0f) {
          // If the player is winning, the finish waits for a shot with more than half a second
          // left, giving time for the scripted final hit; a losing player finishes at once.
          if (HasWon() && _timeout > 0.5f || !HasWon()) {
            _timeLimit = EndOfMatchTime;
            _finishMatch = true;

            _lastPlayerAction = true;
            _lastAIAction = true;
            // Snapshot of remaining flight time, the denominator for the player's automatic walk
            // in UpdateEndOfMatch.
            _endOfMatchTimer = _timeout;
          }
        }

        // Applies the speed set by CalculatePlayerMove; the resulting position is clamped on the
        // next frame.
        _model.Move();
      }
      else {
        UpdateBall();
        UpdateEndOfMatch();
        UpdateAI();
      }
    }
    else if (_gameState == GameState.Finish) {
      UpdateBall();
    }
    
		// Tells the caller this state is complete once the game reaches EndGame.
		return (_gameState == GameState.EndGame);
	}

  public override void FinishState () {
    QualitySettings.shadowDistance = 20f;

    // Moves the rackets off the avatars and back under this object.
    _rackets[0].SetParent(this.transform);
    _rackets[1].SetParent(this.transform);

    GM.MainCamera.fieldOfView = _previousFov;

		base.FinishState ();
	}

  public override float GetScore() {
    return _scoreSum;
  }

  private bool HasWon() {
    return _scoreSum >= WIN_TRESHOLD;
  }

  protected override void StartGame() {
    base.StartGame();
    AudioController.Play("Shared_Whistle");

    CalibrateAccelerometer();

    _timeLimit = GAME_TIME;

    // The tilt gesture hint is shown from 0.5 s to 3.5 s after the start.
    DOVirtual.DelayedCall(0.5f, _tiltGesture.Init, false);
    DOVirtual.DelayedCall(3.5f, _tiltGesture.Finish, false);
    _hitPoint.SetTimeOut(_timeout);
    _hitPoint.Show();

    // The opponent serves on the next UpdateAI call.
    _aiState = AIState.serve;
  }

  protected override void FinishGame() {
    base.FinishGame();

    // Stops every running-loop sound by name, whichever character owns it.
    AudioController.Stop("Shared_RunLoop1");

    if (!HasWon() ) {
      _playerAnimator.GoToLoose();
      _opponentAnimator.GoToWin();
    }
    else {
      _playerAnimator.GoToWin();
      _opponentAnimator.GoToLoose();
    }

    _hitPoint.Hide();
  }

  protected override void UpdateUI() {
    base.UpdateUI();

    _timeLimit -= Time.deltaTime;
  }
  /// <summary>
  /// Prepara al rival con un avatar aleatorio
  /// </summary>
  private void LoadOpponent() {
    // Parents a random avatar under the opponent model, then builds its animation controller from
    // it.
    GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);
    _opponentAnimator = new TennisAnimationController();
    _opponentAnimator.Initialize(_opponent.Avatar);
  }
  
  Vector2 NormalizeIASpeed(Vector2 speed)
  {
    // Scales an animation vector by the opponent's top speeds; callers pass (y delta, x delta) /
    // _time, so the first component is divided by maxIASpeed.
    return new Vector2(speed.x / maxIASpeed, speed.y / maxIAYSpeed);
  }

  /// <summary>
  /// Actualiza la inteligencia artificial
  /// </summary>
  private void UpdateAI() {
    // Uses the same flight progress as UpdateBall, so the opponent arrives exactly when the ball
    // does.
    float perc = (_time - _timeout) / _time; 
    // Restarted every frame; the idle and serve branches stop it again.
    PlayOpponentWalk();

    switch(_aiState) {
      case AIState.idle:
        StopOpponentWalk();
        break;
      // Realiza un saque
      case AIState.serve: {
        // The marker is moved to the opponent first because NextPoint takes the marker position as
        // the flight's start point.
        _hitPoint.transform.localPosition = _opponent.transform.localPosition;
        _ball.localPosition = _opponent.transform.localPosition;
        _ball.gameObject.SetActive(true);

        _opponentAnimator.GoToFrontHand();
        
        // Serve to a random point on the player's side, taking ServeBallTime seconds.
        NextPoint(GetNewPosition(), ServeBallTime);
        _hitPoint.SetTimeOut(_timeout);
        _hitPoint.Show();
        _aiState = AIState.moveCenter;
        _allowSmash = true;
        AudioController.Play("Shared_RacketHit", _opponent.transform.position);
        
        StopOpponentWalk();
      }
      break;

      // Mueve a la IA a la posición de saque
      case AIState.moveServe:
        // Walks from the centre back to the serve spot during the missed ball's extended flight,
        // then serves at perc 1.
        _opponent.transform.localPosition = Vector3.Lerp(aiCenterPosition, aiServePosition, perc);
        // Example with _time 2: the serve-minus-centre delta (-5, -3) gives (-1.5, -2.5),
        // normalized to about (-0.33, -0.63).
        Vector2 animMoveServeVector = new Vector2((aiServePosition.y - aiCenterPosition.y) / _time,
                                                 (aiServePosition.x - aiCenterPosition.x) / _time);
        animMoveServeVector = NormalizeIASpeed(animMoveServeVector);
        _opponentAnimator.GoTo(animMoveServeVector.x, animMoveServeVector.y);

        // Hides the missed ball just before the next serve respawns it at the opponent.
        if (perc > 0.8f && _ball.gameObject.activeSelf) {
          _ball.gameObject.SetActive(false);
        }

        if (perc >= 1) {
          _aiState = AIState.serve;
        }
        break;

      // Mueve a la IA al centro de la zona
      case AIState.moveCenter:
        // After hitting, the opponent recovers from its hit point to the centre while the ball
        // flies to the player.
        _opponent.transform.localPosition = Vector3.Lerp(_lastPoint, aiCenterPosition, perc);
        Vector2 animCenterVector = new Vector2((aiCenterPosition.y - _lastPoint.y) / _time,
                                                 (aiCenterPosition.x - _lastPoint.x) / _time);
        animCenterVector = NormalizeIASpeed(animCenterVector);
        _opponentAnimator.GoTo(animCenterVector.x, animCenterVector.y);
        break;

      // Mueve a la IA hacia la posición de la pelota
      case AIState.moveBall:
        // Runs from the centre to the landing point of the player's return.
        _opponent.transform.localPosition = Vector3.Lerp(aiCenterPosition, _currentPoint, perc);
        Vector2 animBallVector = new Vector2((_currentPoint.y - aiCenterPosition.y) / _time,
                                                 (_currentPoint.x - aiCenterPosition.x) / _time);
        animBallVector = NormalizeIASpeed(animBallVector);
        _opponentAnimator.GoTo(animBallVector.x, animBallVector.y);
      break;
    }   
  }

  /// <summary>
  /// Example: distance 0 gives 330 points, 1 gives 82.5, and the largest scoring distance, 2.2,
  /// gives about 32.2.
  /// </summary>
  float GetSmashScore(float distance)
  {
    // Points are computed through a formula that starts gradually more and
    // more points when lowering the distance score, having a cap on a certain
    // maximum score
    return 330f / ((distance + 1f) * (distance + 1f));
  }

  /// <summary>
  /// Actualiza la posición de la bola
  /// </summary>
  private void UpdateBall() {
    // No shot has been set yet; this also keeps perc from dividing by zero.
    if (Mathf.Approximately(_time, 0)) {
      return;
    }

    float perc = (_time - _timeout) / _time;
    
    // Default arc peak; shots leaving from near the net rise to 4 and shots landing near it to
    // 3.5.
    float peakHeight = 2.0f;
    if (Mathf.Abs(_lastPoint.y) < minDistanceToNet) {
      peakHeight = 4.0f;
    }
    else if (Mathf.Abs(_currentPoint.y) < minDistanceToNet) {
      peakHeight = 3.5f; 
    }

    // The phase offset of 22.5 degrees gives about 0.38 × peak at both ends and the full peak at
    // perc 0.375; for peak 2 that is about 0.77, then 2, then about 0.77.
    float height = peakHeight * Mathf.Abs(Mathf.Sin(perc * Mathf.PI + 22.5f * Mathf.Deg2Rad));
    Vector3 pos = Vector3.Lerp(_lastPoint, _currentPoint, perc);
    
   
    if (_timeout > 0)
    {
      _timeout -= Time.deltaTime;
    }
    else if (_finishMatch) {
      // After the timer runs out in the finish, the ball keeps going past its end point on a
      // straight-line extrapolation, with a height that shrinks as 1/perc².
      height = 1 / (perc * perc) * 2 * Mathf.Abs(Mathf.Sin(perc * Mathf.PI + 22.5f * Mathf.Deg2Rad));
      pos = (1 - perc) * _lastPoint + _currentPoint * perc;
      if (pos.y < wallY) {
        // Reflects across wallY; for example, y = -25 becomes -19.
        pos.y = -44f - pos.y;
      }
      _timeout -= Time.deltaTime;
      // By perc 1.8 the ball has flown 80% of a flight past its target; zeroing the clock makes
      // UpdateEndOfMatch finish the game.
      if (perc > 1.8f) {
        // finish match
        _timeLimit = 0;
      }
    }

    pos = new Vector3(pos.x, pos.y, height);

    _ball.localPosition = pos;



    // Si la bola está a punto de llegar y el jugador está cerca,
    // lanza la animación de golpeo
    if (_timeout < 0.3 && _allowSmash)
    {
      Vector3 distanceVector = _hitPoint.transform.localPosition - _model.transform.localPosition;
      double distanceSqr = distanceVector.sqrMagnitude;

      // 5.84 is a squared distance, about 2.42 units; that is a little wider than MAX_DISTANCE, so
      // the swing starts slightly before a return would score.
      if (distanceSqr < 5.84f) {
        _allowSmash = false;
          // A ball landing to the player's right triggers the backhand, otherwise the forehand.
          if (_currentPoint.x > _model.transform.localPosition.x) {
            _playerAnimator.GoToBackHand();
          }
          else {
            _playerAnimator.GoToFrontHand();
          }
      }


    }

    // Si el tiempo está por debajo de un umbral, mueve la pelota hasta
    // la nueva posición
    if (_timeout < moveTimeThreshold)
    {
      // Si la IA estaba esperando a que el player recogiera la bola
      // se establece un nuevo punto para que la recoja
      if (_aiState == AIState.moveCenter)
      {
        // Measured only in the x/y plane, since the conversion to Vector2 drops z.
        float smashDistance = Vector2.Distance(_hitPoint.transform.localPosition, _model.transform.localPosition);
        _hitPoint.Hide();

        if (smashDistance < MAX_DISTANCE) {

          if (!_finishMatch) {
            // This is a smash!
            _scoreSum += GetSmashScore(smashDistance);

            // Landing point is drawn on the player's half and mirrored to the opponent's half by
            // negating y; the return takes 1 second.
            Vector2 newPos = GetNewPosition();
            NextPoint(new Vector2(newPos.x, -newPos.y), 1f);
						_aiState = AIState.moveBall;
            AudioController.Play("Shared_RacketHit", _model.transform.position);
          }
          else {
            // The player's final scripted hit: a winner sends a quick 0.5 s return; a loser's ball
            // carries on three times its last displacement past the player.
            if (_lastPlayerAction) {
              _lastPlayerAction = false;
              if (HasWon()) {
                Vector2 newPos = GetNewPosition();
                NextPoint(new Vector2(newPos.x, -newPos.y), 0.5f);
                AudioController.Play("Shared_RacketHit", _model.transform.position);
              }
              else {
                Vector3 diff = (_currentPoint - _lastPoint);
                _lastPoint = _currentPoint;
                _currentPoint += diff * 3f;
                _timeout = _time;
              }
            }
            _aiState = AIState.idle;
            _opponentAnimator.GoTo(0, 0);
          }

        }
        else
        {
          if (_aiState != AIState.moveServe) {
            _allowSmash = false;

            // Miss: the ball keeps its direction for one more flight length, half a second slower,
            // while the opponent walks back to serve.
            Vector3 diff = (_currentPoint - _lastPoint);
            _lastPoint = _currentPoint;
            _currentPoint += diff;
            _time = _time + 0.5f;
            _timeout = _time;
            if (!_finishMatch) {
              _aiState = AIState.moveServe;
            }
            else {
              _aiState = AIState.idle;
              _opponentAnimator.GoTo(0, 0);
            }
          }
        }
      }
      else if (_aiState == AIState.moveBall)
      {
        // La IA ha llegado al punto, ajusta la animación
        // y establece un nuevo punto
        if (!_finishMatch) {
          // Picks the forehand when the ball is on the opponent's positive-x side.
          if (_ball.position.x > _opponent.transform.localPosition.x) {
            _opponentAnimator.GoToFrontHand();
          }
          else {
            _opponentAnimator.GoToBackHand();
          }
          // Each return shortens _scoreTime; for example, starting at 2 s, five returns of 0.15 s
          // each leave 1.25 s.
          NextPoint(GetNewPosition(), _scoreTime -= Random.Range(MinSpeedUp, MaxSpeedUp));
          _hitPoint.SetTimeOut(_timeout);
          _hitPoint.Show();
          AudioController.Play("Shared_RacketHit", _opponent.transform.position);
          _allowSmash = true;
          _aiState = AIState.moveCenter;
        }
        else if (_lastAIAction) {
          _lastAIAction = false;
          if (HasWon()) {
            // The winning player's final shot continues one more flight length past the opponent.
            Vector3 diff = (_currentPoint - _lastPoint);
            _lastPoint = _currentPoint;
            _currentPoint += diff;
            _timeout = _time;
          }
          else {
            if (_ball.position.x > _opponent.transform.localPosition.x) {
              _opponentAnimator.GoToFrontHand();
            }
            else {
              _opponentAnimator.GoToBackHand();
            }
            // A losing player faces one last fast opponent return; _allowSmash stays off so no
            // swing plays.
            NextPoint(GetNewPosition(), 0.5f);
            _hitPoint.SetTimeOut(_timeout);
            _hitPoint.Show();
            AudioController.Play("Shared_RacketHit", _opponent.transform.position);
            _allowSmash = false;
          }
          _aiState = AIState.idle;
          _opponentAnimator.GoTo(0, 0);
          StopOpponentWalk();
        }
      }
    }
  }

  float ComputePointWeight(Vector3 point) {
    if (Mathf.Abs(point.y) >= 8f) {
      return 2f;
    }
    else {
      return 2f + (1f - Mathf.Abs(point.y) / 8f) * 5f;
    }
  }

  /// <summary>
  /// Runs each frame after the clock has expired: it ends the game when the grace countdown runs
  /// out or the ball travels 2 units beyond the losing side, and it walks a winning player toward
  /// the ball.
  /// </summary>
  void UpdateEndOfMatch() {
    _timeLimit -= Time.deltaTime;

    if (_timeLimit <= 0f) {
      FinishGame();
    }

    if (HasWon()) {
      // The opponent's side has negative y, so a ball past it is lower in y.
      if (_ball.localPosition.y <= _opponent.transform.localPosition.y - 2f) {
        FinishGame();
      }
    }
    else {
      // The player's side has positive y, so a ball past the player is higher in y.
      if (_ball.localPosition.y >= _model.transform.localPosition.y + 2f) {
        FinishGame();
      }
    }

    switch (_aiState) {
      case AIState.moveCenter:
        if (HasWon()) {
          // Progress toward the ball measured against the flight time left when the finish began.
          float perc = (_endOfMatchTimer - _timeout) / _endOfMatchTimer; 
          _model.transform.localPosition = Vector3.Lerp(_lastPlayerPosition, _currentPoint, perc);
          // Reuses the opponent's speed limits; y delta is negated to match the player's GoTo
          // axes.
          Vector2 animVector = new Vector2(- (_currentPoint.y - _lastPlayerPosition.y) / _time,
                                                 (_currentPoint.x - _lastPlayerPosition.x) / _time);
          animVector = NormalizeIASpeed(animVector);
          _playerAnimator.GoTo(animVector.x, animVector.y);
          PlayPlayerWalk();
        }
        else {
          _playerAnimator.GoTo(0, 0);
          StopPlayerWalk();
        }
      break;
     
      default:
        _playerAnimator.GoTo(0, 0);
        StopPlayerWalk();
      break;
    }
  }

  /// <summary>
  /// Solicita un nuevo punto de llegada de la bola
  /// </summary>
  /// <param name="position">Posición del punto de llegada</param>
  /// <param name="time">Tiempo en llegar a dicho punto</param>
  private void NextPoint(Vector2 position, float time) {
    // The new flight starts where the marker currently is, so callers must place the marker at the
    // ball's start before calling.
    _lastPoint = _hitPoint.transform.localPosition;
    _currentPoint = position;
    // _time and _timeout are set together, so flight progress restarts at 0.
    _time = _timeout = time;
    _hitPoint.transform.localPosition = position;
  }

  /// <summary>
  /// Mueve al jugador
  /// </summary>
	private void CalculatePlayerMove() {
    if(_gameState == GameState.Play){
      // Calibrated tilt; y is negated so that tilting forward maps onto the court's y direction.
      Vector2 tilt = GetAccelerometer();
      tilt.y = -tilt.y;
      tilt.x = Mathf.Clamp(tilt.x, -0.25F, 0.25F);
      tilt.y = Mathf.Clamp(tilt.y, -0.25F, 0.25F);
     
      // Each axis is clamped to ±0.25 and then scaled to ±1.
      tilt *= 4;
      // Stops a push against a bound that is already reached (within 0.01), so the model does not
      // grind against the clamp below.
      if((tilt.x < -0.1F && _model.transform.localPosition.x <= _minPos.x + 0.01f) ||
         (tilt.x > 0.1F && _model.transform.localPosition.x >= _maxPos.x - 0.01f) )
        tilt.x = 0;
      if((tilt.y < -0.1F && _model.transform.localPosition.y <= _minPos.y + 0.01f) ||
         (tilt.y > 0.1F && _model.transform.localPosition.y >= _maxPos.y - 0.01f) )
        tilt.y = 0;
      
      // Dead zone: tilts under 0.1 after scaling are ignored.
      if(Mathf.Abs(tilt.x)<0.1F)
        tilt.x = 0;
      if(Mathf.Abs(tilt.y)<0.1F)
        tilt.y = 0;

      float moveX = 0f;
      // A tilt within 0.4 of the current speed counts as no change and gives no motion; for
      // example, at rest a tilt of 0.3 does not move the player, while a tilt of 0.5 held for 0.05
      // s gives moveX 0.5.
      if (Mathf.Abs(tilt.x - _model._movement.speed.x) <= moveSpeedThreshold) {
        _lastSpeedXTime = Time.time;
      }
      else if (Time.time - _lastSpeedXTime >= moveTimeThreshold) {
        moveX = tilt.x;
      }

      float moveY = 0f;
      if (Mathf.Abs(tilt.y - _model._movement.speed.y) <= moveSpeedThreshold) {
        _lastSpeedYTime = Time.time;
      }
      else if (Time.time - _lastSpeedYTime >= moveTimeThreshold) {
        moveY = tilt.y;
      }

      if (moveX != 0f || moveY != 0f) {
        PlayPlayerWalk();
      }
      else {
        StopPlayerWalk();
      }

      // Animation blend takes forward and sideways components, scaled slightly below 1.
      _playerAnimator.GoTo(-moveY * 0.8f, moveX * 0.95f);

      // Speed is four times the accepted tilt, so it stays within ±4 units per second on each
      // axis.
      _model._movement.speed = new Vector2(moveX, moveY) * 4;

      
      // Clamps the position produced by the previous frame's Move, and keeps z at zero.
      _model.transform.localPosition = new Vector3(
            Mathf.Clamp(_model.transform.localPosition.x, _minPos.x, _maxPos.x), 
            Mathf.Clamp(_model.transform.localPosition.y, _minPos.y, _maxPos.y),
            0);

      // Starting point for the automatic walk during the end of the match.
      _lastPlayerPosition = _model.transform.localPosition;
    }
	}

  /// <summary>
  /// Devuelve una nueva posición para asignar a la bola
  /// </summary>
  /// <returns>The new position.</returns>
  private Vector3 GetNewPosition(){
    // Draws from the player's bounds; callers negate y for shots aimed at the opponent.
    float rx, ry;
    // The first serve always only over the right hand of the opponent
    if (_isFirstServe) {
      _isFirstServe = false;
      // x range [2.1, 4.2] for the opening serve.
      rx = Random.Range(_maxPos.x/2, _maxPos.x);
      ry = Random.Range(_minPos.y, _maxPos.y);
    }
    else {
      rx = Random.Range(_minPos.x, _maxPos.x);
      ry = Random.Range(_minPos.y, _maxPos.y);
    }
    return new Vector3(rx, ry, 0);
  }
  
  private Vector2 GetRange(float player, float half, float min, float max) {
    Vector2 range;
    if(player > half) {
      range = new Vector2(min, player - 4f);
    }else{
      range = new Vector2(player + 4f, max);
    }
    
    return range;
  }
  
  /// <summary>
  /// Calibra el acelerómetro
  /// </summary>
	void CalibrateAccelerometer() {
    // Builds a rotation that maps (0,0,-1), the reading of a device lying flat face up, onto the
    // current resting reading; its inverse makes the held posture read as flat, so x and y measure
    // tilt away from it.
    _initialAcceleration = Input.acceleration;
    Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0, 0, -1), _initialAcceleration);
    _calibrationMatrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f)).inverse;
  }

  /// <summary>
  /// Obtiene la rotación del acelerómetro
  /// </summary>
  /// <returns></returns>
  Vector3 GetAccelerometer() {
    // Must follow CalibrateAccelerometer, which StartGame calls; before that the matrix is the
    // default value.
    return _calibrationMatrix.MultiplyVector(Input.acceleration);
  }
}
