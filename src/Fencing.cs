/*
 * Runs a timed fencing minigame in which a computer opponent keeps picking a random high, middle
 * or low attack, and the player must answer with the matching swipe (up, right or down) before a
 * timeout. Each frame, UpdateState drives two small state machines. UpdateOpponent cycles Idle,
 * PrepareAttack and Attack, and UpdatePlayer returns Counter and Block to Idle after their
 * durations. Swipe callbacks funnel into OnTap, which scores the reply and switches both machines.
 * SetOpponentState and SetPlayerState share _currentAttack and reset their own timers, so every
 * transition goes through them. InitState prepares the scene and starts the countdown, StartGame
 * arms the recognizers and the clock, and FinishGame disarms them and reports whether every attack
 * was countered.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Fencing : GameBase
{
    /// <summary>
    /// The member order matters because SetOpponentState casts Random.Range(0, 3) into this enum,
    /// so 0, 1 and 2 map to High, Middle and Low; adding a member would not make it drawable.
    /// </summary>
    public enum Attack
    {
        High, 
        Middle, 
        Low
    };
    /// <summary>
    /// UpdatePlayer has no case for Idle or Fail. A failed player stays in Fail, with OnTap
    /// ignoring input, until the attack times out in UpdateOpponent, which resets both sides to
    /// Idle.
    /// </summary>
    private enum PlayerState 
    {
        Idle,
        Block,
        Counter,
        Fail
    }
    /// <summary>
    /// UpdateOpponent has no case for Block or Countered, so the opponent stays in them until
    /// UpdatePlayer returns both sides to Idle once the block or counter duration has passed.
    /// </summary>
    private enum OpponentState
    {
        PrepareAttack,
        Block,
        Attack,
        Countered,
        Idle
    }

    /// <summary>
    /// Raised from FinishGame with _allCountered; being static, handlers subscribe without a
    /// reference to the game instance.
    /// </summary>
    public static event Action<bool> PrecissionResult;
    protected void OnPrecissionResult(bool value)
    {
        if (PrecissionResult != null)
        {
            PrecissionResult(value);
        }
    }

    /// <summary>
    /// Zero means PrepareAttack lasts one frame: the timer is reset on entry, gains deltaTime, and
    /// the next UpdateOpponent sees it at or above zero and switches to Attack.
    /// </summary>
    private const float PREPARE_ATTACK_TIME = 0f;
    /// <summary>
    /// Reply window for each attack; OnTap counts a reply in its first half (more than 0.7 s left)
    /// as a counter and a reply in the second half as a block.
    /// </summary>
    private const float ATTACK_TIME = 1.4f;
    private const float BLOCK_TIME = 0.5f;
    private const float COUNTER_TIME = 1f;
    /// <summary>
    /// The round ends only after this runs out, the opponent is back in Idle, and END_TIME more
    /// seconds have passed.
    /// </summary>
    private const float GAME_TIME = 15f;
    private const float IDLE_TIME = 1.2f;
    private const float END_TIME = 1f;

    private TKSwipeRecognizer _highSwipe;
    private TKSwipeRecognizer _midSwipe;
    private TKSwipeRecognizer _lowSwipe;
    private OpponentState _opponentState;
    private PlayerState _playerState;
    private Attack _currentAttack;

    private FencingButtonsHUD _fencingButtonsHUD;
    private Swipe _swipeHud;
    private ResultTextHUD _resultHUD;

    // Private needed variables.
    private float _time;
    private float _playerTimer;
    private float _opponentTimer;
    /// <summary>
    /// Counts down from ATTACK_TIME while the opponent is attacking; OnTap reads it to choose
    /// counter or block and to scale the score.
    /// </summary>
    private float _timeOut;
    /// <summary>
    /// Accumulates only while the clock is spent and the opponent is idle, and it is reset only in
    /// InitState.
    /// </summary>
    private float _endTimer;
    private float _score;
    /// <summary>
    /// Starts true and is cleared by any miss, wrong swipe or late block, so it ends true only if
    /// every attack was countered.
    /// </summary>
    private bool _allCountered;

    private FencingAnimatorController _playerAnimator;
    private FencingAnimatorController _opponentAnimator;

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private PlayerModel _opponent;

    [SerializeField]
    private Vector3 _cameraPosition0;

    [SerializeField]
    private Vector3 _cameraPosition1;

    [SerializeField]
    private Vector3 _cameraRotation0;

    [SerializeField]
    private Vector3 _cameraRotation1;

    [SerializeField]
    private Transform[] _headGear;

    [SerializeField]
    private Transform[] _handGear;

    [SerializeField]
    private Vector3 _helmetPosition;

    [SerializeField]
    private Vector3 _swordPosition = Vector3.zero;

    [SerializeField]
    private Vector3 _swordRotation = Vector3.zero;

    public override string GetName()
    {
        return LM.game.fencing.title;
    }

    public override string GetTutorial()
    {
        return LM.game.fencing.tutorial;
    }
    public override string GetTip()
    {
        return LM.game.fencing.tip;
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] {
            typeof(SwipeSequenceTutorialHUD)
        };
    }

    /// <summary>
    /// Sets up the round before play. _allCountered is set ahead of the base call, and the gesture
    /// recognizers are created disabled, so swipes during the countdown do nothing until StartGame
    /// enables them.
    /// </summary>
    public override void InitState()
    {
        // Set to keep score of 'precission' ability
        _allCountered = true;

        // Base call
        base.InitState();

        // Load enviroment
        GM.LoadEnviroment(Enviroments.Fencing, _environment);

        // Start ambience sound
        AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);

        // Init timers and score.
        _time = 0f;
        _playerTimer = 0f;
        _opponentTimer = 0f;
        _timeOut = 0f;
        _score = 0f;
        _endTimer = 0f;

        // Find those children be fast!
        _fencingButtonsHUD = UI.GetHUD<FencingButtonsHUD>();
        _swipeHud = UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        // The result HUD is initialized and then hidden, so nothing shows until the first
        // ShowResult.
        _resultHUD.Hide();

        // Setup gesture recognizers and prepare Avatars
        SetupGestureRecognizers();
        SetupAvatars();

        // Camera orientation initialize
        _cameraModel.transform.localPosition = _cameraPosition0;
        _cameraModel.transform.localRotation = Quaternion.Euler(_cameraRotation0);

        // Initialize animator
        _playerAnimator = new FencingAnimatorController();
        _opponentAnimator = new FencingAnimatorController();
        _playerAnimator.Initialize(_model.Avatar);
        _opponentAnimator.Initialize(_opponent.Avatar);
        _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Idle);
        _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Idle);

        // Initialize the states
        _cameraModel.transform.DOLocalMove(_cameraPosition1, 1f);
        _cameraModel.transform.DOLocalRotate(_cameraRotation1, 1f);
        SetPlayerState(PlayerState.Idle);
        SetOpponentState(OpponentState.Idle);

        // Begin the gameplay.
        CountDown();
    }

    /// <summary>
    /// Only in Play state: the opponent updates before the player each frame. Once the clock
    /// reaches zero, the game waits for the opponent to be Idle so that an attack in progress
    /// resolves first. It then forces both sides to Idle every frame, which resets the opponent
    /// timer so no new attack can start, and it calls FinishGame after END_TIME seconds.
    /// </summary>
    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            // Update the opponent (a state machine)
            UpdateOpponent();

            // Update the player (another state machine)
            UpdatePlayer();

            // Time will go down until game-ends.
            _time -= Time.deltaTime;
            if (_time <= 0f && _opponentState == OpponentState.Idle)
            {
                SetPlayerState(PlayerState.Idle);
                SetOpponentState(OpponentState.Idle);
                _endTimer += Time.deltaTime;
                if (_endTimer > END_TIME)
                {
                    FinishGame();
                }
            }
        }

        return base.UpdateState();
    }

    /// <summary>
    /// SetupAvatars attached the gear to avatar bones, so the four gear transforms are re-parented
    /// to this object before the base teardown. Indices 0 and 1 are used, so both arrays need at
    /// least two entries.
    /// </summary>
    public override void FinishState()
    {
        var parent = transform;
        _handGear[0].SetParent(parent);
        _handGear[1].SetParent(parent);
        _headGear[0].SetParent(parent);
        _headGear[1].SetParent(parent);
        _fencingButtonsHUD.Hide();
        _resultHUD.Hide();
        base.FinishState();
    }

    public override float GetScore()
    {
        return _score;
    }

    /// <summary>
    /// Swipe input is shut off before the win or loss animations. The result compares the score
    /// with the base class's WIN_TRESHOLD.
    /// </summary>
    protected override void FinishGame()
    {
        _swipeHud.Hide();
        _highSwipe.enabled = false;
        _midSwipe.enabled = false;
        _lowSwipe.enabled = false;
        if (_score < WIN_TRESHOLD)
        {
            _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Loose);
            _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Win);
        }
        else
        {
            _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Win);
            _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Loose);
        }
        OnPrecissionResult(_allCountered);
        base.FinishGame();
    }

    /// <summary>
    /// Re-entering Idle resets both state timers, so the opponent's first attack comes IDLE_TIME
    /// after play begins.
    /// </summary>
    protected override void StartGame()
    {
        SetOpponentState(OpponentState.Idle);
        SetPlayerState(PlayerState.Idle);
        _time = GAME_TIME;
        _highSwipe.enabled = true;
        _midSwipe.enabled = true;
        _lowSwipe.enabled = true;
        base.StartGame();
    }

    /// <summary>
    /// Index 0 of each gear array goes on the player's avatar and index 1 on the opponent's. The
    /// player's helmet is shown and attached only when the player avatar is male, while the
    /// opponent always gets one.
    /// </summary>
    private void SetupAvatars()
    {
        //0 for male, 1 for female
        GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);
        if (_model.Avatar.Gender == Gender.Male)
        {
            _headGear[0].gameObject.SetActive(true);
            
            _model.Avatar.Attach(_headGear[0], Bones.Head);
            _headGear[0].localPosition = _helmetPosition;
            _headGear[0].localRotation = Quaternion.identity;
        }
        else
        {
            _headGear[0].gameObject.SetActive(false);
        }
            
        // Local position and rotation are set after Attach, so they are relative to the bone the
        // gear now hangs from.
        _opponent.Avatar.Attach(_headGear[1], Bones.Head);

        _model.Avatar.Attach(_handGear[0], Bones.RightHand);
        _opponent.Avatar.Attach(_handGear[1], Bones.RightHand);
        _headGear[1].localPosition = _helmetPosition;
        _headGear[1].localRotation = Quaternion.identity;

        _handGear[0].localPosition = _swordPosition;
        _handGear[1].localPosition = _swordPosition;

        _handGear[0].localRotation = Quaternion.Euler(_swordRotation);
        _handGear[1].localRotation = Quaternion.Euler(_swordRotation);
    }

    /// <summary>
    /// Up, right and down swipes stand for high, middle and low. Each recognizer is registered with
    /// TouchKit and then disabled, and StartGame enables them.
    /// </summary>
    private void SetupGestureRecognizers()
    {
        _highSwipe = new TKSwipeRecognizer(TKSwipeDirection.Up, 0.5f, 1.5f);
        _midSwipe = new TKSwipeRecognizer(TKSwipeDirection.Right, 0.5f, 1.5f);
        _lowSwipe = new TKSwipeRecognizer(TKSwipeDirection.Down, 0.5f, 1.5f);

        _highSwipe.gestureRecognizedEvent += OnSwipeHigh;
        _midSwipe.gestureRecognizedEvent += OnSwipeMid;
        _lowSwipe.gestureRecognizedEvent += OnSwipeLow;

        TouchKit.addGestureRecognizer(_highSwipe);
        TouchKit.addGestureRecognizer(_midSwipe);
        TouchKit.addGestureRecognizer(_lowSwipe);

        _highSwipe.enabled = false;
        _midSwipe.enabled = false;
        _lowSwipe.enabled = false;
    }

    /// <summary>
    /// The timer is advanced after the switch. A transition made inside it therefore starts the new
    /// state with one frame of time already counted.
    /// </summary>
    private void UpdateOpponent()
    {
        // Update the player opponent state-machine (the opponent is the machine)
        switch (_opponentState)
        {
            case OpponentState.PrepareAttack:
                if (_opponentTimer >= PREPARE_ATTACK_TIME)
                {
                    SetOpponentState(OpponentState.Attack);
                }
                break;

            case OpponentState.Attack:
                // The check runs before the decrement, so the miss is registered on the frame
                // after _timeOut crosses zero. If OnTap has already moved the opponent out of
                // Attack, this never runs.
                if (_timeOut <= 0f)
                {
                    _allCountered = false;
                    _resultHUD.ShowResult(ResultTextHUD.Result.Miss);
                    SetOpponentState(OpponentState.Idle);
                    SetPlayerState(PlayerState.Idle);
                }
                _timeOut -= Time.deltaTime;
                break;

            case OpponentState.Idle:
                if (_opponentTimer >= IDLE_TIME)
                {
                    SetOpponentState(OpponentState.PrepareAttack);
                }
                break;
        }
        _opponentTimer += Time.deltaTime;
    }
    /// <summary>
    /// Counter shows Perfect after half a second and ends after one second. Block ends after half a
    /// second. Both then return the two sides to Idle, which lets the opponent start counting
    /// toward the next attack.
    /// </summary>
    private void UpdatePlayer()
    {
        // Update the player state-machine
        switch (_playerState)
        {
            // Pop up a result if the player used 'counter' ability.
            case PlayerState.Counter:
                // The isRunning check keeps the Perfect text from being restarted on every frame
                // between 0.5 s and 1 s.
                if (_playerTimer > BLOCK_TIME && !_resultHUD.isRunning)
                {
                    _resultHUD.ShowResult(ResultTextHUD.Result.Perfect);
                }
                if (_playerTimer > COUNTER_TIME)
                {
                    SetPlayerState(PlayerState.Idle);
                    SetOpponentState(OpponentState.Idle);
                }
                break;

            case PlayerState.Block:
                if (_playerTimer > BLOCK_TIME)
                {
                    SetPlayerState(PlayerState.Idle);
                    SetOpponentState(OpponentState.Idle);
                }
                break;
        }
        _playerTimer += Time.deltaTime;
    }

    /// <summary>
    /// The state-specific side effects run first, then the opponent timer is cleared and the new
    /// state stored. _opponentState still holds the old state inside the switch.
    /// </summary>
    private void SetOpponentState(OpponentState state)
    {
        switch (state)
        {
            // The opponent has to wait a little bit before starting his next attack.
            case OpponentState.PrepareAttack:
                // Random.Range with integers excludes the maximum, so this draws 0, 1 or 2 with
                // equal odds.
                _currentAttack = (Attack)UnityEngine.Random.Range(0, 3);
                if (_currentAttack == Attack.High)
                {
                    _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.AttackHigh);
                }
                else if (_currentAttack == Attack.Middle)
                {
                    _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.AttackMid);
                }
                else
                {
                    _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.AttackLow);
                }
                _fencingButtonsHUD.EnableAllButtons(false);
                // All buttons are disabled and then only the one for the chosen attack is enabled
                // again.
                _fencingButtonsHUD.EnableButton(_currentAttack, true);
                break;

            case OpponentState.Block:
                _fencingButtonsHUD.Hide();
                break;

            case OpponentState.Countered:
                _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.FastIdle);
                _fencingButtonsHUD.Hide();
                break;

            // The opponent will go with the attack. If the player does not counter,
            // then the opponent wins and will keep playing with its own game logic.
            case OpponentState.Attack:
                // The logic timeout and the HUD timer both start at ATTACK_TIME, so the on-screen
                // countdown matches the reply window.
                _timeOut = ATTACK_TIME;
                _swipeHud.SetTimeout(ATTACK_TIME);
                Direction direction; // Have to do this hack because Direction doesn't have a None member.
                // This mapping matches the recognizer directions in SetupGestureRecognizers: Up
                // for high, Right for middle, Down for low.
                if (_currentAttack == Attack.High)
                {
                    direction = Direction.Up;
                }
                else if (_currentAttack == Attack.Middle)
                {
                    direction = Direction.Right;
                }
                else
                {
                    direction = Direction.Down;
                }
                _swipeHud.Show(direction);
                break;

            // The opponent will wait a little bit before start fighting with the player.
            case OpponentState.Idle:
                // Once the clock has run out, FastIdle plays instead of Idle.
                if (_time > 0f)
                {
                    _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Idle);
                }
                else
                {
                    _opponentAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.FastIdle);
                }
                _fencingButtonsHUD.Hide();
                break;
        }
        _opponentTimer = 0f;
        _opponentState = state;
    }

    /// <summary>
    /// Block and Counter choose their animation from _currentAttack, so the opponent's attack must
    /// already be set. The player timer is cleared here for UpdatePlayer's durations.
    /// </summary>
    private void SetPlayerState(PlayerState state)
    {
        switch (state)
        {
            // Nothing to do actually, just stay idle waiting for the opponent.
            case PlayerState.Idle:
                if (_time > 0f)
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.Idle);
                }
                else
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.FastIdle);
                }
                break;

            // The player can handle the opponent's attack in the right timemout.
            case PlayerState.Block:
                if (_currentAttack == Attack.High)
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.DefendHigh);
                }
                else if (_currentAttack == Attack.Middle)
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.DefendMid);
                }
                else
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.DefendLow);
                }
                break;

            // If the player is more skilled, he'll wreck the opponent's attack, countering him.
            case PlayerState.Counter:
                if (_currentAttack == Attack.High)
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.CounterHigh);
                }
                else if (_currentAttack == Attack.Middle)
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.CounterMid);
                }
                else
                {
                    _playerAnimator.GoToAnimation(FencingAnimatorController.AnimationTriggers.CounterLow);
                }
                break;
        }
        _playerState = state;
        _playerTimer = 0f;
    }

    /// <summary>
    /// The tap handlers and the swipe handlers below pass their lane to OnTap, so both kinds of
    /// input follow the same rules.
    /// </summary>
    private void OnTapHigh(TKTapRecognizer tap)
    {
        OnTap(Attack.High);
    }

    private void OnTapMedium(TKTapRecognizer tap)
    {
        OnTap(Attack.Middle);
    }

    private void OnTapLow(TKTapRecognizer tap)
    {
        OnTap(Attack.Low);
    }

    private void OnSwipeHigh(TKSwipeRecognizer r)
    {
        OnTap(Attack.High);
    }

    private void OnSwipeMid(TKSwipeRecognizer r)
    {
        OnTap(Attack.Middle);
    }

    private void OnSwipeLow(TKSwipeRecognizer r)
    {
        OnTap(Attack.Low);
    }

    /// <summary>
    /// Input counts only during Attack. A wrong lane fails the reply, a correct one with more than
    /// 0.7 s left counters, and a later correct one blocks. A reply on the frame where _timeOut has
    /// reached zero but UpdateOpponent has not yet registered the miss matches no branch and does
    /// nothing.
    /// </summary>
    private void OnTap(Attack playerAttack)
    {
        // Only will handle things when the opponent is attacking and the player has not failed.
        if (_opponentState == OpponentState.Attack && _playerState != PlayerState.Fail)
        {
            // If the player makes a move that does not properly defend from the attack,
            // then the defense fails.
            if (playerAttack != _currentAttack)
            {
                // Fail does not end the attack: the opponent stays in Attack, so the timeout still
                // registers a miss.
                SetPlayerState(PlayerState.Fail);
                AudioController.Play("Fencing_Fail");
                _swipeHud.Hide(false);
                _allCountered = false;
            }
            // If the player is quick enough, he'll counter the opponent's attack.
            // Yeah, fighting with our swords until somehow someone blocks.
            else if (_timeOut > ATTACK_TIME / 2f)
            {
                _swipeHud.Hide(true);
                SetPlayerState(PlayerState.Counter);
                AudioController.Play("Fencing_Success");
                SetOpponentState(OpponentState.Countered);
                // Counter score grows as the swipe gets faster: elapsed = ATTACK_TIME - _timeOut,
                // at least one frame (a swipe in the attack's first frame has none counted yet),
                // so a swipe 0.2s in gives 1.4 / sqrt(0.2) * 1.5 * 80, about 376 points. The
                // branch condition keeps elapsed under 0.7s, so the lowest counter score is about
                // 1.4 / sqrt(0.7) * 120, roughly 200.
                _score += ATTACK_TIME / Mathf.Sqrt(Mathf.Max(ATTACK_TIME - _timeOut, Time.deltaTime)) * 1.5f * 80f;
            }
            // If the player is tired, and he somehow manages to defend from the opponent, he won't be
            // able to counter, because he's no Jackie Chan.
            else if (_timeOut > 0f)
            {

                _swipeHud.Hide(true);
                SetPlayerState(PlayerState.Block);
                AudioController.Play("Fencing_SwordClash");
                SetOpponentState(OpponentState.Block);
                // Elapsed time here is between 0.7 s and 1.4 s, so the square root never sees
                // zero. A block 1.0 s in scores 1.4 / 1 * 80 = 112, and the range runs from about
                // 134 at 0.7 s down to about 95 at 1.4 s.
                _score += ATTACK_TIME / Mathf.Sqrt(ATTACK_TIME - _timeOut) * 80f;
                _resultHUD.ShowResult(ResultTextHUD.Result.Good);
                _allCountered = false;
            }
        }
    }
}
