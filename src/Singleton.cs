/*
 * On first access, finds a scene object of type T and caches it, under a lock. If no such object
 * exists, it logs an error and returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	private static object _lock = new object();

	public static T Instance
	{
		get
		{
			lock(_lock)
			{
				if (_instance == null)
				{
					_instance = (T) FindObjectOfType(typeof(T));
					
					if (_instance == null)
					{
						Debug.LogError("Singleton not instantiated");
					}
				}
				
				return _instance;
			}
		}
	}
}
