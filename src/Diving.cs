using System;
using UnityEngine;
using DG.Tweening;
using DG;

/// <summary>
/// Minigame state: a jump, three timed swipe tricks, then a tilt-steered fall onto a target. The
/// score is swipe reaction times multiplied by landing accuracy.
/// </summary>
public class Diving : GameBase, IState
{
    [SerializeField]
    ParticleSystem _grassParticles;
    [SerializeField]
    FollowObject _followObject;

    #region Beats
    private const float SWAY_VARIATION_TIME = 0.5f;
    private const float SWAY_VALUE = 0.1f;
    private const float MAX_FALL_SPEED = -3.5f;

    private const float SWIPE_HIDE_TIME = 2f;
    private const float MAX_SWIPE_TIME = 3f;
    private const int NUM_SWIPES = 3;

    /// <summary>
    /// Seconds from the start of the countdown timer to the landing. The target's timeout is this
    /// minus the time already spent on _timeCounter.
    /// </summary>
    private const float TIME_TO_TARGET = 11.18334f;
    private const float ANIM_SPEED = 2f;
    /// <summary>
    /// Delay in seconds before the next arrow after a correct swipe, so that the trick animation
    /// can play before the next prompt.
    /// </summary>
    private const float ANIM_TIME = 1.2335f;
    #endregion

    #region SCORE
    /// <summary>
    /// One reaction time per swipe, each 0 to SWIPE_HIDE_TIME. A miss stores the full
    /// SWIPE_HIDE_TIME and adds nothing to the score.
    /// </summary>
    private float[] _swipeReactionTimes;
    private float _entryAccuracy;
    #endregion

    private Direction _currentGesture;
    private int _swipeCount;
    private Vector3 animationOffset = Vector3.zero;

    private Vector3 _cameraBlendStartPos;
    private Vector3 _cameraBlendStartRot;

    private Vector3 _cameraInitialPos = new Vector3(0.0f, 4.5f, -1.5f);
    private Vector3 _cameraInitialRot = new Vector3(60.0f, 0.0f, 0.0f);

    private Vector3 _cameraJumpPos = new Vector3(2.139f, 1.8f, 1.45f);
    private Vector3 _cameraJumpRot = new Vector3(50.0f, -60.0f, 0.0f);

    private Vector3 _cameraWaterPos = new Vector3(0f, -22.5f, 0f);
    private Vector3 _cameraWaterRot = new Vector3(90f, 360f, 0f);

    private Vector3 _cameraFinalPos = new Vector3(1.05f, -1.21f, 4.05f);
    private Vector3 _cameraFinalRot = new Vector3(0.0f, 240.0f, 0.0f);

    #region Accelerometer Calibration
    private Vector3 _initialAcceleration = Vector3.zero;

    private Matrix4x4 _calibrationMatrix;
    #endregion

    #region Random sway
    private float _Xoffset = 0;
    private float _Yoffset = 0;
    private float _lastSwayTime;
    /// <summary>
    /// Half-width of the square the player and the target are kept in on x and z.
    /// </summary>
    private float _movementRange = 2f;
    #endregion

    [SerializeField]
    Transform _environment;

    [SerializeField]
    public AnimationCurve _cameraTime;

    [SerializeField]
    Swipe _swipeHud;

    Gyro _tiltGesture;

    #region Time
    private float _timeCounter = 0;
    #endregion

    ResultTextHUD _resultHUD;

    TKSwipeRecognizer _swipeRecognizer;

    #region Time Taps
    private float _swipeTime;
    private float _nextSwipeTime;

    private float _hideTime;
    #endregion

    /// <summary>
    /// Cached score. Zero or below means it is not computed yet, so GetScore computes it again
    /// until it turns positive.
    /// </summary>
    float _score = 0f;

    [SerializeField]
    TargetIndicator _hitPoint;

    [SerializeField]
    ParticleSystem _splashParticles;

    /*
     * STATES!!!!!!!!!!!!
     */
    DivingState _jumpState;
    private enum DivingState
    {
        none,
        jumping,
        trickjump,
        lastFall,
        finishing,
        enteringWater,
        movingCamera
    }


    float _jumpTime;


    public override string GetName()
    {
        return LM.game.diving.title;
    }

