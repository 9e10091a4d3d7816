/*
 * Serializable player settings for music, effects, shadows, version overlay and a token.
 */
using System;

[Serializable]
public class OptionsModel : DataBase {
	public bool music = true;
	public bool sfx = true;
	public bool shadows = false;
	public string FBToken;
	public bool versionInfo = true;
}
