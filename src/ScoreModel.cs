/*
 * One score row holding rank, name, score text, picture and the picture's URL.
 */
using UnityEngine;

[System.Serializable]
public class ScoreModel : DataBase {
	public Texture2D image;
	public string rank;
	public string name;
	public string score;
	public string imageUrl;
}