    public override string GetTutorial()
    {
        return LM.game.diving.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.diving.tip;
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] {
            typeof (SwipeSequenceTutorialHUD),
            typeof (TiltTutorialHUD),
            typeof (TargetTutorialHUD)
        };
    }

    protected override float AnimationTimeout
    {
        get
        {
            return 4.0f;
        }
    }

    private DivingGameController _divingController;

    #region Accelerometer basic methods
    /**
     * Calibre para que el teléfono quede perfecto, sin importar la inclinación en el momento 
     * que empieza -> Hay que probarlos en diferentes modelos de teléfonos para verificar que la calibración funcione
     * 
     * Se guarda la matrix de calibración para ser usada en el cálculo del movimiento.
     */

    void CalibrateAccelerometer()
    {
        _initialAcceleration = Input.acceleration;

        // Rotation that takes the device's "flat, face up" gravity (0,0,-1) to the gravity read at
        // start. The inverse of it treats the starting tilt as neutral.
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), _initialAcceleration);

        //Create a matrix that has the planes orientation and then get the inverse.
        var matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f));

        _calibrationMatrix = matrix.inverse;
    }

    /**
     * Utiliza la matrix de calibración para obtener el vector de aceleración.
     */
    Vector3 GetAccelerometer()
    {
        // With the calibration applied, holding the phone as it was at StartGame reads as roughly
        // (0,0,-1), with no sideways tilt.
        return _calibrationMatrix.MultiplyVector (Input.acceleration);
    }
    #endregion

    #region Tittles
    protected override void UpdateUI()
    {
        base.UpdateUI();

        _timeCounter += Time.deltaTime;
    }
    #endregion

    #region States

    public override void InitState()
    {
        base.InitState();
        _jumpTime = 0;
        // _swipeTime and _hideTime must start at 0. Both are used as "no prompt yet" guards in the
        // trickjump state.
        _timeCounter = _swipeTime = _hideTime = 0f;
        _swipeCount = 0;
        _entryAccuracy = _Xoffset = _Yoffset = _lastSwayTime = 0f;
        _score = 0;

        animationOffset = Vector3.zero;
        _nextSwipeTime = 0f;

        GM.LoadEnviroment(Enviroments.Rainforest, _environment);
        AudioController.Play("UI_AmbianceLoop_River").FadeIn(0.5f);

        // Sized for NUM_SWIPES. HideSwipe indexes this by _swipeCount, so more hides than its
        // length would throw.
        _swipeReactionTimes = new float[NUM_SWIPES];

        _swipeHud = UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
        _swipeHud.SetTimeout(SWIPE_HIDE_TIME);

        _tiltGesture = UI.GetHUD<GesturesHUD>().GetGesture<Gyro>();

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();
        _resultHUD.SetTimeOut(0.35f, 0.5f, 0.5f);

        GestureInit();
        
        _divingController = new DivingGameController();
        _divingController.Initialize (_model.Avatar);

        _hitPoint.Hide();
        _splashParticles.Stop();

        CountDown();
    }

    public override void FinishState()
    {
        base.FinishState();
        _followObject.AxisToFollow = Vector3.zero;
        _divingController = null;
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            switch (_jumpState)
            {
            /**
             * Init a jump, se usan las animaciones del AnimLink para saber en qué Frame se instancio la animación, y poder escalar la posición inicial al cambiar de
             * animaciones
             */
                case  DivingState.jumping:
                    AnimatorStateInfo state = _divingController.GetCurrentState();
                    
                    // Leaves the jump only after the Jump clip has played past its end
                    // (normalizedTime > 1). Until then the camera follows that same clip's
                    // progress.
                    if (state.shortNameHash == _divingController.states[(int)DivingGameController.States.Jump] && state.normalizedTime > 1.0f)
                    {
                        // Landing coordinates and target placement are measured relative to this
                        // offset. The +0.2 y and +0.3 z shift the reference point off the avatar's
                        // root.
                        animationOffset = _model.Avatar.transform.localPosition;
                        animationOffset.y += 0.2f;
                        animationOffset.z += 0.3f;

                        _jumpState = DivingState.trickjump;
                        _model._movement.speed.y = MAX_FALL_SPEED;

                        ShowSwipe();

                        _followObject.SetPositions();
                        _followObject.AxisToFollow = new Vector3(0f , 1f, 0f);
                    }
                    else
                    {
                        _cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraInitialRot, _cameraJumpRot, _cameraTime.Evaluate(state.normalizedTime));
                        _cameraModel.transform.localPosition = Vector3.Lerp(_cameraInitialPos, _cameraJumpPos, _cameraTime.Evaluate(state.normalizedTime));
                    }
                    
                    break;

            /**
             * Estado de Swipe, se muestran las flechas y se recibe si atinaron o no a las mismas. Una vez que atina o no a la flecha, se ejecuta una animación y a la vez índica
             * la próxima flecha. 
             * 
             * Se hace una comparación entre el tiempo en que se muestra / atina a la flecha para poder ver el accuracy entre played y playable
             */
                case DivingState.trickjump:
                    if (_swipeRecognizer.enabled)
                    {
                        // Auto-miss once an arrow has been shown for SWIPE_HIDE_TIME. _hideTime >
                        // 0 skips it after HideSwipe has reset the time to 0.
                        if (Time.time - _hideTime > SWIPE_HIDE_TIME && _hideTime > 0.0f)
                        {
                            HideSwipe(false);
                        }
                    }
                    else if ((Time.time - _swipeTime > _nextSwipeTime) && _swipeCount < NUM_SWIPES && _swipeTime > 0.0f)
                    {
                        ShowSwipe();
                    }

                    // Same wait as before the next arrow, but once all three swipes are used it
                    // moves on to the fall.
                    if ((Time.time - _swipeTime > _nextSwipeTime) && _swipeCount >= NUM_SWIPES && _swipeTime > 0.0f)
                    {
                        /*
                         * Acomoda todo para ir a la caída de flecha
                         */
                        _tiltGesture.Init();

                        _jumpState = DivingState.lastFall;
                        _hitPoint.SetTimeOut(TIME_TO_TARGET - _timeCounter);
                        _hitPoint.Show();
                        // Target is placed at random within ±_movementRange on x and z, shifted by
                        // the jump offset. The player is clamped to the same range, so it is
                        // reachable only up to that offset.
                        _hitPoint.transform.localPosition = new Vector3(UnityEngine.Random.Range(-_movementRange, _movementRange) + animationOffset.x,
                            _hitPoint.transform.localPosition.y,
                            UnityEngine.Random.Range(-_movementRange, _movementRange) + animationOffset.z);

                        // Camera pose is saved so that the first 0.5 s of lastFall can blend from
                        // it to the water view.
                        _cameraBlendStartRot = _cameraModel.transform.localEulerAngles;
                        _cameraBlendStartPos = _cameraModel.transform.localPosition;

                        _jumpTime = Time.time;
                        _followObject.AxisToFollow = new Vector3(0f, 0f, 0f);

                        _cameraWaterPos.y = _model.transform.localPosition.y + 3.7f;
                        _cameraWaterPos.z = animationOffset.z;
                    }

                    break;

            /**
             * Caída final, abajo el movimiento es una simple interpolación del movimiento lineal del player al punto de caída
             * Esto lo hicimos para evitar el problema del 20 % del skeletal animation que hacía que el punto de caída jammeara al animaion, generándole problemas a la cámara
             * y al remado del objeto.
             * 
             * Se calcula entonces el movimiento hasta que el pato (player object) esté dentro del punto de caída
             */
                case DivingState.lastFall:
                    float difference = Time.time - _jumpTime;

                    // 0.5 s blend: difference*2 maps it to 0..1 on the curve. After that, the
                    // _jumpTime > 0 check lets follow be switched on once only.
                    if (difference < 0.5f)
                    {
                        _cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraBlendStartRot, _cameraWaterRot, _cameraTime.Evaluate(difference * 2));
                        _cameraModel.transform.localPosition = Vector3.Lerp(_cameraBlendStartPos, _cameraWaterPos, _cameraTime.Evaluate(difference * 2));
                    }
                    else if (_jumpTime > 0f)
                    {
                        _followObject.SetPositions();
                        _followObject.AxisToFollow = new Vector3(0f, 1f, 0f);

                        _jumpTime = 0f;
                    }

                    CalculatePlayerMove();

                    // Landing happens when the model drops to the target height, corrected by the
                    // same y offset.
                    if (_model.transform.position.y <= _hitPoint.transform.position.y - animationOffset.y)
                    {
                        _model._movement.speed = Vector3.zero;
                        _jumpState = DivingState.finishing;
                        Vector3 headPos = _model.Avatar.GetBone(Bones.Head).position;
                        _splashParticles.transform.position = new Vector3(headPos.x, _splashParticles.transform.position.y, headPos.z);
                        _splashParticles.Play();

                        /**
                         * Calcula el accuracy de la caída, comparando la posición del hittPoint con la posición del player en el momento en que termina la caída
                         */
                        Vector2 hit = new Vector2(_hitPoint.transform.localPosition.x - animationOffset.x, _hitPoint.transform.localPosition.z - animationOffset.z);
                        // Worked example: a horizontal miss of 1.2 gives 100-(1.2-0.2)*36.5 =
                        // 63.5. A miss of 0.2 or less clamps to 100, and about 2.66 or more clamps
                        // to 5.
                        Vector2 miss = new Vector2(Mathf.Abs(hit.x - _model.transform.localPosition.x), Mathf.Abs(hit.y - _model.transform.localPosition.z));
                        _entryAccuracy = Mathf.Clamp(100 - (miss.magnitude - 0.2f) * 36.5f, 5.0f, 100.0f);

                        _tiltGesture.Finish();
                    }
                    break;

            /**
             * Final del game state
             */
                case DivingState.finishing:
                    _followObject.AxisToFollow = Vector3.zero;

                    // Runs once: FinishGame moves the game out of Play, and the state moves on to
                    // enteringWater.
                    if (GetScore() <= WIN_TRESHOLD){
						_divingController.GoToLose();
                    }else{
                        _divingController.GoToWin();
                    }

                    _cameraModel.transform.localPosition = new Vector3(_model.transform.localPosition.x, -34.6f, _model.transform.localPosition.z + 5f);
                    _cameraBlendStartPos = _cameraModel.transform.localPosition;

                    _cameraModel.transform.localEulerAngles = new Vector3(0, 180f, 0);
                    _cameraBlendStartRot = _cameraModel.transform.localEulerAngles;

                    AudioController.Play("Shared_WaterSplash");

					_hitPoint.gameObject.SetActive (false);

                    FinishGame();
                    _jumpState = DivingState.enteringWater;
                    break;
            }
        }
        else if (_gameState == GameState.Finish)
        {
            switch(_jumpState)
            {
            /**
             * Comienzo de la animación de entrada en el agua, se pone la cámara en 0.50 del clip de animación (_cameraTime lo guarda en el propio clip especificado).
             * Esto asegura a que no se pasee en otro frame, pero a la vez se asegura que no se skipee la 
             * transición
             */
                case DivingState.enteringWater:
                    AnimatorStateInfo state = _divingController.GetCurrentState();

                    // Waits until WaterEntry is truly playing (10% in), so that the jump to 0.5
                    // below isn't lost to a blend from the previous state.
                    if (state.shortNameHash == _divingController.states[(int)DivingGameController.States.WaterEntry] && state.normalizedTime >= 0.1f)
                    {
                        _divingController.SetAnimStateTime (0.5f);

                        _jumpState = DivingState.movingCamera;
                        
                        _jumpTime = Time.time;
                        _cameraFinalPos = new Vector3(_model.transform.localPosition.x + 1.05f, _model.transform.localPosition.y - 1.21f, _model.transform.localPosition.z + 4.05f);
                    }
                    break;

            /**
             * Transición de cámara para reubicar en el agua, por un segundo, para hacer que cuando termina la animación de caída,
             * se dispongan los elementos de UI para evitar fuerte rompimiento de la inmersión. De otra forma la cámara se quedaba en la misma posición que la previa entrada al agua
             * 
             * Utiliza el sistema de interpolación mientras que utiliza el frame en que reestablece la cámara para continuar el movimiento de la animación en vez de sólo un movimiento lerp
             */
                case DivingState.movingCamera:
                    AnimatorStateInfo state2 = _divingController.GetCurrentState();

                    if (state2.shortNameHash == _divingController.states[(int)DivingGameController.States.WaterEntry])
                    {
                        // Maps the clip's second half (0.5..1) to a 0..1 camera blend, so the move
                        // ends as the clip ends. Once the animator leaves WaterEntry, the camera
                        // snaps to the final pose.
                        float time = Mathf.Clamp((state2.normalizedTime - 0.5f) * 2, 0f, 1f);
                        _cameraModel.transform.localPosition = Vector3.Lerp(_cameraBlendStartPos, _cameraFinalPos, time);
                        _cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraBlendStartRot, _cameraFinalRot, time);
                    }
                    else
                    {
                        _cameraModel.transform.localPosition = _cameraFinalPos;
                        _cameraModel.transform.localEulerAngles = _cameraFinalRot;
                    }

                    break;
            }
        }

        return base.UpdateState();
    }
    #endregion

    /**
     * Lo que hace es mostrar las flechas (Random para cada estado del Swipe), resetea la recognizer y se le paga el tiempo del tap. Este tiempo es necesario para calcular el accuracy del reaction time del siguiente tap a hacer
     */
    private void ShowSwipe()
    {
        // Default wait before the next arrow if no swipe arrives. It is overwritten in OnSwipe.
        _nextSwipeTime = MAX_SWIPE_TIME;
        _swipeRecognizer.enabled = true;
        // Random 0..3 over the four Direction values, which OnSwipe compares with the swipe
        // direction.
        _currentGesture = (Direction)UnityEngine.Random.Range(0, 4);
        _swipeHud.Show(_currentGesture);
        _swipeTime = Time.time;
        _hideTime = Time.time;
    }

    /**
     * Se lo llama una vez que termina el conteo. Se lo usa para inicializar el acelerómetro, dar inicio a las animaciones de la panza y poner los estados
     */
    protected override void StartGame()
    {
        base.StartGame();

        CalibrateAccelerometer();
        _divingController.GoToJump();
        // Grass burst is delayed 0.7 s so that it lines up with the jump animation.
        DOVirtual.DelayedCall(0.7f, StartJumpGrassParticles, false);

        _jumpTime = Time.time;
        _jumpState = DivingState.jumping;
    }

    protected override void FinishGame()
    {
        base.FinishGame();
    }

    /**
     * Toma el score en premisa del accuracy de los taps, ponderado por Playable / PLayed
     */
    public override float GetScore()
    {
        if (_score <= 0f)
        {
            float accuracy = 0f;

            // Each swipe adds SWIPE_HIDE_TIME minus its reaction time. Example: 0.4, 1.0 and a
            // miss give 1.6+1.0+0 = 2.6, times accuracy 63.5 times 2.65 ≈ 437.5.
            for (int i = 0; i < _swipeReactionTimes.Length; i++)
            {
                accuracy += Mathf.Clamp(SWIPE_HIDE_TIME - _swipeReactionTimes[i], 0, SWIPE_HIDE_TIME);
            }

            _score = accuracy * _entryAccuracy * 2.65f;
        }

        return _score;
    }

