/*
 * A game-selection button. Init shows the game's name and image, then reads the locked flag stored
 * in DM.Games for that game's id. That flag decides whether a click starts the game through
 * GM.StartGame or shows a locked toast. Unlock and Lock switch between those two behaviours at run
 * time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameButton : UnitBehaviour {
	#pragma warning disable 0649, 0108
    [SerializeField] Text _title;
    [SerializeField] Image _image;
    [SerializeField] Image _lock;
	[SerializeField] Button _button;
	#pragma warning restore 0649

    IGame _game;
    
    public void Init(IGame game){
        _game = game;
        _title.text = game.GetName();
        _image.sprite = game.GetImage();

        // A locked game hides its image, shows the lock icon and gets only the toast listener.
        if(DM.Games[game.id].locked){
            _image.gameObject.SetActive(false);
            _lock.gameObject.SetActive(true);
            _button.onClick.AddListener(LockedMessage);
        }else{
            _button.onClick.AddListener
            (
                () =>
                {
                    GM.StartGame(_game.GetType());
                }
            );
        }
    }

    /// <summary>
    /// Only the locked-toast listener is removed here, so every call adds one more start-game
    /// listener.
    /// </summary>
    public void Unlock(){
        _image.gameObject.SetActive(true);
        _lock.gameObject.SetActive(false);
        _button.onClick.RemoveListener(LockedMessage);
        _button.onClick.AddListener
        (
            () =>
            {
                GM.StartGame(_game.GetType());
            }
        );
    }

    /// <summary>
    /// Clearing every listener first drops any start-game handler added by Init or Unlock before
    /// the toast handler goes on.
    /// </summary>
    public void Lock(){
        _button.onClick.RemoveAllListeners();
        _image.gameObject.SetActive(false);
        _lock.gameObject.SetActive(true);
        _button.onClick.AddListener(LockedMessage);
    }

    void LockedMessage(){
        UI.Toast.Show(new Toast.Notification(LM.home.gameLocked, null), true);
    }
}
