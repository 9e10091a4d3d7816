// Stand-in for Unity UI (UnityEngine.UI.ScrollRect): not the UI system; keeps content, velocity and position, no drag physics.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    /// <summary>
    /// Position is a stored value; setting it moves no content, unlike Unity, where it reads and
    /// moves the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour {
        [SerializeField] private RectTransform _content;
        [SerializeField] private bool _vertical = true;
        private Vector2 _velocity;
        private float _verticalNormalizedPosition = 1f;

        public RectTransform content {
            get { return _content; }
            set { _content = value; }
        }

        public bool vertical {
            get { return _vertical; }
            set { _vertical = value; }
        }

        public Vector2 velocity {
            get { return _velocity; }
            set { _velocity = value; }
        }

        // 0 at the bottom, 1 at the top
        public float verticalNormalizedPosition {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = value; }
        }

        protected virtual void LateUpdate() {
        }

        public virtual void OnDrag(PointerEventData eventData) {
        }

        public virtual void OnEndDrag(PointerEventData eventData) {
        }
    }
}
