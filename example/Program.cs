// The start: plays the engine's part for the game's scripts. It loads the scene (GameScene), runs
// frames at 60 per second of game time and reads commands from standard input, one a line:
//   wait SECONDS            run the game for that long
//   tap X Y                 touch the screen (pixels, origin bottom-left) and let go
//   swipe X1 Y1 X2 Y2       drag from one point to the other and let go
//   swipe2 X1 Y1 X2 Y2 X3 Y3 X4 Y4
//                           two fingers at once: one drags from (X1, Y1) to (X2, Y2), the other
//                           from (X3, Y3) to (X4, Y4); both let go
//   drag X1 Y1 X2 Y2 X3 Y3  drag from the first point through the second to the third and let go
//   hold X Y SECONDS        touch, keep the finger down that long, let go
//   tilt X Y Z              the device's acceleration from now on
//   key NAME                press and release a key (Escape is the back button)
//   trace NAME...           one finger on the UI's pointer handlers (EventSystems): down on the
//                           object named first, over each next one, up
//   click TYPE.MEMBER [N]   on the N-th active component of TYPE (from 0): call its public method
//                           MEMBER, or press its button or toggle MEMBER (a field, or a child
//                           object of that name), as the scene's UI would
//   type TYPE.FIELD TEXT    type the words that follow (a space apart) into the input field FIELD
//                           of the first active component of TYPE
//   screen                  print each active panel's type and the texts it shows
//   quit                    stop (the end of the input does too); the app is left, so it saves
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program {
    private const float Frame = 1f / 60f;

    public static int Main() {
        GameScene.Load();
        Run(Frame);
        string line;
        while ((line = Console.ReadLine()) != null && !Engine.QuitRequested) {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) {
                continue;
            }
            if (words[0] == "quit") {
                break;
            }
            try {
                Command(words);
            } catch (Exception e) {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // the user leaves the app: the device pauses it (the game saves)
        if (!Engine.QuitRequested) {
            Engine.ApplicationPause(true);
        }
        return 0;
    }

    private static void Command(string[] words) {
        switch (words[0]) {
            case "wait":
                Run(Number(words, 1));
                break;
            case "tap":
                Touch(Point(words, 1), Point(words, 1), 3 * Frame);
                break;
            case "swipe":
                Touch(Point(words, 1), Point(words, 3), 10 * Frame);
                break;
            case "swipe2":
                Touch(new[] { Point(words, 1), Point(words, 5) }, new[] { Point(words, 3), Point(words, 7) }, 10 * Frame);
                break;
            case "drag":
                Touch(Point(words, 1), Point(words, 3), 10 * Frame, false);
                Touch(Point(words, 3), Point(words, 5), 10 * Frame);
                break;
            case "hold":
                Touch(Point(words, 1), Point(words, 1), Number(words, 3));
                break;
            case "tilt":
                Engine.SetAcceleration(new Vector3(Number(words, 1), Number(words, 2), Number(words, 3)));
                Run(Frame);
                break;
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Engine.SetKey(key, true);
                Run(Frame);
                Engine.SetKey(key, false);
                Run(Frame);
                break;
            case "trace":
                Trace(words.Skip(1).ToArray());
                break;
            case "click":
                Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                Run(Frame);
                break;
            case "type":
                string[] field = words[1].Split('.');
                GameScene.Get<InputField>(ActiveComponent(field[0], 0), field[1]).text = string.Join(" ", words.Skip(2));
                Run(Frame);
                break;
            case "screen":
                Console.Write(Screen());
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>
    /// Runs frames for that much game time.
    /// </summary>
    public static void Run(float seconds) {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Frame)); i++) {
            Engine.Step(Frame);
        }
    }

    /// <summary>
    /// One finger goes down at a (or is already there), moves to b over that time, and lifts unless
    /// told not to.
    /// </summary>
    public static void Touch(Vector2 a, Vector2 b, float seconds, bool lift = true) {
        Touch(new[] { a }, new[] { b }, seconds, lift);
    }

    /// <summary>
    /// Fingers 0, 1 ... go down at once, each at its a (or are already there), move together to
    /// their b over that time, and lift unless told not to.
    /// </summary>
    public static void Touch(Vector2[] a, Vector2[] b, float seconds, bool lift = true) {
        int frames = Math.Max(1, (int)Math.Round(seconds / Frame));
        for (int i = 0; i <= frames; i++) {
            for (int finger = 0; finger < a.Length; finger++) {
                Engine.SetTouch(finger, a[finger] + (b[finger] - a[finger]) * ((float)i / frames), true);
            }
            Engine.Step(Frame);
        }
        if (!lift) {
            return;
        }
        for (int finger = 0; finger < a.Length; finger++) {
            Engine.SetTouch(finger, b[finger], false);
        }
        Run(2 * Frame);
    }

    /// <summary>
    /// One finger goes down on the first named object, passes over the others and lifts, as the
    /// EventSystem reports it to their pointer handlers. Of the active objects with a name that
    /// handle pointer events, the one built last is under the finger (drawn on top).
    /// </summary>
    public static void Trace(string[] names) {
        var data = new PointerEventData(EventSystem.current);
        GameObject pressed = null;
        foreach (string name in names) {
            var hovered = Engine.FindAll<IPointerEnterHandler>().Cast<Component>()
                .LastOrDefault(c => c.name == name && Active(c.transform));
            if (hovered == null) {
                throw new ArgumentException("no active pointer handler " + name);
            }
            hovered.GetComponent<IPointerEnterHandler>().OnPointerEnter(data);
            if (pressed == null) {
                pressed = hovered.gameObject;
                pressed.GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
            }
            Run(6 * Frame);
        }
        pressed.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
        Run(2 * Frame);
    }

    /// <summary>
    /// Calls a public method of the n-th active component of that type (through the scene's button
    /// that calls it, if one does), or presses its button or toggle: a field that holds one (or
    /// holds an object with one), else its active child object of that name.
    /// </summary>
    public static void Click(string target, int n) {
        string[] parts = target.Split('.');
        var component = ActiveComponent(parts[0], n);
        var method = component.GetType().GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
        if (method != null) {
            var caller = Engine.FindAll<Button>().FirstOrDefault(b => b.onClick.Calls(component, method));
            if (caller != null) {
                Press(caller);
            } else {
                method.Invoke(component, null);
            }
            return;
        }
        var field = component.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var pressed = field != null ? (field.GetValue(component) as Component)?.GetComponent<Selectable>()
            : component.GetComponentsInChildren<Selectable>().FirstOrDefault(s => s.name == parts[1]);
        if (pressed == null) {
            throw new ArgumentException(parts[1] + " is neither a public method nor an active button or toggle of " + parts[0]);
        }
        Press(pressed);
    }

    // the n-th active component of that type (or of a type based on it)
    private static MonoBehaviour ActiveComponent(string type, int n) {
        var component = Engine.FindAll<MonoBehaviour>().Where(c => Is(c.GetType(), type) && Active(c.transform))
            .ElementAtOrDefault(n);
        if (component == null) {
            throw new ArgumentException("no active " + type + " number " + n);
        }
        return component;
    }

    /// <summary>
    /// A press, as the EventSystem passes it on: an active, interactable button or toggle becomes
    /// the selected object and is clicked; any other does nothing.
    /// </summary>
    private static void Press(Selectable pressed) {
        if (!Active(pressed.transform) || !pressed.interactable) {
            return;
        }
        EventSystem.current.SetSelectedGameObject(pressed.gameObject);
        if (pressed is Toggle toggle) {
            toggle.isOn = !toggle.isOn;
        } else {
            ((Button)pressed).onClick.Invoke();
        }
    }

    /// <summary>
    /// Each active panel (and the toast) with the texts it shows, its nested panels' texts under
    /// them.
    /// </summary>
    public static string Screen() {
        var text = new System.Text.StringBuilder();
        foreach (var panel in Engine.FindAll<MonoBehaviour>().Where(c => (c is PanelBase || c is Toast) && Active(c.transform))) {
            var labels = panel.GetComponentsInChildren<Text>()
                .Where(label => Owner(label.transform) == panel && !string.IsNullOrEmpty(label.text)).ToList();
            if (panel is Toast && labels.Count == 0) {
                continue;
            }
            text.AppendLine("[" + panel.GetType().Name + "]");
            foreach (var label in labels) {
                text.AppendLine("  " + label.text.Replace("\n", " "));
            }
        }
        return text.ToString();
    }

    private static MonoBehaviour Owner(Transform t) {
        for (; t != null; t = t.parent) {
            var owner = t.GetComponent<PanelBase>() ?? (MonoBehaviour)t.GetComponent<Toast>();
            if (owner != null) {
                return owner;
            }
        }
        return null;
    }

    private static bool Is(Type type, string name) {
        return type != null && (type.Name == name || Is(type.BaseType, name));
    }

    private static bool Active(Transform t) {
        for (; t != null; t = t.parent) {
            if (!t.gameObject.activeSelf) {
                return false;
            }
        }
        return true;
    }

    private static float Number(string[] words, int i) {
        return float.Parse(words[i], CultureInfo.InvariantCulture);
    }

    private static Vector2 Point(string[] words, int i) {
        return new Vector2(Number(words, i), Number(words, i + 1));
    }
}
