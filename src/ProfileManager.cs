/*
 * Tracks the player's cumulative score and level against a growing threshold, and picks medal
 * sprites for per-game scores. Start derives the threshold from the saved level. After that,
 * RegisterScore adds each game's score, levels up once the total passes the threshold, and records
 * compete-mode high scores.
 */
using System;
using UnityEngine;

public class ProfileManager : UnitBehaviour
{
    private const int InitMaxScore = 7500;
    [SerializeField]
    private Sprite[] _medals;

    private int _maxScore;
    private int _extraScore;

    #region Events

    public event EventHandler LevelUp;

    protected void OnLevelUp()
    {
        var handler = LevelUp;
        if (handler != null) handler(this, EventArgs.Empty);
    }

    #endregion

    #region Propiedades
    public string Name
    {
        get { return DM.Profile.name; }
    }

    public int Score
    {
        get { return DM.Profile.score; }
    }

    public int MaxScore
    {
        get { return _maxScore; }
    }

    public int ExtraScore
    {
        get { return _extraScore; }
    }

    public int Level
    {
        get { return DM.Profile.level; }
    }

    public int Avatar
    {
        get { return DM.Profile.avatar; }
    }

    #endregion

    #region Medals

    /// <summary>
    /// At most one level is gained per call, even if the total passes several thresholds at once.
    /// </summary>
    public void RegisterScore(int score, int highScore, int id)
    {
        DM.Profile.score += score;
        if (DM.Profile.score > _maxScore)
        {
            _extraScore = (int)(_extraScore * 1.1f);
            _maxScore += _extraScore;
            ++DM.Profile.level;

            OnLevelUp();
        }

        if (highScore < score && GM.CompeteMode.IsActive)
        {
            DM.Games[id].highScore = score;
            UI.GetMenu<MedalsMenu>().UpdateHighScore(id);
        }
    }

    #endregion

    public void SetAvatar(int avatar)
    {
        if (avatar >= 0 && avatar < GM.Avatar.Count)
        {
            DM.Profile.avatar = avatar;
        }
        else
        {
            Debug.LogErrorFormat("Avatar {0} is not a valid index", avatar);
        }
    }

    /// <summary>
    /// Tiers are checked from highest down: 650 returns _medals[2], while 399 falls through to
    /// _medals[0]. The array needs at least four sprites.
    /// </summary>
    public Sprite GetMedal(int score)
    {
        if (score >= 1000)
        {
            return _medals[1];
        }
        if (score >= 600)
        {
            return _medals[2];
        }
        if (score >= 400)
        {
            return _medals[3];
        }

        return _medals[0];
    }


    #region Score limits

    public void CalculateScoreLevel()
    {
        // Each level adds 10% more than the previous step, truncated. Level 0 gives a threshold of
        // 7500. Level 1 has extra 8250 and threshold 15750, and level 2 has extra 9075 and
        // threshold 24825.
        _maxScore = _extraScore = InitMaxScore;
        for (int i = 0; i < Level; ++i)
        {
            _extraScore = (int)(_extraScore * 1.1f);
            _maxScore += _extraScore;
        }
    }

    private void Start()
    {
        CalculateScoreLevel();
    }

    #endregion
}
