/*
 * Connect prompt: OnConnect starts the Facebook connect call, then closes.
 */
using UnityEngine;

public class FacebookConnectModal : ModalPanel {

    public void OnConnect(){
        GM.Social.ConnectFB();
        OnClose();
    }
}
