// Stand-in for Unity UI (UnityEngine.EventSystems.EventSystem): not the UI system; holds the drag threshold and the selected object.
namespace UnityEngine.EventSystems {
    public class EventSystem : UIBehaviour {
        private static EventSystem _current;

        private int _pixelDragThreshold = 10;
        private GameObject _currentSelectedGameObject;

        // the one event system: the last enabled, else one made on first use
        public static EventSystem current {
            get {
                if (_current == null) {
                    _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
        }

        public int pixelDragThreshold {
            get { return _pixelDragThreshold; }
            set { _pixelDragThreshold = value; }
        }

        public GameObject currentSelectedGameObject {
            get { return _currentSelectedGameObject; }
        }

        // the host selects the object it clicks, as a pointer press on a Selectable would
        public void SetSelectedGameObject(GameObject selected) {
            _currentSelectedGameObject = selected;
        }

        private void OnEnable() {
            _current = this;
        }
    }
}
