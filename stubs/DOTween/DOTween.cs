// Replacement for DOTween (DG.Tweening.DOTween, DOVirtual, Ease, LoopType, RotateMode and the frame updater): a small working tween engine written from its callers and its public docs.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
    /// <summary>
    /// Only some of DOTween's eases are here: InCubic, the InOut curves and others are absent, so
    /// an ease missing from this list does not compile against this stub.
    /// </summary>
    public enum Ease {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutCubic,
        InExpo,
        OutExpo,
        InBack,
        OutBack,
        InBounce,
        OutBounce
    }

    /// <summary>
    /// DOTween's third loop type, Incremental, is absent here.
    /// </summary>
    public enum LoopType {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only two of DOTween's rotate modes are here; FastBeyond360 and WorldAxisAdd are absent.
    /// </summary>
    public enum RotateMode {
        Fast,
        LocalAxisAdd
    }

    public static class DOTween {
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
            return new TweenerCore<int, int, NoOptions>(
                new ValuePlug<int>(() => getter(), v => setter(v), endValue, Lerp.Of), duration, null);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(
                new ValuePlug<Vector2>(() => getter(), v => setter(v), endValue, Lerp.Of), duration, null);
        }

        public static TweenerCore<Rect, Rect, RectOptions> To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration) {
            return new TweenerCore<Rect, Rect, RectOptions>(
                new ValuePlug<Rect>(() => getter(), v => setter(v), endValue, Lerp.Of), duration, null);
        }

        public static Sequence Sequence() {
            return new Sequence();
        }

        // kills the tweens with this target (or this tween itself); returns how many
        public static int Kill(object targetOrId, bool complete = false) {
            if (targetOrId == null) {
                return 0;
            }
            int count = 0;
            foreach (Tween tween in TweenManager.Roots()) {
                if (ReferenceEquals(tween, targetOrId) || ReferenceEquals(tween._target, targetOrId)) {
                    tween.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        public static int KillAll(bool complete = false) {
            List<Tween> tweens = TweenManager.Roots();
            foreach (Tween tween in tweens) {
                tween.DoKill(complete);
            }
            return tweens.Count;
        }

        public static int PauseAll() {
            int count = 0;
            foreach (Tween tween in TweenManager.Roots()) {
                if (tween._active && tween._isPlaying) {
                    tween.DoPause();
                    count++;
                }
            }
            return count;
        }

        public static int PlayAll() {
            int count = 0;
            foreach (Tween tween in TweenManager.Roots()) {
                if (tween._active && !tween._isPlaying && !tween._isComplete) {
                    tween.DoPlay();
                    count++;
                }
            }
            return count;
        }
    }

    public static class DOVirtual {
        // the callback after 'delay' seconds, of unscaled time unless ignoreTimeScale is false
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
            Sequence sequence = DOTween.Sequence();
            sequence.DoAppendInterval(delay);
            sequence._onComplete = callback;
            sequence._isIndependentUpdate = ignoreTimeScale;
            return sequence;
        }
    }

    // the ease curves: t in 0..1 of the time, result 0..1 of the change (OutBack overshoots)
    internal static class EaseCalc {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t) {
            if (t <= 0f) {
                return 0f;
            }
            if (t >= 1f) {
                return 1f;
            }
            switch (ease) {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.OutCubic: {
                    float u = 1f - t;
                    return 1f - u * u * u;
                }
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack: {
                    float u = t - 1f;
                    return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                }
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                default:
                    return t;
            }
        }

        private static float OutBounce(float t) {
            if (t < 1f / 2.75f) {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f) {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f) {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    // every root tween (not nested in a sequence), advanced each frame by a hidden updater object
    internal static class TweenManager {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenUpdater _updater;

        static TweenManager() {
            Engine.Resetting += Clear;
        }

        internal static void Add(Tween tween) {
            if (_updater == null) {
                // DOTween keeps its updater object across scene loads with DontDestroyOnLoad, but
                // this stub does not. A scene load destroys this object, after which _updater
                // compares equal to null, and only the next Add makes a new one.
                _updater = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            }
            _tweens.Add(tween);
        }

        // the live root tweens, a copy (callbacks may add or kill tweens)
        internal static List<Tween> Roots() {
            return _tweens.FindAll(tween => tween._active && !tween._isSequenced);
        }

        // tweens made this frame start moving on the next one
        internal static void Update() {
            int frame = Time.frameCount;
            foreach (Tween tween in Roots()) {
                if (!tween._active || tween._isSequenced || !tween._isPlaying || tween._createdFrame == frame) {
                    continue;
                }
                UnityEngine.Object target = tween._target as UnityEngine.Object;
                if (!ReferenceEquals(target, null) && target == null) {
                    tween.Deactivate();
                    continue;
                }
                tween.Advance(tween._isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            _tweens.RemoveAll(tween => !tween._active || tween._isSequenced);
        }

        private static void Clear() {
            foreach (Tween tween in _tweens) {
                tween.Deactivate();
            }
            _tweens.Clear();
        }
    }

    internal sealed class TweenUpdater : MonoBehaviour {
        private void Update() {
            TweenManager.Update();
        }
    }
}
