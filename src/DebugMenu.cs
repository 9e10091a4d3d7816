/*
 * Debug panel that unlocks games, avatars and achievements, opens the platform leaderboard, and
 * picks games for compete mode. Awake builds the version toggle and a grid with one toggle per
 * game, but only when a DebugUtils component sits under UI. Each grid toggle feeds OnSelect, which
 * caps _selectedGames at CompeteMode.GAMES and updates the counter. OnSelectCompeteGames then
 * hands that list to compete mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class DebugMenu : MenuPanel
{
	[SerializeField] private ToggleUI _versionToggle;

	[SerializeField] private GameObject _selectButtonPrefab;
	[SerializeField] private Transform _content;

	[SerializeField] private Text _selected;

	/// <summary>
	/// Ids of the games currently toggled on in the grid, in the order they were picked.
	/// </summary>
	private List<int> _selectedGames = new List<int>();

	public void OnUnlockAllGames()
	{
		GM.UnlockGames(Enumerable.Range(0, 28).ToList());
		UI.Toast.Show(new Toast.Notification("All Games Unlocked!"));
	}

	public void OnUnlockAllAvatars()
	{
		DM.UnlockedAvatars = Enumerable.Range(6, 4).ToList();
		UI.Toast.Show(new Toast.Notification("All Avatars Unlocked!"));
	}

	public void OnOpenLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			UI.Toast.Show(new Toast.Notification("Opening..."));
			Social.Active.ShowLeaderboardUI();
		}
		else
		{
			UI.Toast.Show(new Toast.Notification("Not authenticated!"));
		}
	}

	public void OnUnlockAllAchievements()
	{
		List<Achievement> achievements = GM.Achievements.GetAllAchievements();

		foreach(Achievement achievement in achievements)
		{
			achievement.Unlock();
		}

		UI.Toast.Show(new Toast.Notification("All Achievements Unlocked!"));
	}

	public void OnSelectCompeteGames()
	{
		// Any count from 1 up to CompeteMode.GAMES is accepted, and on success the grid is hidden.
		if (_selectedGames.Count > 0 && _selectedGames.Count <= CompeteMode.GAMES)
		{
			GM.CompeteMode.SetCompeteGames(_selectedGames);
			_content.gameObject.SetActive(false);
			UI.Toast.Show(new Toast.Notification("Compete games selected"));
		}
		else
		{
			UI.Toast.Show(new Toast.Notification("You need to select 10 games"));
		}
	}

	void Awake()
	{
		if(UI.GetComponentInChildren<DebugUtils>() != null)
		{
			SetupToggles ();
			LoadGrid();
		}
	}

	public void OnVersionToggle(bool on)
	{
		DM.Options.versionInfo = on;
		Singleton<DebugUtils>.Instance.ShowDebugInfo (on);
	}
		
	private void SetupToggles()
	{
		// The toggle is set before the listener is attached, so this assignment doesn't run
		// OnVersionToggle; the direct call below applies the stored value once.
		_versionToggle.isOn = DM.Options.versionInfo;

		_versionToggle.onValueChanged.AddListener(OnVersionToggle);
		OnVersionToggle (DM.Options.versionInfo);
	}

	private void LoadGrid()
	{
		List<IGame> games = GM.GetGames ();

		for (int i = 0; i < games.Count; i++)
		{
			Transform instance = Instantiate(_selectButtonPrefab).transform;
			instance.SetParent (_content);

			DebugSelectButton debugSelect = instance.GetComponent<DebugSelectButton>();
			debugSelect.Init (games [i]);

			// debugSelect is declared inside the loop, so each closure keeps its own button.
			instance.GetComponent<Toggle>().onValueChanged.AddListener((bool on) =>
			{
				OnSelect (on, debugSelect);
			});
		}
	}

	private void OnSelect(bool on, DebugSelectButton selection)
	{
		if (on) 
		{
			// At the cap the pick is refused: Unselect turns the toggle off, which raises
			// onValueChanged and re-enters here with on false, and Remove finds no matching id.
			if (_selectedGames.Count < CompeteMode.GAMES)
			{
				_selectedGames.Add (selection.id);
			}
			else
			{
				selection.Unselect ();
			}

		}
		else
		{
			_selectedGames.Remove(selection.id);
		}

		_selected.text = string.Format("{0} / 10", _selectedGames.Count);
	}
}
