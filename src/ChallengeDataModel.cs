/*
 * Serializable challenge payload with a score, per-game values and a reply score and ID.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChallengeDataModel : DataBase {
	public int score;
	public List<int> games = new List<int>();
	public int replyScore;
	public string replyID;
}
