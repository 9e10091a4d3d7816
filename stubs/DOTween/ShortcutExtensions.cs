// Replacement for DOTween (DG.Tweening.ShortcutExtensions, ShortcutExtensions46): the DO* shortcuts that tween a component's property, written from its callers and its public docs.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        // kills the tweens started on this component; returns how many
        public static int DOKill(this Component target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }

        // sends the tweens started on this component to their end; returns how many
        public static int DOComplete(this Component target, bool withCallbacks = false) {
            // withCallbacks is ignored in this stub. DoComplete jumps to the end without firing a
            // sequence's nested callbacks, whereas DOTween fires them when withCallbacks is true.
            int count = 0;
            foreach (Tween tween in TweenManager.Roots()) {
                if (ReferenceEquals(tween._target, target)) {
                    tween.DoComplete();
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// In DOTween, snapping set to true rounds the tweened values to whole numbers. Here it is
        /// ignored, in this shortcut and in every other one below that takes it.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            return AxisTween(target, () => target.localPosition.x, v => {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            return AxisTween(target, () => target.localPosition.y, v => {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) {
            return AxisTween(target, () => target.localPosition.z, v => {
                Vector3 p = target.localPosition;
                p.z = v;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            if (mode == RotateMode.LocalAxisAdd) {
                return AddRotationTween(target, () => target.rotation, q => target.rotation = q, endValue, duration);
            }
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(new ValuePlug<Vector3>(
                () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, Lerp.Of, Lerp.ShortestEuler),
                duration, target);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            if (mode == RotateMode.LocalAxisAdd) {
                return AddRotationTween(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
            }
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(new ValuePlug<Vector3>(
                () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, Lerp.Of, Lerp.ShortestEuler),
                duration, target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration) {
            return AxisTween(target, () => target.localScale.x, v => {
                Vector3 s = target.localScale;
                s.x = v;
                target.localScale = s;
            }, endValue, duration);
        }

        // shakes the local position, fading out, and ends where it started
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false) {
            // randomness and snapping are never passed on, so the shake ignores them, unlike
            // DOTween, which uses randomness to spread the shake directions and rounds values when
            // snapping is true.
            return new TweenerCore<Vector3, Vector3, VectorOptions>(new ShakePlug(target, duration, strength, vibrato), duration, target)
                .SetEase(Ease.Linear);
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 endValue, float duration) {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(new ValuePlug<Vector3>(get, set, endValue, Lerp.Of), duration, target);
        }

        // one axis of a vector; the other axes keep what they are at each step
        private static TweenerCore<Vector3, Vector3, VectorOptions> AxisTween(object target, System.Func<float> get, System.Action<float> set, float endValue, float duration) {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(new ValuePlug<float>(get, set, endValue, Lerp.Of), duration, target);
        }

        // RotateMode.LocalAxisAdd: turns by endValue (degrees, may exceed 360) around the local axes
        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> AddRotationTween(Transform target, System.Func<Quaternion> get, System.Action<Quaternion> set, Vector3 endValue, float duration) {
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(new ValuePlug<Quaternion>(
                get, set, Quaternion.identity, (start, end, t) => start * Quaternion.Euler(endValue * t)), duration, target);
        }
    }

    public static class ShortcutExtensions46 {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
            return new TweenerCore<float, float, FloatOptions>(
                new ValuePlug<float>(() => target.alpha, v => target.alpha = v, endValue, Lerp.Of), duration, target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) {
            return AlphaTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) {
            return new TweenerCore<float, float, FloatOptions>(
                new ValuePlug<float>(() => target.fillAmount, v => target.fillAmount = v, endValue, Lerp.Of), duration, target);
        }

        // blends with the other blendable colour tweens on the image instead of fighting them
        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration) {
            return new TweenerCore<Color, Color, ColorOptions>(
                new BlendColorPlug(() => target.color, c => target.color = c, endValue), duration, target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration) {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) {
            return AlphaTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this RawImage target, float endValue, float duration) {
            return AlphaTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false) {
            return Vector2Tween(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v => {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return Vector2Tween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(new ValuePlug<float>(() => target.anchoredPosition.x, v => {
                Vector2 p = target.anchoredPosition;
                p.x = v;
                target.anchoredPosition = p;
            }, endValue, Lerp.Of), duration, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(new ValuePlug<float>(() => target.anchoredPosition.y, v => {
                Vector2 p = target.anchoredPosition;
                p.y = v;
                target.anchoredPosition = p;
            }, endValue, Lerp.Of), duration, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return Vector2Tween(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        }

        private static TweenerCore<Vector2, Vector2, VectorOptions> Vector2Tween(object target, System.Func<Vector2> get, System.Action<Vector2> set, Vector2 endValue, float duration) {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(new ValuePlug<Vector2>(get, set, endValue, Lerp.Of), duration, target);
        }

        private static TweenerCore<Color, Color, ColorOptions> ColorTween(object target, System.Func<Color> get, System.Action<Color> set, Color endValue, float duration) {
            return new TweenerCore<Color, Color, ColorOptions>(new ValuePlug<Color>(get, set, endValue, Lerp.Of), duration, target);
        }

        // the alpha only; red, green and blue keep what they are at each step
        private static TweenerCore<Color, Color, ColorOptions> AlphaTween(object target, System.Func<Color> get, System.Action<Color> set, float endValue, float duration) {
            return new TweenerCore<Color, Color, ColorOptions>(new ValuePlug<float>(() => get().a, v => {
                Color c = get();
                c.a = v;
                set(c);
            }, endValue, Lerp.Of), duration, target);
        }
    }
}
