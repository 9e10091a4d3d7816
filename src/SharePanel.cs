/*
 * Abstract modal that shares a screen of content whose text comes from the subclass. Init fills
 * the content before the modal shows. Each share button prepares the share image for this concrete
 * type and opens the composer when logged in; otherwise Facebook opens a connect modal and Twitter
 * starts its own connection.
 */
using UnityEngine;

public abstract class SharePanel : ModalPanel {

    public abstract void UpdateContent();
    public abstract string GetHead();
    public abstract string GetBody();
    public virtual string GetAux() { return string.Empty; }

    public override void Init()
    {
        _UI3DBackground.texture = UI.UI3DImage;
        // Filled before base.Init so the content is in place when the panel appears.
        UpdateContent();
        base.Init();
    }

    public void OnShareFacebook()
    {
        if (GM.Social.IsLoggedInFB)
        {
            Singleton<ShareImage>.Instance.InitPanel(GetType());

            UI.OpenModal<ComposerModal>().SetProvider(ComposerModal.Provider.Facebook);
        }
        else
        {
            UI.OpenModal<FacebookConnectModal>();
        }
    }

    public void OnShareTwitter()
    {
        if (GM.Social.IsLoggedInTwitter)
        {
            Singleton<ShareImage>.Instance.InitPanel(GetType());

            UI.OpenModal<ComposerModal>().SetProvider(ComposerModal.Provider.Twitter);
        }
        else
        {
            GM.Social.ConnectTwitter();
        }
    }
}
