/*
 * Serializable record of one challenge and its opponent, equal by id alone, that expires thirty
 * days after its timestamp.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChallengeModel : DataBase, IEquatable<ChallengeModel> {
	private const double EXPIRE_DAYS = 30.0;

	public string id;
	public bool challenger;
	public string timeStamp;
	public int score;
	public string opponentID;
	public string opponentName;
	public string opponentPicture;
	public int opponentScore;
	public List<int> games = new List<int>();

	/// <summary>
	/// Only id is compared, so records with different scores or opponent fields still count as
	/// equal.
	/// </summary>
	public bool Equals(ChallengeModel other) {
		return this.id == other.id;
	}

	public bool HasExpired() {
		DateTime completeTime = new DateTime ();
		// A null or unparseable timestamp returns false, so that challenge never expires.
		if (DateTime.TryParse (this.timeStamp, out completeTime)) {
			DateTime expirationTime = completeTime.AddDays (EXPIRE_DAYS).ToUniversalTime ();
			return (expirationTime < DateTime.UtcNow);
		}
		return false;
	}
}
