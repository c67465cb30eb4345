// Stand-in for DOTween: tweens that really move values over the engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { } // ColliderUnit's "using" needs the namespace to hold a type
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public object target;
        internal float duration, delay, delayLeft, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, unscaled, started, killed, complete;
        internal TweenCallback onComplete, onUpdate;

        internal abstract void Startup();
        internal abstract void Apply(float t, int loop);
        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Advance(float dt)
        {
            if (killed || complete) return;
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops) { Finish(); return; }
            int loop = duration > 0 ? (int)(elapsed / duration) : 0;
            Goto(duration > 0 ? elapsed / duration - loop : 1, loop);
            onUpdate?.Invoke();
        }

        internal void Goto(float raw, int loop)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(Eval(ease, back ? 1 - raw : raw), loopType == LoopType.Incremental ? loop : 0);
        }

        internal virtual void Finish()
        {
            if (complete) return;
            if (!started) { started = true; Startup(); }
            complete = true;
            Goto(1, Math.Max(loops, 1) - 1);
            onUpdate?.Invoke();
            onComplete?.Invoke();
            Die();
        }

        internal void Die()
        {
            killed = true;
        }

        internal virtual void Rewind(bool includeDelay)
        {
            if (!started) { started = true; Startup(); }
            elapsed = 0; complete = false;
            delayLeft = includeDelay ? delay : 0;
            Goto(0, 0);
        }

        internal static float Eval(Ease e, float x)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            double p = Math.PI;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1 - (float)Math.Cos(x * p / 2);
                case Ease.OutSine: return (float)Math.Sin(x * p / 2);
                case Ease.InOutSine: return -(float)(Math.Cos(p * x) - 1) / 2;
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - (-2 * x + 2) * (-2 * x + 2) / 2;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1 - (1 - x) * (1 - x) * (1 - x);
                case Ease.InOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - (float)Math.Pow(-2 * x + 2, 3) / 2;
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1 + c3 * (float)Math.Pow(x - 1, 3) + c1 * (x - 1) * (x - 1);
                case Ease.InOutBack:
                    const float c2 = c1 * 1.525f;
                    return x < 0.5f ? (2 * x) * (2 * x) * ((c2 + 1) * 2 * x - c2) / 2 : ((2 * x - 2) * (2 * x - 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2;
                default: return 1 - (1 - x) * (1 - x); // OutQuad, DOTween's default
            }
        }
    }

    // Values are handled as float arrays (float, int, Vector2/3, Color all fit).
    public class Tweener : Tween
    {
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] start, end, change;
        internal Func<float, int, float> offset; // shake and punch: start + offset(t, axis)
        internal bool wrapAngles, captured;

        internal override void Startup()
        {
            if (captured) return;
            captured = true;
            start = get();
            if (offset != null) return;
            if (relative) for (int i = 0; i < end.Length; i++) end[i] += start[i];
            if (wrapAngles) for (int i = 0; i < end.Length; i++) end[i] = start[i] + ((end[i] - start[i]) % 360 + 540) % 360 - 180;
            change = new float[end.Length];
            for (int i = 0; i < end.Length; i++) change[i] = end[i] - start[i];
        }

        internal override void Apply(float t, int loop)
        {
            var v = new float[start.Length];
            for (int i = 0; i < v.Length; i++) v[i] = offset != null ? start[i] + offset(t, i) : start[i] + change[i] * (t + loop);
            set(v);
        }

        internal void MakeFrom(bool isRelative)
        {
            float[] cur = get();
            start = (float[])end.Clone();
            if (isRelative || relative) for (int i = 0; i < start.Length; i++) start[i] += cur[i];
            end = cur;
            change = new float[end.Length];
            for (int i = 0; i < end.Length; i++) change[i] = end[i] - start[i];
            captured = true;
            set(start);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();

        public Sequence Insert(float at, Tween t)
        {
            if (t == null) return this;
            DOTween.active.Remove(t);
            t.delay += at; t.delayLeft = t.delay;
            items.Add(t);
            duration = Math.Max(duration, t.delay + t.Full);
            return this;
        }
        public Sequence Join(Tween t) => Insert(0, t);

        internal override void Startup() { }
        internal override void Apply(float t, int loop) { }
        internal override void Advance(float dt)
        {
            if (killed || complete) return;
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            started = true;
            elapsed += dt;
            foreach (Tween t in items) t.Advance(dt);
            onUpdate?.Invoke();
            if (elapsed >= duration && items.TrueForAll(t => t.complete || t.killed)) Finish();
        }
        internal override void Finish()
        {
            if (complete) return;
            started = complete = true;
            foreach (Tween t in items) if (!t.killed) t.Finish();
            onComplete?.Invoke();
            Die();
        }
        internal override void Rewind(bool includeDelay)
        {
            elapsed = 0; complete = false; started = true;
            delayLeft = includeDelay ? delay : 0;
            foreach (Tween t in items) { t.killed = false; t.Rewind(true); }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        // Called by the engine once a frame, after the behaviours' Update.
        internal static void Update()
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && !o) { t.Die(); continue; }
                try { t.Advance(t.unscaled ? EngineLoop.Step : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Die(); }
            }
            active.RemoveAll(t => t.killed);
        }

        internal static Tweener Make(object target, float duration, Func<float[]> get, Action<float[]> set, float[] end)
        {
            var t = new Tweener { target = target, duration = duration, get = get, set = set, end = end };
            active.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, duration, () => new[] { getter() }, v => setter(v[0]), new[] { endValue });
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(null, duration, () => new float[] { getter() }, v => setter((int)Math.Round(v[0])), new float[] { endValue });

        public static Sequence Sequence()
        {
            var s = new Sequence();
            active.Add(s);
            return s;
        }

        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
                if (!t.killed && Equals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops; t.loopType = loopType; return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) { t.delay = delay; t.delayLeft = delay; }
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        // Plays from the given value to the current one; the target jumps to the given value at once.
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener { t.MakeFrom(isRelative); return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Finish();
            t.Die();
        }
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && !t.complete;
        public static void Restart(this Tween t, bool includeDelay = true) { if (t != null && !t.killed) t.Rewind(includeDelay); }
    }

    public static class ShortcutExtensions
    {
        internal static float[] ToFloats(Vector3 v) => new[] { v.x, v.y, v.z };
        internal static Vector3 ToVector3(float[] a) => new Vector3(a[0], a[1], a[2]);
        static readonly System.Random shake = new System.Random(1);

        static Tweener TweenVector3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            DOTween.Make(target, duration, () => ToFloats(get()), v => set(ToVector3(v)), ToFloats(end));
        static Tweener TweenFloat(object target, Func<float> get, Action<float> set, float end, float duration) =>
            DOTween.Make(target, duration, () => new[] { get() }, v => set(v[0]), new[] { end });

        /// <summary>
        /// The snapping argument is ignored in these shortcuts, so positions keep their fractions;
        /// DOTween rounds them to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            TweenVector3(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, end, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, end, duration);
        public static Tweener DOMoveZ(this Transform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.position.z, z => { Vector3 p = t.position; p.z = z; t.position = p; }, end, duration);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, end, duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            TweenVector3(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Tweener tw = local ? TweenVector3(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration)
                               : TweenVector3(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration);
            tw.wrapAngles = mode == RotateMode.Fast;
            // WorldAxisAdd and LocalAxisAdd both just add the given Euler angles to the current
            // ones in this stub, while DOTween rotates around the world or local axes.
            tw.relative = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
            return tw;
        }
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, false, end, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, true, end, duration, mode);
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration) =>
            Rotate(t, false, Quaternion.LookRotation(towards - t.position).eulerAngles, duration, RotateMode.Fast);

        // Punch: swings around the start value and settles back on it.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Tweener tw = TweenVector3(t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration);
            // The elasticity argument is ignored in this stub, unlike DOTween, where it sets how
            // far the punch swings back past the start value.
            tw.offset = (x, i) => punch[i] * (float)Math.Sin(x * Math.PI * Math.Max(vibrato, 1)) * (1 - x);
            tw.ease = Ease.Linear;
            return tw;
        }
        // Shake: random offsets that fade out, back at the start value at the end.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Tweener tw = TweenVector3(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration);
            // Vibrato, randomness and snapping are ignored in this stub: each frame takes a fresh
            // random offset per axis, whereas DOTween uses vibrato to set how many shakes happen
            // and randomness to vary their direction.
            tw.offset = (x, i) => x >= 1 ? 0 : (float)(shake.NextDouble() * 2 - 1) * strength * (fadeOut ? 1 - x : 1);
            tw.ease = Ease.Linear;
            return tw;
        }
        public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            c.transform.DOShakePosition(duration, strength, vibrato, randomness, false, fadeOut).SetTarget(c);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            TweenVector3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, duration);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            TweenFloat(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration);

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            TweenFloat(g, () => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, end, duration);

        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}
