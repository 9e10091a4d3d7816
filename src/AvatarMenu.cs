/*
 * Lets the player pick an avatar while a 3D preview renders into a UI texture. Init aims the main
 * camera at the preview render texture, places the current avatar under the preview anchor, moves
 * the highlight to the saved avatar and sets each special button to locked or unlocked. OnSelect
 * swaps the preview model and the highlight, OnChoose saves the choice, and Finish undoes the
 * camera and avatar changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class AvatarMenu : PanelBase {
    private const float OFFSET = 180f;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private RectTransform _avatar;
    [SerializeField]
    private RectTransform _camera;
    [SerializeField]
    private RectTransform _select;
    [SerializeField]
    private RectTransform _selector;
	[SerializeField]
	private Button[] _specialButtons;
	[SerializeField]
	private GameObject[] _specialLock;
	[SerializeField]
	private GameObject[] _specialImage;

    [SerializeField]
    private Image _profileCircle;
    private List<Transform> _avatarsList;
    private int _selectedAvatar;

    public void OnBack() {
        UI.CloseMenu();
    }

    public override void Init() {
		_UI3DBackground.texture = UI.UI3DImage;
		_avatarsList = GM.Avatar.GetAllAvatars();
        if (GM.Social.IsLoggedInFB)
            _name.text = GM.Profile.Name;
        else
            _name.text = string.Empty;
        GM.Avatar.GetPlayerAvatar().SetParent(_avatar, false);
        GM.MoveCamera(_camera);
		GM.MainCamera.targetTexture = UI.UI3D;
        GM.MainCamera.fieldOfView = 1f;
        // Fill is the share of ExtraScore earned above MaxScore − ExtraScore; Score 150, MaxScore
        // 200 and ExtraScore 100 give (150 − 100) / 100 = 0.5. The float cast prevents integer
        // division.
        _profileCircle.fillAmount = (GM.Profile.Score - (GM.Profile.MaxScore - GM.Profile.ExtraScore)) / (float)GM.Profile.ExtraScore;
        _selectedAvatar = GM.Profile.Avatar;
        // Child i of _selector is the button for avatar i, so the highlight moves to the saved
        // avatar's button.
        _select.anchoredPosition = _selector.GetChild(_selectedAvatar).GetComponent<RectTransform>().anchoredPosition;

		for (int i = 0; i < _specialButtons.Length; i++) {
			// Special button i stands for avatar index i + 6, so button 0 unlocks when avatar 6 is
			// in DM.UnlockedAvatars.
			int index = i + 6;
			if(DM.UnlockedAvatars.Contains(index)){
				_specialButtons[i].interactable = true;
				_specialLock [i].SetActive (false);
				_specialImage[i].SetActive(true);
			}
			else{
				_specialButtons[i].interactable = false;
				_specialLock [i].SetActive (true);
				_specialImage [i].SetActive (false);
			}
		}
        base.Init();
    }

    public override void Finish() {
        base.Finish();

        GM.Avatar.ResetAll();
        GM.ResetCamera();
		// Clearing targetTexture sends the main camera back to the screen after Init redirected it
		// to the UI texture.
		GM.MainCamera.targetTexture = null;
    }

    public void OnChoose() {
        GM.Profile.SetAvatar(_selectedAvatar);
        UI.CloseMenu();
    }

    public void OnSelect(int selected) {
        this._selectedAvatar = selected;
        GM.Avatar.ResetAll();
        // selected indexes _avatarsList directly, so it must be a valid avatar index.
        _avatarsList[selected].SetParent(_avatar, false);

        // The highlight follows the button that was just clicked, read from the event system, not
        // from the _selector child list.
        _select.anchoredPosition = EventSystem.current.currentSelectedGameObject.GetComponent<RectTransform>().anchoredPosition;
    }
}
