using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Class to manage the achievements, load them al init them
/// </summary>
public class AchievementsManager : UnitBehaviour {

	[SerializeField]
	private List<Achievement> _achievements = new List<Achievement>();

	public event EventHandler AchievementUnlocked;
	public event EventHandler AchievementsLocked;

	/// <summary>
	/// Throws the event when an achievement is unlocked
	/// </summary>
	public void OnAchievementUnlocked() {
		var handler = AchievementUnlocked;
		if(handler != null) {
			handler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Throws the event when all the achievements are locked
	/// </summary>
	protected void OnAchievementsLocked() {
		var handler = AchievementsLocked;
		if(handler != null) {
			handler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Initialize the achievements, laod and init all of them, subscribe to the OnSignIn
	/// </summary>
	public void Initialize () {
		LoadAchievementData();
		GM.Social.SignIn += OnSignIn;
	}

	/// <summary>
	/// Gets the all achievements.
	/// </summary>
	/// <returns>The all achievements.</returns>
	public List<Achievement> GetAllAchievements () {
		return _achievements;
	}

	/// <summary>
	/// Resets all achievements, clear Unlocked and Pending achievements and reload all achievements
	/// </summary>
	public void ResetAllAchievements () {
		// Clearing stored state before reloading lets Init see every achievement as locked.
		DM.UnlockedAchievements.Clear();
		DM.PendingAchievements.Clear();

		LoadAchievementData();

		OnAchievementsLocked();
	}

	/// <summary>
	/// Loads the achievement data.
	/// </summary>
	private void LoadAchievementData () {
		foreach (var ach in _achievements) {
			ach.Init();
		}
	}

	/// <summary>
	/// Loads the scores and unlock the pending achievements
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private void OnSignIn(bool success) {
		if (success) {
			UnlockPendingAchievements();
			// Leaderboards start only after a successful sign-in.
			GM.Leaderboards.Initialize();
		}
	}

	/// <summary>
	/// Check the pending achievements and with the ids order the achievements and try to unlock them
	/// </summary>
	private void UnlockPendingAchievements() {
		// Pending ids index the list directly, so _achievements must be ordered so that element i
		// has id i; an id past the list end throws.
		foreach (var id in DM.PendingAchievements) {
			if(_achievements[id].id == id) {
				_achievements[id].Unlock();
			}
			else {
				Debug.LogError ("Check achievements order by ID!");
			}
		}
	}
}
