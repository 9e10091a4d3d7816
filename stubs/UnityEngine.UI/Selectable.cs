// Stand-in for Unity UI (UnityEngine.UI.Selectable, Button, Toggle, InputField, TouchScreenKeyboardType): not the UI system; plain values and listener lists, the host clicks through Invoke.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : UIBehaviour {
        [SerializeField] private bool _interactable = true;

        public bool interactable {
            get { return _interactable; }
            set { _interactable = value; }
        }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent {
            private readonly List<Action> _listeners = new List<Action>();

            public void AddListener(Action call) {
                _listeners.Add(call);
            }

            public void RemoveListener(Action call) {
                _listeners.Remove(call);
            }

            public void RemoveAllListeners() {
                _listeners.Clear();
            }

            // a click: every listener in the order added (a listener may change the list)
            public void Invoke() {
                foreach (Action call in _listeners.ToArray()) {
                    call();
                }
            }
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick {
            get { return _onClick; }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        public class ToggleEvent {
            private readonly List<Action<bool>> _listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call) {
                _listeners.Add(call);
            }

            public void Invoke(bool value) {
                foreach (Action<bool> call in _listeners.ToArray()) {
                    call(value);
                }
            }
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool _isOn;

        // a change of value calls the onValueChanged listeners
        public bool isOn {
            get { return _isOn; }
            set {
                if (_isOn == value) {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            isOn = !isOn;
        }
    }

    public class InputField : Selectable {
        [SerializeField] private string _text = string.Empty;
        private TouchScreenKeyboardType _keyboardType;

        public string text {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public TouchScreenKeyboardType keyboardType {
            get { return _keyboardType; }
            set { _keyboardType = value; }
        }
    }
}

namespace UnityEngine {
    public enum TouchScreenKeyboardType {
        ASCIICapable = 1
    }
}
