// Replacement for DOTween (DG.Tweening.Tween, Tweener, Sequence): a small working tween engine written from its callers and its public docs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    // A tween runs after its delay for Duration x loops (Duration x 1 when nested with infinite loops);
    // Goto renders any position of that time and calls back what was passed. Root tweens are advanced by
    // TweenManager each frame; nested ones by their Sequence.
    public abstract class Tween {
        internal object _target;
        internal float _delay;
        internal float _elapsedDelay;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal Ease _ease = Ease.OutQuad;
        internal bool _isIndependentUpdate;
        internal bool _autoKill = true;
        internal bool _active = true;
        internal bool _isPlaying = true;
        internal bool _isSequenced;
        internal bool _startedUp;
        internal bool _onStartCalled;
        internal bool _isComplete;
        internal float _position;
        internal int _createdFrame;
        internal TweenCallback _onStart;
        internal TweenCallback _onUpdate;
        internal TweenCallback _onComplete;
        internal TweenCallback _onKill;
        internal TweenCallback _onPause;

        internal Tween() {
            _createdFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        // one loop, without the delay
        internal abstract float Duration { get; }

        internal float FullDuration {
            get { return _loops < 0 ? float.PositiveInfinity : Duration * _loops; }
        }

        internal abstract void Startup();

        internal abstract void Render(float from, float to, bool callbacks);

        // back to the start values, ready to play again
        internal virtual void Rewind() {
            _position = 0f;
            _isComplete = false;
        }

        internal virtual void Deactivate() {
            _active = false;
        }

        // the loop and the time inside it at a position (the end of the last loop at the end)
        internal void Split(float position, out int loop, out float local) {
            float duration = Duration;
            if (duration <= 0f) {
                loop = 0;
                local = 0f;
                return;
            }
            if (_loops >= 0 && position >= duration * _loops) {
                loop = _loops - 1;
                local = duration;
                return;
            }
            loop = (int)(position / duration);
            local = position - loop * duration;
        }

        internal void Goto(float position, bool callbacks) {
            if (!_active) {
                return;
            }
            float full = FullDuration;
            // sums of frame times fall a hair short of the end: that close is the end
            position = position > full - 0.0001f ? full : Math.Max(0f, position);
            if (!_startedUp) {
                _startedUp = true;
                Startup();
            }
            if (!_onStartCalled) {
                _onStartCalled = true;
                if (callbacks) {
                    Call(_onStart);
                    if (!_active) {
                        return;
                    }
                }
            }
            float from = _position;
            _position = position;
            Render(from, position, callbacks);
            if (!_active) {
                return;
            }
            if (callbacks) {
                Call(_onUpdate);
                if (!_active) {
                    return;
                }
            }
            if (position >= full && !_isComplete) {
                _isComplete = true;
                if (callbacks) {
                    Call(_onComplete);
                }
            }
        }

        // one frame of a root tween
        internal void Advance(float deltaTime) {
            if (_elapsedDelay < _delay) {
                _elapsedDelay += deltaTime;
                if (_elapsedDelay < _delay) {
                    return;
                }
                deltaTime = _elapsedDelay - _delay;
            }
            Goto(_position + deltaTime, true);
            if (_active && _isComplete) {
                Finish();
            }
        }

        // a root tween at its end: killed, or paused when autoKill is off
        private void Finish() {
            if (_autoKill) {
                DoKill(false);
            } else if (_isPlaying) {
                _isPlaying = false;
                Call(_onPause);
            }
        }

        internal void DoKill(bool complete) {
            if (!_active || _isSequenced) {
                return;
            }
            if (complete) {
                DoComplete();
                if (!_active) {
                    return;
                }
            }
            Deactivate();
            Call(_onKill);
        }

        internal void DoComplete() {
            if (!_active || _isSequenced || _loops < 0) {
                return;
            }
            bool wasComplete = _isComplete;
            _elapsedDelay = _delay;
            Goto(FullDuration, false);
            if (!_active) {
                return;
            }
            if (!wasComplete) {
                _isComplete = true;
                Call(_onComplete);
                if (!_active) {
                    return;
                }
            }
            Finish();
        }

        internal void DoPause() {
            if (!_active || _isSequenced || !_isPlaying) {
                return;
            }
            _isPlaying = false;
            Call(_onPause);
        }

        internal void DoPlay() {
            if (!_active || _isSequenced || _isPlaying || _isComplete) {
                return;
            }
            _isPlaying = true;
        }

        internal void DoRestart(bool includeDelay) {
            if (!_active || _isSequenced) {
                return;
            }
            Rewind();
            _elapsedDelay = includeDelay ? 0f : _delay;
            _isPlaying = true;
        }

        // a callback that throws is logged, as DOTween's safe mode does, and the tween goes on
        internal static void Call(TweenCallback callback) {
            if (callback == null) {
                return;
            }
            try {
                callback();
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween {
        internal TweenPlug _plug;
        internal float _duration;

        internal Tweener() {
        }

        internal override float Duration {
            get { return _duration; }
        }

        internal override void Startup() {
            _plug.Capture();
        }

        internal override void Render(float from, float to, bool callbacks) {
            int loop;
            float local;
            Split(to, out loop, out local);
            float fraction = _duration > 0f ? local / _duration : 1f;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) {
                fraction = 1f - fraction;
            }
            _plug.Apply(EaseCalc.Evaluate(_ease, fraction));
        }

        internal override void Rewind() {
            base.Rewind();
            if (_startedUp) {
                _plug.Apply(0f);
            }
        }

        // From(): the target jumps to the given value now and tweens back to where it was
        internal void ApplyFrom() {
            if (_startedUp) {
                return;
            }
            _startedUp = true;
            _plug.From();
        }
    }

    public sealed class Sequence : Tween {
        private sealed class Item {
            internal float Start;
            internal Tween Tween;
            internal TweenCallback Callback;
            internal bool Fired;
        }

        // float sums of positions: a nested end or callback this close counts as reached
        private const float Epsilon = 0.0001f;

        private List<Item> _items = new List<Item>();
        private bool _sorted = true;
        private float _duration;
        private float _lastInsert;
        private float _renderedAt;

        internal Sequence() {
            _ease = Ease.Linear;
        }

        internal override float Duration {
            get { return _duration; }
        }

        internal void DoInsert(float at, Tween tween) {
            if (tween == null || tween == this || !tween._active || tween._isSequenced) {
                return;
            }
            tween._isSequenced = true;
            tween._isPlaying = true;
            if (tween._loops < 0) {
                tween._loops = 1;
            }
            _items.Add(new Item { Start = at, Tween = tween });
            _sorted = false;
            _lastInsert = at;
            _duration = Math.Max(_duration, at + tween._delay + tween.FullDuration);
        }

        internal void DoInsertCallback(float at, TweenCallback callback, bool first) {
            Item item = new Item { Start = at, Callback = callback };
            if (first) {
                _items.Insert(0, item);
            } else {
                _items.Add(item);
            }
            _sorted = false;
            _lastInsert = at;
        }

        internal void DoAppend(Tween tween) {
            DoInsert(_duration, tween);
        }

        internal void DoJoin(Tween tween) {
            DoInsert(_lastInsert, tween);
        }

        internal void DoAppendInterval(float interval) {
            _lastInsert = _duration;
            _duration += interval;
        }

        // everything moves later by the interval
        internal void DoPrependInterval(float interval) {
            foreach (Item item in _items) {
                item.Start += interval;
            }
            _duration += interval;
            _lastInsert = 0f;
        }

        internal override void Startup() {
            Sort();
        }

        private void Sort() {
            if (!_sorted) {
                _items = _items.OrderBy(item => item.Start).ToList();
                _sorted = true;
            }
        }

        internal override void Render(float from, float to, bool callbacks) {
            int fromLoop, toLoop;
            float fromLocal, toLocal;
            Split(from, out fromLoop, out fromLocal);
            Split(to, out toLoop, out toLocal);
            if (toLoop == fromLoop) {
                RenderLoop(toLoop, toLocal, callbacks);
                return;
            }
            RenderLoop(fromLoop, _duration, callbacks);
            for (int loop = fromLoop + 1; loop <= toLoop && _active; loop++) {
                NewLoop(loop);
                RenderLoop(loop, loop == toLoop ? toLocal : _duration, callbacks);
            }
        }

        private bool Backwards(int loop) {
            return _loopType == LoopType.Yoyo && loop % 2 == 1;
        }

        private void NewLoop(int loop) {
            if (!Backwards(loop)) {
                RewindItems();
            }
            foreach (Item item in _items) {
                item.Fired = false;
            }
            _renderedAt = Backwards(loop) ? _duration : 0f;
        }

        private void RenderLoop(int loop, float local, bool callbacks) {
            bool backwards = Backwards(loop);
            float fraction = _duration > 0f ? local / _duration : 1f;
            if (backwards) {
                fraction = 1f - fraction;
            }
            float at = EaseCalc.Evaluate(_ease, fraction) * _duration;
            RenderAt(at, callbacks && !backwards);
        }

        // the nested tweens at sequence time 'at'; callbacks not yet passed in this loop fire
        private void RenderAt(float at, bool callbacks) {
            Sort();
            bool reverse = at < _renderedAt;
            _renderedAt = at;
            int count = _items.Count;
            for (int k = 0; k < count && _active; k++) {
                Item item = _items[reverse ? count - 1 - k : k];
                if (item.Tween == null) {
                    if (!item.Fired && at >= item.Start - Epsilon) {
                        item.Fired = true;
                        if (callbacks) {
                            Call(item.Callback);
                        }
                    }
                    continue;
                }
                Tween tween = item.Tween;
                float local = at - item.Start - tween._delay;
                if (local > tween.FullDuration - Epsilon) {
                    local = tween.FullDuration;
                }
                if (local < -Epsilon) {
                    if (tween._position > 0f || tween._isComplete) {
                        tween.Rewind();
                    }
                    continue;
                }
                if (tween._isComplete && local >= tween.FullDuration) {
                    continue;
                }
                tween.Goto(local, callbacks);
            }
        }

        private void RewindItems() {
            for (int k = _items.Count - 1; k >= 0; k--) {
                Tween tween = _items[k].Tween;
                if (tween != null && tween._startedUp) {
                    tween.Rewind();
                }
            }
        }

        internal override void Rewind() {
            base.Rewind();
            RewindItems();
            foreach (Item item in _items) {
                item.Fired = false;
            }
            _renderedAt = 0f;
        }

        internal override void Deactivate() {
            base.Deactivate();
            foreach (Item item in _items) {
                if (item.Tween != null) {
                    item.Tween.Deactivate();
                }
            }
        }
    }
}
