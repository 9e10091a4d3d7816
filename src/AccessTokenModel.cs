/*
 * Serializable record of an access token with its owner, expiry, permissions and refresh time.
 */
using System;

[Serializable]
public class AccessTokenModel : DataBase {
	public string access_token;
	public string user_id;
	public string expiration_timestamp;
	public string permissions;
	public string last_refresh;
}
