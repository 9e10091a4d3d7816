// Stand-in for Unity UI (UnityEngine.EventSystems.PointerEventData and the pointer handler interfaces): not the UI system; no event routing.
namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) {
        }
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerUpHandler {
        void OnPointerUp(PointerEventData eventData);
    }
}
