/*
 * Reads and writes this object's serializable fields as JSON through Unity's JsonUtility.
 */
using UnityEngine;

public class DataBase {

	#region Public methods

	public void LoadDataModel(string json)
	{
		JsonUtility.FromJsonOverwrite (json, this);
	}

	public string StoreDataModel()
	{
		return JsonUtility.ToJson (this);
	}

	#endregion
}
