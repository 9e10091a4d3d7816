/*
 * Serializable player profile. Reset zeroes level, scores and avatar but keeps name and
 * linked-account fields.
 */
using System;

[Serializable]
public class ProfileModel : DataBase {
	public string name = string.Empty;
	public int level = 0;
	public int score = 0;
	public int highScore = 0;
	public string fbID = null;
	public string fbPictureUrl = string.Empty;
	public int avatar = 0;

	public void Reset() {
		level = 0;
		score = 0;
		highScore = 0;
		avatar = 0;
	}
}
