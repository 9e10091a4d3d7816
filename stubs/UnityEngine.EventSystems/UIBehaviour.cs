// Stand-in for Unity UI (UnityEngine.EventSystems.UIBehaviour): not the UI system; the plain base of the UI components.
namespace UnityEngine.EventSystems {
    public abstract class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() {
        }

        protected virtual void Start() {
        }
    }
}