#region USER INPUT

    /**
     * Inicialización del Recognizer para el SWipe
     */
    protected void GestureInit()
    {
        // Recognizer stays disabled except while an arrow is shown. That way swipes between
        // prompts are ignored.
        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.All, 0.5f, 2);
        _swipeRecognizer.gestureRecognizedEvent += OnSwipe;
        _swipeRecognizer.enabled = false;
        TouchKit.addGestureRecognizer(_swipeRecognizer);
    }
    #endregion

    void StartJumpGrassParticles()
    {
        _grassParticles.Emit(20);
    }

    /*
     * Esconde las flechas, ya fuera para ir a la siguiente flecha o para mostrar perdida
     */
    private void HideSwipe(bool isCorrect)
    {
        // Reaction time is measured from when the arrow appeared. Within a quarter of
        // SWIPE_HIDE_TIME (0.5 s) it is Perfect, otherwise Good.
        float delta = Mathf.Clamp(Time.time - _hideTime, 0, SWIPE_HIDE_TIME);

        if (isCorrect && delta < SWIPE_HIDE_TIME)
        {
            if (delta <= SWIPE_HIDE_TIME / 4)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
            }
            else
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
            }
        }
        else
        {
            // Wrong swipes and timeouts both record the full time, which scores zero for that
            // swipe.
            delta = SWIPE_HIDE_TIME;
            _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
        }

        _swipeReactionTimes[_swipeCount] = delta;
        _swipeRecognizer.enabled = false;
        _swipeHud.Hide(isCorrect);
        _hideTime = 0f;
        _swipeCount++;
    }

    /**
     * El sistema de Diving solamente evalua si el tap es correcto. Esto se debe a que hay tres animaciones de trick jump y en caso de playar varios cliqueos al mismo tiempo, el animcontroller,
     * trata de interpolar y salirse considerablemente de la cámara (porque las animaciones no son nada lineales)
     */
    void OnSwipe(TKSwipeRecognizer swipe)
    {
        bool isCorrectAnswer = false;

        switch (swipe.completedSwipeDirection)
        {
            case TKSwipeDirection.Up:
                if (_currentGesture == Direction.Up)
                {
                    isCorrectAnswer = true;
                }
                break;

            case TKSwipeDirection.Down:
                if (_currentGesture == Direction.Down)
                {
                    isCorrectAnswer = true;
                }
                break;

            case TKSwipeDirection.Left:
                if (_currentGesture == Direction.Left)
                {
                    isCorrectAnswer = true;
                }
                break;

            case TKSwipeDirection.Right:
                if (_currentGesture == Direction.Right)
                {
                    isCorrectAnswer = true;
                }
                break;
        }

        if (isCorrectAnswer)
        {
            // Advances the trick animation only on a correct swipe, so misses leave the avatar in
            // its current trick.
            _divingController.GoToNextState();
            _nextSwipeTime = ANIM_TIME;
        }
        else
        {
            // After a wrong swipe, the remaining time of the 3 s window is capped at 0.75 s before
            // the next arrow.
            _nextSwipeTime = Mathf.Clamp(MAX_SWIPE_TIME - (Time.time - _swipeTime), 0, 0.75f);
        }

        // Marks the swipe moment, which the trickjump state measures _nextSwipeTime against.
        _swipeTime = Time.time;

        HideSwipe(isCorrectAnswer);
    }

    private void CalculatePlayerMove()
    {
        if (_gameState == GameState.Play)
        {
            Vector2 acc = GetAccelerometer();

            // Tilt past ±0.25 is ignored. After ×4, steering speed is at most ±1 per axis before
            // sway.
            acc.x = Mathf.Clamp(acc.x, -0.25f, 0.25f);
            acc.y = Mathf.Clamp(acc.y, -0.25f, 0.25f);
            
            /*
             * Se ajustó la sensibilidad para que el movimiento de 0.25 de aceleración, dé más o menos el movimiento máximo de la nave, como en otros mini guegos
             */
            acc *= 4f;


            // Random para el movemis
            CalculateSway();

            _model._movement.speed.x = acc.x + _Xoffset;
            _model._movement.speed.z = acc.y + _Yoffset;

            // Keeps the player inside the same ±_movementRange square the target is drawn in.
            _model.transform.localPosition = new Vector3(
                Mathf.Clamp(_model.transform.localPosition.x, -_movementRange, _movementRange),
                _model.transform.localPosition.y,
                Mathf.Clamp(_model.transform.localPosition.z, -_movementRange, _movementRange));
        }
    }

    /*
     * Movimiento de sway, calcula un movimiento en +- 0.10 para causar caídas diferentes cada vez que se lo hace
     * 
     * Se resetea en un tiempo aleatorio para evitar que vaya ala izquierda durante el tiempo entero
     * 
     */
    private void CalculateSway()
    {
        if (Time.time - _lastSwayTime > SWAY_VARIATION_TIME)
        {
            int division = 1;
            // Each 0.5 s adds ±0.1 to the drift. The clamp limits only each step, so the offsets
            // can grow as a random walk.
            _Xoffset += Mathf.Clamp(UnityEngine.Random.Range(-(SWAY_VALUE / division), SWAY_VALUE / division), -0.2f, 0.2f);
            _Yoffset += Mathf.Clamp(UnityEngine.Random.Range(-(SWAY_VALUE / division), SWAY_VALUE / division), -0.2f, 0.2f);

            _lastSwayTime = Time.time;
        }
    }
}
