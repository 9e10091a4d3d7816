/*
 * A share composer. It shows the head, body and preview image taken from ShareImage.Instance and
 * lets the player edit a message. Call SetProvider before sharing: it chooses the Facebook or
 * Twitter share call and toggles which elements are visible. OnShare queues the typed text for the
 * current provider, runs the chosen share call and closes. GetMessage then hands queued messages
 * out in first-in, first-out order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ComposerModal : ModalPanel {
    public enum Provider {
        Facebook,
        Twitter
    }

    #pragma warning disable 0649, 0108
    [SerializeField] InputField _message;
    [SerializeField] RawImage _previewImage;
    [SerializeField] Text _head;
    [SerializeField] Text _body;
    [SerializeField] GameObject _shareImageFB;
    [SerializeField] GameObject _shareImageTwitter;
    #pragma warning restore 0649

    Action _share;
    Provider _provider;

    /// <summary>
    /// These are per-provider message queues. Entries are added at the back in OnShare and taken
    /// from the front in GetMessage.
    /// </summary>
    List<string> _fbMessages        = new List<string>();
    List<string> _twitterMessages   = new List<string>();

    public override void Init(){

        _head.text = ShareImage.Instance.GetHead();
        _body.text = ShareImage.Instance.GetBody();
        _previewImage.texture = ShareImage.Instance.GetImageTexture();
        // Sizes the preview to the texture's own pixel width and height.
        _previewImage.rectTransform.sizeDelta = new Vector2(ShareImage.Instance.GetImageTexture().width, ShareImage.Instance.GetImageTexture().height);

        _message.keyboardType = TouchScreenKeyboardType.ASCIICapable;

        base.Init();
    }

    /// <summary>
    /// The message is queued before _share runs. _provider defaults to Facebook, so without a
    /// SetProvider call the text still goes into the Facebook queue, while _share stays null and
    /// nothing is shared.
    /// </summary>
    public void OnShare(){
        if(_provider == Provider.Facebook)
            _fbMessages.Add(_message.text);

        else if(_provider == Provider.Twitter)
            _twitterMessages.Add(_message.text);

        if(_share != null)
            _share();

        OnClose();
    }
    
    /// <summary>
    /// Removes and returns the oldest queued message for the provider, or string.Empty when that
    /// queue is empty. Example: two Twitter shares queue A and then B, and three calls return A, B,
    /// then an empty string.
    /// </summary>
    public string GetMessage(Provider provider){
        string message = string.Empty;
        
        switch(provider){
            case Provider.Facebook:
                if(_fbMessages.Count > 0){
                    message = _fbMessages[0];
                    _fbMessages.RemoveAt(0);
                }
                break;
                
            case Provider.Twitter:
                if(_twitterMessages.Count > 0){
                    message = _twitterMessages[0];
                    _twitterMessages.RemoveAt(0);
                }
                break;
        }

        return message;
    }
    
    public void SetProvider(Provider provider){
        _provider = provider;

        switch(provider){
            case Provider.Facebook:
                _share = GM.Social.ShareFB;

                _head.gameObject.SetActive(true);
                _shareImageFB.SetActive(true);
                _shareImageTwitter.SetActive(false);
                _body.gameObject.SetActive(true);

                _message.text = string.Empty;

                break;

            case Provider.Twitter:
                _share = GM.Social.ShareTwitter;

                _head.gameObject.SetActive(false);
                _shareImageFB.SetActive(false);
                _shareImageTwitter.SetActive(true);
                _body.gameObject.SetActive(false);

                // Twitter starts with the body text prefilled in the editable field, while
                // Facebook starts empty and keeps the head and body visible.
                _message.text = _body.text;
                break;
        }
    }
}
