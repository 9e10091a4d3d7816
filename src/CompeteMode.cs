/*
 * Runs a compete session as a chain of minigame states in an inner state machine, using either the
 * first ten games of a shuffled order or a loaded list such as a challenge's. Each finished game
 * advances a one-based index, and RegisterScore adds its score. After the last game, FinishGame
 * writes every score to the profile between two snapshots taken by CompeteScoreState, then shows
 * that result screen. The session ends when the screen's OnContinue calls QuitGame, and
 * FinishState restores the full game order.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class CompeteMode : IState
{
    public class Result
    {
        public int id, score, highscore;

        public Result(int score, int highscore, int id)
        {
            this.id = id;
            this.score = score;
            this.highscore = highscore;
        }
    }

    public const int GAMES = 10;

    private StateMachine _competeSM;
    private List<int> _competeGames;
    private List<IGame> _games;
    private bool _finishState;
    private ChallengeModel _challenge;
    private List<int> _loadedCompeteGames;
    private int _gameIndex, _score;
    private bool _active;
    private int _gamesAmount;

    List<Result> _scores = new List<Result>();

    public bool IsActive { get { return _active; } }

    public CompeteMode()
    {
        _competeSM = new StateMachine();
        _games = GameManager.Instance.GetGames();
        // Indices of every game in GetGames order; SetCompeteGames shuffles them, or a loaded list
        // replaces them.
        _competeGames = Enumerable.Range(0, _games.Count).ToList();
    }

    public void SetCompeteGames(List<int> games)
    {
        _loadedCompeteGames = games;
    }

    public List<int> GetCompeteGames()
    {
        // The first GAMES (10) entries of the current order, or all of them if there are fewer.
        return _competeGames.Take(GAMES).ToList();
    }

    public List<int> SetCompeteGames()
    {
        Utils.Shuffle(_competeGames);
        return GetCompeteGames();
    }

    public void SetChallenge(ChallengeModel challenge)
    {
        _challenge = challenge;
        // Copied, so later changes to the challenge's list do not affect the session.
        _loadedCompeteGames = new List<int>(challenge.games);
        string games = String.Join(",", challenge.games.Select(x => _games[x].GetName()).ToArray());

        GameManager.Instance.Analytics.TrackAction(
            "pt:challenge:initiate",
            new Dictionary<string, object>{
                {"games", games }
            }
        );
    }

    public int GetCurrentIndex()
    {
        return _gameIndex;
    }

    public IGame GetNextGame()
    {
        // The index is one-based, so while the game at position 0 plays this returns position 1,
        // the next game. It returns null while the last game plays, for example at index 10 of 10.
        return _gameIndex < _gamesAmount ? _games[_competeGames[_gameIndex]] : null;
    }

    public int GetMaxIndex()
    {
        return _gamesAmount;
    }

    public int GetScore()
    {
        return _score;
    }

    public Result GetResult(int index)
    {
        return _scores[index];
    }


    #region IState
    public void InitState()
    {
        GameManager.Instance.Analytics.TrackState("pt:compete");

        _active = true;
        _score = 0;
        _scores.Clear();

        _gamesAmount = GAMES;
        if (_loadedCompeteGames != null)
        {
            // A loaded list replaces the order and sets the count; it must hold at least one
            // index.
            _competeGames = _loadedCompeteGames;
            _gamesAmount = _loadedCompeteGames.Count;
        }

        _gameIndex = 1;

        _finishState = false;
        InitiateStates();
    }

    public bool UpdateState()
    {
        _competeSM.Update();
        return _finishState;
    }

    public void FinishState()
    {
        _active = false;
        _competeSM.FinishAllStates();

        _challenge = null;
        GameManager.Instance.Avatar.ShowUnlockedAvatar();

        if (_loadedCompeteGames != null)
        {
            _loadedCompeteGames = null;
            _competeGames = Enumerable.Range(0, _games.Count).ToList();
        }
    }

    public void QuitGame()
    {
        _finishState = true;
    }
    #endregion

    public void RegisterScore(int score, int highScore, int id)
    {
        _score += score;

        _scores.Add(new Result(score, highScore, id));
    }

    void InitiateStates()
    {
        // The first game starts at once, and each later one is appended to run after the previous
        // one, whose finish advances the index. The last game's finish runs FinishGame instead.
        _competeSM.SendState(_games[_competeGames[0]]);

        for (int i = 1; i < _gamesAmount; i++)
        {
            _competeSM.AppendState(_games[_competeGames[i - 1]], _games[_competeGames[i]]);
            _competeSM.AddStateFinishEvent(_games[_competeGames[i - 1]], delegate { _gameIndex++; });
        }

        _competeSM.AddStateFinishEvent(_games[_competeGames[_gamesAmount - 1]], FinishGame);
    }

    void FinishGame()
    {
        if (_challenge != null)
        {
            _challenge.score = GetScore();
            GameManager.Instance.Social.RegisterChallengeReply(_challenge);
            UIManager.Instance.GetMenu<ChallengesMenu>().LoadOnInit = true;
            UIManager.Instance.GetMenu<ChallengesMenu>().Refresh();
        }
        CompeteScoreState competeScoreState = new CompeteScoreState();


        competeScoreState.RegisterPreCompete();
        // Requires one RegisterScore call per game, so that _scores holds _gamesAmount entries.
        for (int i = 0; i < _gamesAmount; i++)
        {
            GameManager.Instance.Profile.RegisterScore(_scores[i].score, _scores[i].highscore, _scores[i].id);
        }
        competeScoreState.RegisterPostCompete();
        _competeSM.SendState(competeScoreState);

        // Unlocks the first ten entries of the current order; with a loaded list these are its
        // first ten.
        GameManager.Instance.UnlockGames(GetCompeteGames());
        _active = false;
    }
}

public class CompeteScoreState : IState
{
    private readonly CompeteScoreHUD _uiScoreHUD;
    private readonly GameManager GM;

    private int _level;
    private int _newLevel;

    private int _profileScore;
    private int _newProfileScore;

    private int _lvlMax;
    private int _newlvlMax;

	private int _range;

    public CompeteScoreState()
    {
        _uiScoreHUD = UIManager.Instance.GetHUD<CompeteScoreHUD>();
        GM = GameManager.Instance;
    }

    public void OnContinue()
    {
        GM.CompeteMode.QuitGame();
    }

    public void RegisterPreCompete()
    {
        _level = GM.Profile.Level;
        _profileScore = GM.Profile.Score;
        _lvlMax = GM.Profile.MaxScore;
		_range = GameManager.Instance.Profile.ExtraScore;
    }

    public void RegisterPostCompete()
    {
        _newLevel = GM.Profile.Level;
        _newProfileScore = GM.Profile.Score;
        _newlvlMax = GM.Profile.MaxScore;
    }

    #region IState
    public void InitState()
    {
        GM.Analytics.TrackState("pt:compete:result");
        UIManager.Instance.OpenMenu<GameHUD>();

        GM.Leaderboards.RegisterScore(GM.CompeteMode.GetScore());
        _uiScoreHUD.UpdateProfileScore(_profileScore, _newProfileScore, _lvlMax, _newlvlMax);
        _uiScoreHUD.UpdatedLevel(_level, _newLevel, _range);
        // Passes the old and new profile score, maximum and level so the HUD can show the change.
        _uiScoreHUD.Init();
    }

    public bool UpdateState()
    {
        // Returns false on every frame; the screen is left through OnContinue, which ends the
        // whole compete session.
        return false;
    }

    public void FinishState()
    {
        _uiScoreHUD.Finish();
        UIManager.Instance.CloseMenu();
    }
    #endregion
}
