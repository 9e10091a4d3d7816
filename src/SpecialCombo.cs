/*
 * Unlocks when every game chosen in the inspector has a high score of at least 1000.
 * RegisterAchievement turns the chosen objects into IGame components and keeps the ids of those
 * found in GM.GetGames. OnCheck then counts how many selected games are at the threshold and
 * compares that with the number of ids.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class SpecialCombo : Achievement
{
	protected const int _goldThreshold = 1000;

	[SerializeField]
	private GameObject[] _selectedGames;
	private List<IGame> _games = new List<IGame>();

	private List<int> _selectedGameIds;

	public override void RegisterAchievement()
	{
		GM.GamesUnlocked += OnCheck;

		var selectedGames = new List<IGame>();

		_games = GM.GetGames();
		foreach (var go in _selectedGames)
		{
			selectedGames.Add(go.GetComponent<IGame>());
		}

		_selectedGameIds = _games.Where(g => selectedGames.Contains(g)).Select(g => g.id).ToList();
	}

	public override void UnRegisterAchievement()
	{
		GM.GamesUnlocked -= OnCheck;
	}

	protected void OnCheck(object sender, System.EventArgs e)
	{
		// The index i in DM.Games is matched against the stored ids, so this relies on each game's
		// id equalling its position there; an empty selection gives 0 >= 0 and unlocks on the
		// first event.
		var gold = DM.Games.Where((g, i) => _selectedGameIds.Contains(i) && g.highScore >= _goldThreshold).ToList().Count;

		if (gold >= _selectedGameIds.Count)
		{
			Unlock();
		}
	}
}
