/*
 * Share card for an achievement. UpdateContent copies the title, description and image from the
 * achievement that AchievementsModal currently holds. The body and aux strings are then built from
 * that displayed title.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareAchievementsModal : SharePanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _name;
    [SerializeField] Text _description;
    [SerializeField] Image _image;
    [SerializeField] Sprite _lockedImage;
    #pragma warning restore 0649

    public override void UpdateContent(){
        // Needs AchievementsModal to have displayed an achievement first, because GetDisplay
        // returns what UpdateDisplay last stored.
        Achievement achievement = UI.GetModal<AchievementsModal>().GetDisplay();

        _name.text = achievement.Title;

        _description.text = achievement.Description;

        if(achievement.IsUnlocked())
            _image.sprite = achievement.image;
        else
            _image.sprite = _lockedImage;
    }

    public override string GetHead(){
        return LM.social.achievements.head;
    }

    public override string GetBody(){
        // The body is a format string from LM.social.achievements with the title text inserted.
        return string.Format( LM.social.achievements.body, _name.text);
    }

    public override string GetAux(){
        return _name.text;
    }
}
