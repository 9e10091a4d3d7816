using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Grid of game buttons laid out in pages of eight, built once in Awake.
/// </summary>
public class TrainingMenu : PanelBase {
    #pragma warning disable 0649, 0108
    [SerializeField] GameObject _gameButtonPrefab;
    [SerializeField] Transform[] _pages;
    #pragma warning restore 0649

    List<GameButton> _buttons;

	// Used by Unity: Editor / Hierarchy
    #pragma warning disable 0649, 0108
    [SerializeField] ScrollRectUI _scrollRect;
    #pragma warning restore 0649

    /// <summary>
    /// Callback for back button
    /// </summary>
    public void OnBack(){
        UI.CloseMenu();
    }

    public override void Hide(){
        // Scroll resets on hide so the menu reopens at the first page.
        _scrollRect.ResetScroll();

        base.Hide();
    }

    public void Unlock(int index){
        // Index follows the order of GM.GetGames(); an index out of range throws.
        _buttons[index].Unlock();
    }
    public void Lock(){
        foreach(GameButton button in _buttons)
        {
            button.Lock();
        }
    }
    
    #region Lifecycle

    public override void Init(){
        // Update background
        _UI3DBackground.texture = UI.UI3DImage;

        // Call base method
        base.Init();
    }

    /// <summary>
    /// Built in Awake, so the buttons exist before Lock or Unlock is called.
    /// </summary>
    void Awake()
    {
        // Load Grid of Buttons
        LoadGrid();
    }

    #endregion

    #region Game Buttons Grid

    void LoadGrid()
    {
        const int gamesPerPage = 8;

        // Get list of games
        var games = GM.GetGames();

        // Create the buttons
        _buttons = new List<GameButton>();
        for (int i = 0; i < games.Count; i++)
        {
            // Create New Button
            Transform newButton = Instantiate<GameObject>(_gameButtonPrefab).transform;

            // Assign it to the list
            newButton.SetParent(_pages[i / gamesPerPage]);

            GameButton button = newButton.GetComponent<GameButton>();
            button.Init( games[i] );
            _buttons.Add( button );
        }
    }
    #endregion
}
