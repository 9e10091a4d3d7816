/*
 * Root of the saved player state: profile, options, per-game records, challenge lists, avatars and
 * achievements, with a Reset that clears progress.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class DataModel : DataBase {

	public string version;

	// Profile
	public ProfileModel Profile = new ProfileModel();

	// Options
	public OptionsModel Options = new OptionsModel();

	// Games
	public List<GameModel> Games;

	// Challenges
	public int TotalChallenges;
	public List<ChallengeModel> SentChallenges = new List<ChallengeModel>();
	public List<ChallengeModel> ReceivedChallenges = new List<ChallengeModel>();
	public List<ChallengeModel> CompletedChallenges = new List<ChallengeModel>();

	// Unlocked avatars
	public List<int> UnlockedAvatars = new List<int>();

	// Achievements
	public List<int> UnlockedAchievements = new List<int>();
	public List<int> PendingAchievements = new List<int>();

	/// <summary>
	/// Creates 28 game slots, and Reset indexes the same 28, so the list must keep at least that
	/// many.
	/// </summary>
	public DataModel() {
		Games = new List<GameModel>();
		for (int i = 0; i < 28; i++) {
			Games.Add(new GameModel());
		}
	}

	/// <summary>
	/// Version, Options, TotalChallenges and both achievement lists are left unchanged.
	/// </summary>
	public void Reset() {
		Profile.Reset ();

		SentChallenges.Clear ();
		ReceivedChallenges.Clear ();
		CompletedChallenges.Clear ();
		for (int i = 0; i < 28; i++) {
			Games[i].Reset();
		}

		UnlockedAvatars.Clear ();
	}
}
