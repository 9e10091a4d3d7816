/*
 * Medals grid: Awake creates one GameStat tile per game in GM.GetGames order, so
 * UpdateHighScore(index) refreshes that game's tile; Hide resets the scroll position.
 */
using UnityEngine;
using System.Collections.Generic;

public class MedalsMenu : MenuPanel
{
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private Transform[] _pages;

    private List<GameStat> _games;

    [SerializeField]
    private ScrollRectUI _scrollRect;

    public void UpdateHighScore(int index)
    {
        _games[index].UpdateHighScore();

    }

    public override void Init()
    {
        _UI3DBackground.texture = UI.UI3DImage;
        base.Init();
    }

    public override void Hide()
    {
        _scrollRect.ResetScroll();
        base.Hide();
    }

    private void Awake()
    {
        LoadGrid();
    }

    private void LoadGrid()
    {
        int tilesPerPage = 5;
        List<IGame> games = GM.GetGames();
        _games = new List<GameStat>();

        for (int i = 0; i < games.Count; i++)
        {
            Transform item = Instantiate(_itemPrefab).transform;
            // Five tiles per page: integer division sends games 0–4 to page 0 and game 7 to page
            // 1, so _pages needs enough entries for every game.
            item.SetParent(_pages[i / tilesPerPage]);
            GameStat gameStat = item.GetComponent<GameStat>();
            gameStat.Init(games[i]);
            _games.Add(gameStat);
        }
    }
}
