/*
 * Renders a dedicated camera into an off-screen texture to produce share images. Initialize must
 * run first: it sizes the texture, registers the serialized panels by their concrete type and
 * hides the object. InitPanel then switches the active panel, refreshes it and captures a
 * screenshot. The capture is saved as a PNG in persistent storage and kept as a path, bytes and a
 * texture for the share getters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ShareImage : Singleton<ShareImage>
{
    [SerializeField]
    private SharePanel[] _sharePanels;
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private int _imageWidth;
    private int _imageHeight;

    private RenderTexture _rt;
    private Texture2D _image;

    private bool _ready;

    private SharePanel _activePanel;
    private string _activePath;
    private byte[] _activeImage;

    private readonly Dictionary<Type, SharePanel> _panel = new Dictionary<Type, SharePanel>();

    public void Initialize()
    {
        if (_camera == null)
        {
            Debug.LogWarning("Warning: Add a camera from the inspector");
            return;
        }
        // Keeps the screen's aspect ratio: with width 720 on a 1920x1080 screen the height is 405.
        _imageHeight = Mathf.RoundToInt((float)Screen.height * _imageWidth / Screen.width);

        _rt = new RenderTexture(_imageWidth, _imageHeight, 24);
        _image = new Texture2D(_imageWidth, _imageHeight, TextureFormat.RGB24, false);
        _camera.Render();

        gameObject.SetActive(false);

        for (int i = 0; i < _sharePanels.Length; i++)
        {
            // Keys are exact runtime types, so two panels of the same type make Add throw.
            _panel.Add(_sharePanels[i].GetType(), _sharePanels[i]);
        }
        _activePanel = null;
    }

    public void InitPanel(Type panelType)
    {
        // The previous panel is finished before the lookup, even if the requested type is not
        // registered.
        if (_activePanel != null)
        {
            _activePanel.Finish();
        }

        SharePanel panel;
        if (_panel.TryGetValue(panelType, out panel))
        {
            _activePanel = panel;
            panel.gameObject.SetActive(true);
            panel.UpdateContent();
            TakeScreenshot();
        }
    }

    public SharePanel GetPanel()
    {
        return _activePanel;
    }

    public string GetMessage(ComposerModal.Provider provider)
    {
        return Singleton<UIManager>.Instance.GetModal<ComposerModal>().GetMessage(provider);
    }

    public string GetHead()
    {
        if (_activePanel != null)
        {
            return _activePanel.GetHead();
        }
        return string.Empty;
    }

    public string GetBody()
    {
        if (_activePanel != null)
        {
            return _activePanel.GetBody();
        }
        return string.Empty;
    }

    public string GetImagePath()
    {
        return _activePath;
    }

    public byte[] GetImageBytes()
    {
        return _activeImage;
    }

    public Texture2D GetImageTexture()
    {
        return _image;
    }

    public void TakeScreenshot()
    {
        // The object is shown only for the capture. Each capture overwrites the same file and the
        // shared texture.
        gameObject.SetActive(true);
        _activePath = Path.Combine(Application.persistentDataPath, "shareImage.png");
        _activeImage = GetImage().EncodeToPNG();
        File.WriteAllBytes(_activePath, _activeImage);
        gameObject.SetActive(false);
    }

    private Texture2D GetImage()
    {
        _camera.targetTexture = _rt;
        _camera.Render();
        _camera.targetTexture = null;
        // Making the render texture active is what lets ReadPixels copy from it; Apply then
        // uploads the pixels.
        RenderTexture.active = _rt;
        _image.ReadPixels(new Rect(0, 0, _imageWidth, _imageHeight), 0, 0, false);
        _image.Apply();

        return _image;
    }

}
