/*
 * Shows one achievement. UpdateDisplay stores it, fills the title, description and image, and
 * picks the locked sprite for an achievement that is not unlocked. GetDisplay hands the stored
 * achievement back, and ShareAchievementsModal, opened through OnShare, reads it that way.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AchievementsModal : ModalPanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _name;
    [SerializeField] Text _description;
    [SerializeField] Image _image;

    [SerializeField] Sprite _lockedImage;
    [SerializeField] RectTransform _share;
    #pragma warning restore 0649

    Achievement _achievement;


    public override void Init(){
        // Update background
        _UI3DBackground.texture = UI.UI3DImage;

        base.Init();
    }

    public void UpdateDisplay(Achievement achievement){
        _achievement = achievement;
        _name.text = achievement.Title;

        if(achievement.IsUnlocked()){
            _image.sprite = achievement.image;
            _share.localScale = Vector3.one;
        }else{
            _image.sprite = _lockedImage;
            // Scaling the share control to zero hides it while the achievement is still locked.
            // The unlocked branch brings it back to full size.
            _share.localScale = Vector3.zero;
        }

        _description.text = achievement.Description;
    }

    /// <summary>
    /// Returns whatever UpdateDisplay last stored. This is null before the first call.
    /// </summary>
    public Achievement GetDisplay(){
        return _achievement;
    }

    public void OnShare(){
        UI.OpenModal<ShareAchievementsModal>();
    }

}
