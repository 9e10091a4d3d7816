/*
 * Fills one open-challenge row with the opponent's name, picture, the time since the challenge and
 * a score. When the reply button is used, it starts compete mode with the stored challenge.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PendingChallenge : UnitBehaviour
{
    [SerializeField]
    private Text _playerName;
    [SerializeField]
    private Text _playerScore;
    [SerializeField]
    private Text _challengeTime;
    [SerializeField]
    private RawImage _playerPicture;
    [SerializeField]
    private Image _type;
    [SerializeField]
    private Sprite _waitImage;
    [SerializeField]
    private Sprite _lostImage;
    [SerializeField]
    private Button _reply;
    
    private ChallengeModel _challenge;

    public void Initialize(ChallengeModel model)
    {
        _challenge = model;
        _playerName.text = model.opponentName;

        if (model.opponentPicture != null)
            Singleton<TextureDownloader>.Instance.GetCachedTexture(model.opponentPicture, OnDownloadTexture);

        // The timestamp is parsed with System.Convert.ToDateTime and then turned into elapsed-time
        // text.
        DateTime stamp = System.Convert.ToDateTime(model.timeStamp);
        _challengeTime.text = Utils.TimeAgo(stamp);
        this.gameObject.SetActive(true);
        // A challenge the player sent shows their own score and a wait icon and cannot be
        // answered; a received one shows the opponent's score and enables reply.
        if(model.challenger)
        {
            _playerScore.text = model.score.ToString();
            _type.sprite = _waitImage;
			_reply.interactable = false;
        }
        else
        {
            _playerScore.text = model.opponentScore.ToString();
            _type.sprite = _lostImage;
			_reply.interactable = true;
        }
    }

    public void OnReply()
    {
        // The challenge stored by Initialize goes to compete mode before the mode starts.
        GM.CompeteMode.SetChallenge(_challenge);
        GM.StartCompeteMode();
    }

    private void OnDownloadTexture(bool success, Texture2D texture)
    {
        if (success)
        {
            _playerPicture.texture = texture;
        }
    }
}
