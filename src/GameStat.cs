/*
 * Displays one game's tile: Init stores the game, sets its title and image, then refreshes the
 * score and medal, which UpdateHighScore repeats later.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStat : UnitBehaviour
{
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _score;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Image _medal;

    private IGame _game;

    public void Init(IGame game)
    {
        _game = game;
        _title.text = game.GetName();
        _image.sprite = game.GetImage();

        UpdateHighScore();
    }

    public void UpdateHighScore()
    {
        int highScore = _game.GetHighScore();

        // N0 gives digit grouping with no decimals, e.g. 12345 becomes "12,345" under an en-US
        // culture.
        _score.text = highScore.ToString("N0");
        _medal.sprite = GM.Profile.GetMedal(highScore);
    }
}
