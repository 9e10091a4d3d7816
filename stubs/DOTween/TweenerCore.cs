// Replacement for DOTween (DG.Tweening.Core.TweenerCore, DOGetter, DOSetter and the plug-in option types): a small working tween engine written from its callers and its public docs.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core {
    /// <summary>
    /// Values move through a TweenPlug held by the tweener, not through the getter, setter,
    /// startValue, endValue and plugOptions fields that DOTween's TweenerCore exposes: Capture
    /// reads the start, Apply writes each eased fraction and From swaps the direction.
    /// </summary>
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // T1: the type of the tweened property, T2: the type of the end value
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
        internal TweenerCore(TweenPlug plug, float duration, object target) {
            _plug = plug;
            _duration = duration;
            _target = target;
        }
    }
}

namespace DG.Tweening.Plugins.Options {
    public struct NoOptions {
    }

    /// <summary>
    /// Empty here, so no plug-in setting such as snapping, axis constraint or alpha only can be
    /// given; in DOTween these option structs carry those fields.
    /// </summary>
    public struct FloatOptions {
    }

    public struct VectorOptions {
    }

    public struct ColorOptions {
    }

    public struct RectOptions {
    }

    public struct QuaternionOptions {
    }
}

namespace DG.Tweening {
    // reads the start value, applies an eased fraction (0 = start, 1 = end; beyond for overshooting eases)
    internal abstract class TweenPlug {
        internal abstract void Capture();

        internal abstract void Apply(float t);

        internal abstract void From();
    }

    internal sealed class ValuePlug<T> : TweenPlug {
        private readonly Func<T> _get;
        private readonly Action<T> _set;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _endFromStart;
        private T _start;
        private T _end;

        internal ValuePlug(Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp, Func<T, T, T> endFromStart = null) {
            _get = get;
            _set = set;
            _end = end;
            _lerp = lerp;
            _endFromStart = endFromStart;
        }

        internal override void Capture() {
            _start = _get();
            if (_endFromStart != null) {
                _end = _endFromStart(_start, _end);
            }
        }

        // exactly the start and end values at 0 and 1
        internal override void Apply(float t) {
            _set(t == 0f ? _start : t == 1f ? _end : _lerp(_start, _end, t));
        }

        internal override void From() {
            T from = _end;
            _end = _get();
            _start = from;
            _set(from);
        }
    }

    // DOBlendableColor: adds its own change to the colour, so other colour tweens on it still count
    internal sealed class BlendColorPlug : TweenPlug {
        private readonly Func<Color> _get;
        private readonly Action<Color> _set;
        private Color _start;
        private Color _end;
        private Color _applied;

        internal BlendColorPlug(Func<Color> get, Action<Color> set, Color end) {
            _get = get;
            _set = set;
            _end = end;
        }

        internal override void Capture() {
            _start = _get();
            _applied = _start;
        }

        internal override void Apply(float t) {
            Color value = Lerp.Of(_start, _end, t);
            Color current = _get();
            _set(new Color(current.r + value.r - _applied.r, current.g + value.g - _applied.g,
                current.b + value.b - _applied.b, current.a + value.a - _applied.a));
            _applied = value;
        }

        internal override void From() {
            Color from = _end;
            _end = _get();
            _start = from;
            _applied = from;
            _set(from);
        }
    }

    // DOShakePosition: a random offset per vibration, fading out, back to the start at the end
    internal sealed class ShakePlug : TweenPlug {
        private readonly Transform _transform;
        private readonly float _strength;
        private readonly int _shakes;
        private readonly System.Random _random = new System.Random();
        private Vector3 _start;
        private int _shake = -1;
        private Vector3 _direction;

        internal ShakePlug(Transform transform, float duration, float strength, int vibrato) {
            _transform = transform;
            _strength = strength;
            _shakes = Math.Max(1, (int)Math.Round(vibrato * duration));
        }

        internal override void Capture() {
            _start = _transform.localPosition;
        }

        /// <summary>
        /// Every vibration takes a fully random direction, and the offset always fades straight
        /// with t; DOTween's DOShakePosition bounds each direction by a randomness angle (90 by
        /// default) and fades only while fadeOut is true.
        /// </summary>
        internal override void Apply(float t) {
            if (t <= 0f || t >= 1f) {
                _transform.localPosition = _start;
                return;
            }
            int shake = (int)(t * _shakes);
            if (shake != _shake) {
                _shake = shake;
                _direction = new Vector3((float)_random.NextDouble() * 2f - 1f, (float)_random.NextDouble() * 2f - 1f,
                    (float)_random.NextDouble() * 2f - 1f).normalized;
            }
            _transform.localPosition = _start + _direction * (_strength * (1f - t));
        }

        internal override void From() {
            Capture();
        }
    }

    // unclamped interpolations, so overshooting eases (OutBack) overshoot
    internal static class Lerp {
        internal static float Of(float a, float b, float t) {
            return a + (b - a) * t;
        }

        internal static int Of(int a, int b, float t) {
            return (int)Math.Round(a + (b - a) * (double)t);
        }

        internal static Vector2 Of(Vector2 a, Vector2 b, float t) {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Vector3 Of(Vector3 a, Vector3 b, float t) {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Of(Color a, Color b, float t) {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Rect Of(Rect a, Rect b, float t) {
            return new Rect(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.width + (b.width - a.width) * t,
                a.height + (b.height - a.height) * t);
        }

        // the end angles moved by whole turns to the nearest of the start angles (RotateMode.Fast)
        internal static Vector3 ShortestEuler(Vector3 start, Vector3 end) {
            return new Vector3(start.x + AngleDelta(start.x, end.x), start.y + AngleDelta(start.y, end.y),
                start.z + AngleDelta(start.z, end.z));
        }

        private static float AngleDelta(float from, float to) {
            float delta = (to - from) % 360f;
            if (delta > 180f) {
                delta -= 360f;
            } else if (delta < -180f) {
                delta += 360f;
            }
            return delta;
        }
    }
}
