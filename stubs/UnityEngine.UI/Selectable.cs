// Stand-in for Unity UI (UnityEngine.UI.Selectable, Button, Toggle, InputField, TouchScreenKeyboardType): not the UI system; plain values, listener lists and a button's persistent calls, the host clicks through Invoke.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
        // Serialized with its persistent calls (those the scene or prefab file holds), which
        // Instantiate copies with their targets pointed at the clones; listeners added at run time
        // are not copied, as in the engine.
        [Serializable]
        public class ButtonClickedEvent {
            [Serializable]
            private class PersistentCall {
                [SerializeField] internal Object _target;
                [SerializeField] internal string _method;
                // the one fixed argument, null for a method without parameters
                [SerializeField] internal string _argument;

                internal MethodInfo Method() {
                    return _target.GetType().GetMethods().First(m => m.Name == _method && m.GetParameters().Length == (_argument == null ? 0 : 1));
                }

                internal void Invoke() {
                    MethodInfo method = Method();
                    method.Invoke(_target, _argument == null ? null : new[] {
                        Convert.ChangeType(_argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture)
                    });
                }
            }

            [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
            private readonly List<Action> _listeners = new List<Action>();

            // stand-in only, for the host's scene builder: a persistent call, as the editor sets one
            public void AddPersistentListener(Action call) {
                _persistentCalls.Add(new PersistentCall { _target = (Object)call.Target, _method = call.Method.Name });
            }

            public void AddPersistentListener<T>(Action<T> call, T argument) {
                _persistentCalls.Add(new PersistentCall {
                    _target = (Object)call.Target, _method = call.Method.Name,
                    _argument = Convert.ToString(argument, CultureInfo.InvariantCulture)
                });
            }

            // stand-in only, for the host: whether a persistent call runs that method of that target
            public bool Calls(Object target, MethodInfo method) {
                return _persistentCalls.Any(call => call._target == target && call.Method() == method);
            }

            public void AddListener(Action call) {
                _listeners.Add(call);
            }

            public void RemoveListener(Action call) {
                _listeners.Remove(call);
            }

            public void RemoveAllListeners() {
                _listeners.Clear();
            }

            // a click: the persistent calls, then every listener in the order added (a listener may
            // change the list)
            public void Invoke() {
                foreach (PersistentCall call in _persistentCalls) {
                    call.Invoke();
                }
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
