/*
 * Serializable per-game record of best score and locked state, which can be reset to locked.
 */
using System;

[Serializable]
public class GameModel : DataBase {
	public int highScore;
	public bool locked = true;

	public void Reset() {
		highScore = 0;
		locked = true;
	}
}
