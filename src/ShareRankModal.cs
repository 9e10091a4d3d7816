/*
 * Share card for the saved high score. The body fills the LM.social.rank.body format with the
 * score as displayed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareRankModal : SharePanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _score;
    #pragma warning restore 0649

    public override void UpdateContent(){
        _score.text = DM.Profile.highScore.ToString("N0");
    }

    public override string GetHead(){
        return LM.social.rank.head;
    }

    public override string GetBody(){
        return string.Format(LM.social.rank.body, _score.text);
    }
}
