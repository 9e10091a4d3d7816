/*
 * Share card for the avatar that AvatarUnlockModal last set. UpdateContent reads that index to
 * fetch the name and image, and the body and aux text reuse the shown name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareAvatarModal : SharePanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _title;
    [SerializeField] Image _avatar;
    #pragma warning restore 0649

    public override void UpdateContent(){
        int index = UI.GetModal<AvatarUnlockModal>().GetAvatarIndex();

        _title.text = GM.Avatar.GetAvatarName(index);
        _avatar.sprite = GM.Avatar.GetAvatarImage(index);
    }

    public override string GetHead(){
        return LM.social.avatar.head;
    }

    public override string GetBody(){
        return string.Format( LM.social.avatar.body, _title.text);
    }

    public override string GetAux(){
        return _title.text;
    }
}
