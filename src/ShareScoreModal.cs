/*
 * Share card for a competition score. UpdateContent shows the compete-mode score, the saved high
 * score, and the player's profile score against its level maximum. It also fills a progress ring
 * computed the same way as on the profile screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScoreModal : SharePanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _score;
    [SerializeField] Text _highScore;

    [SerializeField] Text _profileScore;
    [SerializeField] Text _profileLvlMax;

    [SerializeField] Image _profileCircle;
    #pragma warning restore 0649

    public override void UpdateContent(){
        _score.text             = GM.CompeteMode.GetScore().ToString("N0");
        _highScore.text         = DM.Profile.highScore.ToString("N0");
        _profileScore.text      = GM.Profile.Score.ToString("N0");
        _profileLvlMax.text     = string.Format("/ {0:N0}", GM.Profile.MaxScore);
        // Ring fill is the share of the current level span earned. Example: score 900, max 1000
        // and extra 400 give 300 / 400 = 0.75.
        _profileCircle.fillAmount = (GM.Profile.Score - (GM.Profile.MaxScore - GM.Profile.ExtraScore)) / (float)GM.Profile.ExtraScore;
    }

    public override string GetHead(){
        return LM.social.score.head;
    }

    public override string GetBody(){
        return LM.social.score.body;
    }
}
