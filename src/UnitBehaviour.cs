/*
 * Base behaviour giving subclasses a cached Transform and shortcuts to the UI and game singletons
 * and to DataManager's data and localization models.
 */
using UnityEngine;

public class UnitBehaviour : MonoBehaviour
{	
    private Transform _transform;

    public new Transform transform {
        get  {
            // Looked up once, then reused.
            if (_transform == null) {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }
	
    public UIManager UI {
		get { return Singleton<UIManager>.Instance; }
    }

	public GameManager GM {
		get { return Singleton<GameManager>.Instance; }
	}

	public DataModel DM {
		get { return Singleton<DataManager>.Instance._data; }
	}

	public LocalizationModel LM {
		get { return Singleton<DataManager>.Instance._localizationData; }
	}
}
