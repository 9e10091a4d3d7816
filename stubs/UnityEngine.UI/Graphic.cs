// Stand-in for Unity UI (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text): not the UI renderer; the graphics keep their values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        [SerializeField] private Color _color = Color.white;

        public Color color {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform {
            get { return GetComponent<RectTransform>(); }
        }

        // the Canvas on this object or the nearest parent
        public Canvas canvas {
            get { return GetComponentInParent<Canvas>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic {
    }

    [RequireComponent(typeof(RectTransform))]
    public class Image : MaskableGraphic {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private bool _fillClockwise = true;

        public Sprite sprite {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public float fillAmount {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public bool fillClockwise {
            get { return _fillClockwise; }
            set { _fillClockwise = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RawImage : MaskableGraphic {
        [SerializeField] private Texture _texture;
        [SerializeField] private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture {
            get { return _texture; }
            set { _texture = value; }
        }

        public Rect uvRect {
            get { return _uvRect; }
            set { _uvRect = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Text : MaskableGraphic {
        // width of one character at the default font size (14), for the plain width estimate
        private const float CharWidth = 7f;

        [SerializeField] private string _text = string.Empty;

        public string text {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        // no font is laid out: an estimate from the number of characters
        public float preferredWidth {
            get { return _text.Length * CharWidth; }
        }
    }
}
