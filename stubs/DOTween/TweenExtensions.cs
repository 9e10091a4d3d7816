// Replacement for DOTween (DG.Tweening.TweenSettingsExtensions, TweenExtensions): the chained settings and controls of a tween, written from its callers and its public docs.
namespace DG.Tweening {
    public static class TweenSettingsExtensions {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
            if (t != null && t._active) {
                t._autoKill = autoKillOnCompletion;
            }
            return t;
        }

        // -1: forever (once when nested in a sequence)
        public static T SetLoops<T>(this T t, int loops) where T : Tween {
            if (t != null && t._active && !t._isSequenced) {
                t._loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            if (t != null && t._active && !t._isSequenced) {
                t._loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
                t._loopType = loopType;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            if (t != null && t._active) {
                t._ease = ease;
            }
            return t;
        }

        // true: runs on unscaled time, so Time.timeScale does not slow or stop it
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
            if (t != null && t._active) {
                t._isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        // on a Sequence the delay is an interval before its contents (as PrependInterval)
        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            if (t == null || !t._active || t._startedUp) {
                return t;
            }
            Sequence sequence = t as Sequence;
            if (sequence != null) {
                sequence.DoPrependInterval(delay);
            } else {
                t._delay = delay;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null && t._active) {
                t._onStart = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null && t._active) {
                t._onUpdate = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null && t._active) {
                t._onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null && t._active) {
                t._onKill = action;
            }
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null && t._active) {
                t._onPause = action;
            }
            return t;
        }

        // the target jumps to the given value now and tweens back to its current value
        public static T From<T>(this T t) where T : Tweener {
            if (t != null && t._active) {
                t.ApplyFrom();
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) {
            if (s != null && s._active) {
                s.DoAppend(t);
            }
            return s;
        }

        // at the time of the last tween, callback or interval added
        public static Sequence Join(this Sequence s, Tween t) {
            if (s != null && s._active) {
                s.DoJoin(t);
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) {
            if (s != null && s._active) {
                s.DoInsertCallback(s.Duration, callback, false);
            }
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) {
            if (s != null && s._active) {
                s.DoInsertCallback(0f, callback, true);
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) {
            if (s != null && s._active) {
                s.DoAppendInterval(interval);
            }
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval) {
            if (s != null && s._active) {
                s.DoPrependInterval(interval);
            }
            return s;
        }
    }

    public static class TweenExtensions {
        // complete: first sends it to its end (with OnComplete)
        public static void Kill(this Tween t, bool complete = false) {
            if (t != null) {
                t.DoKill(complete);
            }
        }

        // to the end at once (nested callbacks are skipped), then OnComplete
        public static void Complete(this Tween t) {
            if (t != null) {
                t.DoComplete();
            }
        }

        public static T Pause<T>(this T t) where T : Tween {
            if (t != null) {
                t.DoPause();
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween {
            if (t != null) {
                t.DoPlay();
            }
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true) {
            if (t != null) {
                t.DoRestart(includeDelay);
            }
        }
    }
}
