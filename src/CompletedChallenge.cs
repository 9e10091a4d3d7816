/*
 * Fills one completed-challenge row with two player slots, a result icon and profile pictures.
 * Initialize puts the local player in slot 1 when they started the challenge and in slot 2
 * otherwise, writes names and scores through FillPlayer1 and FillPlayer2, and requests both
 * pictures from the texture cache. Each picture request uses the callback for the matching slot,
 * and the row is shown at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompletedChallenge : UnitBehaviour
{
    [SerializeField]
    private Text _player1Name;
    [SerializeField]
    private Text _player1Score;
    [SerializeField]
    private Text _player2Name;
    [SerializeField]
    private Text _player2Score;
    [SerializeField]
    private Image _result;
    [SerializeField]
    private Sprite _lostImage;
    [SerializeField]
    private Sprite _winImage;
    [SerializeField]
    private RawImage _player1Image;
    [SerializeField]
    private RawImage _player2Image;

    public void Initialize(ChallengeModel model)
    {
        // The challenger takes slot 1; in the else branch the opponent does, and the picture
        // callbacks swap to match.
        if (model.challenger)
        {
            FillPlayer1("YOU", model.score);
            FillPlayer2(model.opponentName, model.opponentScore);

            // The player's own picture is requested only for a non-empty URL, but the opponent's
            // picture only needs to be non-null.
            if(DM.Profile.fbPictureUrl != null && DM.Profile.fbPictureUrl != string.Empty)
                Singleton<TextureDownloader>.Instance.GetCachedTexture(DM.Profile.fbPictureUrl, OnDownloadPlayer1Texture);

            if(model.opponentPicture != null)
                Singleton<TextureDownloader>.Instance.GetCachedTexture(model.opponentPicture, OnDownloadPlayer2Texture);
        }
        else
        {
            FillPlayer1(model.opponentName, model.opponentScore);
            FillPlayer2("YOU", model.score);

            if (DM.Profile.fbPictureUrl != null && DM.Profile.fbPictureUrl != string.Empty)
                Singleton<TextureDownloader>.Instance.GetCachedTexture(DM.Profile.fbPictureUrl, OnDownloadPlayer2Texture);

            if (model.opponentPicture != null)
                Singleton<TextureDownloader>.Instance.GetCachedTexture(model.opponentPicture, OnDownloadPlayer1Texture);
        }

        // A tie counts as a win: score 10 against opponentScore 10 shows _winImage.
        if(model.score >= model.opponentScore)
        {
            _result.sprite = _winImage;
        }
        else
        {
            _result.sprite = _lostImage;
        }
        // Activation reverses the hiding that ChallengesMenu applies before each reload.
        this.gameObject.SetActive(true);
    }

    private void FillPlayer1(string playerName, int playerScore)
    {
        _player1Name.text = playerName;
        _player1Score.text = playerScore.ToString();
    }

    private void FillPlayer2(string playerName, int playerScore)
    {
        _player2Name.text = playerName;
        _player2Score.text = playerScore.ToString();
    }

    private void OnDownloadPlayer1Texture(bool success, Texture2D texture)
    {
        // If the download fails, the slot keeps the texture it already had.
        if(success)
        {
            _player1Image.texture = texture;
        }
    }

    private void OnDownloadPlayer2Texture(bool success, Texture2D texture)
    {
        if (success)
        {
            _player2Image.texture = texture;
        }
    }
}
