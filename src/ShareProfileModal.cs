/*
 * Share card that mirrors the profile screen. UpdateContent shows the level one-based, the score,
 * the max score and a level-progress ring, and sizes the max label as ProfileMenu does.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareProfileModal : SharePanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _level;
    [SerializeField] Text _score;
    [SerializeField] Text _scoreLvl;

    [SerializeField] Image _profileCircle;
    #pragma warning restore 0649

    public override void UpdateContent(){
        _level.text = (GM.Profile.Level + 1).ToString("D2");
        _score.text = GM.Profile.Score.ToString("N0");
        _scoreLvl.text = string.Format("/ {0:N0}", GM.Profile.MaxScore);

        // Same progress fraction as the profile menu. Example: score 700, max 1000 and extra 400
        // give (700 - 600) / 400 = 0.25.
        _profileCircle.fillAmount = (GM.Profile.Score - (GM.Profile.MaxScore - GM.Profile.ExtraScore)) / (float)GM.Profile.ExtraScore;
        _scoreLvl.rectTransform.sizeDelta = new Vector2(_scoreLvl.preferredWidth + 12.5f, _scoreLvl.rectTransform.sizeDelta.y);
    }

    public override string GetHead(){
        return LM.social.profile.head;
    }
    
    public override string GetBody(){
        return LM.social.profile.body;
    }
}
