// Stand-in for Unity UI (UnityEngine.UI.LayoutElement, Mask, GraphicRaycaster): not the UI system; plain values, no layout, masking or raycasts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour {
        [SerializeField] private float _preferredWidth = -1f;
        [SerializeField] private float _preferredHeight = -1f;

        public float preferredHeight {
            get { return _preferredHeight; }
            set { _preferredHeight = value; }
        }

        // DOPreferredSize tweens both sizes
        internal float preferredWidth {
            get { return _preferredWidth; }
            set { _preferredWidth = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour {
    }

    public class GraphicRaycaster : UIBehaviour {
    }
}
