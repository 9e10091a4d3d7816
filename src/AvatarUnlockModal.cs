/*
 * Announces a newly unlocked avatar. SetAvatar records the avatar's index, shows its name and
 * image, logs an unlock analytics event, and returns the modal so calls can chain. OnContinue can
 * make that avatar the player's own, logging a select event first, and then closes the modal.
 * ShareAvatarModal reads the same index back through GetAvatarIndex.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using System.Collections.Generic;

public class AvatarUnlockModal : ModalPanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Image _avatar;
    [SerializeField] Text _name;
    #pragma warning restore 0649

    int _avatarIndex;
    
    /// <summary>
    /// When useAvatar is false the modal only closes. The stored index stays as it is, so a share
    /// opened later still sees this avatar.
    /// </summary>
    public void OnContinue(bool useAvatar){
        if(useAvatar){
            GM.Analytics.TrackAction(
                "pt:avatar:select",
                new Dictionary<string, object>(){
        {"avatar.id",_avatarIndex.ToString()},
        {"avatar.select","1"}
    });

            GM.Profile.SetAvatar(_avatarIndex);
        }

        OnClose();
    }
    
    public void OnShare(){
        UI.OpenModal<ShareAvatarModal>();
    }

    /// <summary>
    /// The unlock event is logged on every call, so setting the same avatar twice logs it twice.
    /// </summary>
    public AvatarUnlockModal SetAvatar(int avatarIndex){
        _avatarIndex = avatarIndex;

        _name.text = string.Format("{0} is now unlocked", GM.Avatar.GetAvatarName(avatarIndex));
        _avatar.sprite = GM.Avatar.GetAvatarImage(avatarIndex);

        // Send Analytics message
        GM.Analytics.TrackAction(
            "pt:avatar:unlock",
            new Dictionary<string, object>(){
    {"avatar.id",avatarIndex.ToString()},
    {"avatar.unlock","1"}
});

        return this;
    }

    public int GetAvatarIndex(){
        return _avatarIndex;
    }
}
