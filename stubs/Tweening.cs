// Replacement for DOTween (DG.Tweening): real tweens driven once a frame by the Host loop, as
// shared/STANDIN.md describes. Own code written from the callers in src/; not DOTween's source.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutExpo, InBack, OutBack, Flash, OutFlash }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum ShakeRandomnessMode { Full, Harmonic }

    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal float duration;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, unscaled, active = true, playing = true, complete, setUp, relative;
        internal float elapsed;
        internal Sequence owner;
        internal TweenCallback onComplete, onUpdate;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal virtual void Setup() { }
        internal virtual void Apply(float easedFraction) { }

        /// <summary>Renders the tween at a position in seconds over all its loops.</summary>
        internal virtual void Goto(float pos)
        {
            if (!setUp) { setUp = true; Setup(); }
            int loop;
            float local;
            if (duration <= 0) { loop = Math.Max(loops - 1, 0); local = 1; }
            else
            {
                pos = Math.Min(Math.Max(pos, 0), FullDuration);
                loop = (int)Math.Floor(pos / duration);
                local = pos / duration - loop;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; local = 1; }
            }
            completedLoops = loop;
            bool reversed = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(Eases.Eval(ease, reversed ? 1 - local : local));
        }

        internal virtual void Rewind() { if (setUp) Goto(0); }

        internal void Tick(float scaled, float unscaledDelta)
        {
            if (!active || !playing || complete) return;
            if (target is Object o && o == null || !(link is null) && link == null) { this.Kill(); return; }
            elapsed += unscaled ? unscaledDelta : scaled;
            bool done = loops >= 0 && elapsed >= FullDuration - 1e-5f;
            if (done) elapsed = FullDuration;
            try
            {
                Goto(elapsed);
                onUpdate?.Invoke();
                if (done) Finish();
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Finish()
        {
            complete = true;
            playing = false;
            completedLoops = loops;
            if (autoKill) this.Kill();
            onComplete?.Invoke();
        }

        public YieldInstruction WaitForCompletion() => new TweenWait(this);

        sealed class TweenWait : YieldInstruction
        {
            readonly Tween tween;
            internal TweenWait(Tween t) { tween = t; }
            internal override bool KeepWaiting => tween.active && !tween.complete;
            internal override bool CheckedAtOnce => true;
        }
    }

    public class Tweener : Tween { }

    public sealed class TweenerCore<T> : Tweener
    {
        internal Func<T> getter;
        internal Action<T> setter;
        internal Func<T, T, float, T> lerp;
        internal Func<T, T, T> add, fix;
        internal T start, end;
        bool hasFrom;
        T from;

        internal override void Setup()
        {
            start = hasFrom ? from : getter();
            if (relative) end = add(start, end);
            if (fix != null) end = fix(start, end);
        }
        internal override void Apply(float e) => setter(lerp(start, end, e));

        public TweenerCore<T> From(T value)
        {
            hasFrom = true;
            from = value;
            setter(value);
            return this;
        }
    }

    /// <summary>Shakes and punches: offsets around the start value that end exactly on it.</summary>
    public sealed class OffsetTweener : Tweener
    {
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Func<Vector3[]> makePoints;
        Vector3 start;
        Vector3[] points;

        internal override void Setup() { start = getter(); points = makePoints(); }
        internal override void Apply(float e)
        {
            float seg = Mathf.Clamp01(e) * (points.Length - 1);
            int i = Math.Min((int)seg, points.Length - 2);
            setter(start + Vector3.LerpUnclamped(points[i], points[i + 1], seg - i));
        }

        static readonly System.Random rng = new System.Random(7);

        internal static Vector3[] Shake(float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var p = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float fade = fadeOut ? 1f - (float)i / n : 1f, sign = i % 2 == 0 ? 1 : -1;
                p[i] = new Vector3(strength.x * R() * sign, strength.y * R() * -sign, strength.z * R() * sign) * fade;
            }
            return p;
        }
        static float R() => 0.4f + 0.6f * (float)rng.NextDouble();

        internal static Vector3[] Punch(Vector3 punch, int vibrato, float elasticity)
        {
            int n = Math.Max(2, vibrato * 4);
            var p = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float f = (float)i / n, s = MathF.Sin(MathF.PI * Math.Max(vibrato, 1) * f) * (1 - f);
                p[i] = punch * (s < 0 ? s * elasticity : s);
            }
            return p;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at, TweenCallback callback)> items = new List<(Tween, float, TweenCallback)>();
        float lastStart, lastT = -1;
        int lastLoop;

        internal Sequence() { ease = Ease.Linear; }

        Sequence Add(Tween t, float at)
        {
            DOTween.tweens.Remove(t);
            t.owner = this;
            if (t.loops < 0) t.loops = 1;
            items.Add((t, at, null));
            lastStart = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }
        public Sequence Append(Tween t) => Add(t, duration);
        public Sequence Join(Tween t) => Add(t, lastStart);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) => InsertCallback(duration, cb);
        public Sequence InsertCallback(float at, TweenCallback cb)
        {
            items.Add((null, at, cb));
            duration = Math.Max(duration, at);
            return this;
        }

        internal override void Goto(float pos)
        {
            setUp = true;
            int loop = 0;
            float local = 1;
            if (duration > 0)
            {
                pos = Math.Min(Math.Max(pos, 0), FullDuration);
                loop = (int)Math.Floor(pos / duration);
                local = pos / duration - loop;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; local = 1; }
            }
            completedLoops = loop;
            bool Reversed(int l) => loopType == LoopType.Yoyo && l % 2 == 1;
            if (loop != lastLoop)
            {
                Render(lastT, Reversed(lastLoop) ? 0 : duration);
                if (loopType == LoopType.Restart) { Render(duration, 0); lastT = -1; }
                else lastT = Reversed(lastLoop) ? 0 : duration;
                lastLoop = loop;
            }
            float t = Eases.Eval(ease, Reversed(loop) ? 1 - local : local) * duration;
            Render(lastT, t);
            lastT = t;
        }

        internal override void Rewind()
        {
            if (lastT < 0 && lastLoop == 0) return;
            Render(lastT, 0);
            lastT = -1;
            lastLoop = 0;
        }

        void Render(float from, float to)
        {
            if (to >= from)
            {
                foreach (var (tween, at, callback) in items.OrderBy(i => i.at).ToList())
                {
                    if (callback != null) { if (at > from && at <= to || at == 0 && from < 0) callback(); continue; }
                    float end = at + tween.FullDuration;
                    if (at > to || end < from || end == from && tween.complete) continue;
                    tween.Goto(Math.Min(to - at, tween.FullDuration));
                    tween.onUpdate?.Invoke();
                    if (to >= end && !tween.complete) { tween.complete = true; tween.onComplete?.Invoke(); }
                    else if (to < end) tween.complete = false;
                }
            }
            else
            {
                foreach (var (tween, at, _) in items.OrderBy(i => i.at).Reverse().ToList())
                {
                    if (tween == null || !tween.setUp || at > from || at + tween.FullDuration < to) continue;
                    tween.Goto(Math.Max(to - at, 0));
                    tween.complete = false;
                }
            }
        }
    }

    internal static class Eases
    {
        const float C1 = 1.70158f, C3 = C1 + 1;
        internal static float Eval(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1 + C3 * MathF.Pow(t - 1, 3) + C1 * MathF.Pow(t - 1, 2);
                case Ease.Flash: return t + 0.5f * MathF.Sin(2 * MathF.PI * t) * (1 - t);
                case Ease.OutFlash: return 1 - (1 - t) * (1 - t) + 0.3f * MathF.Sin(2 * MathF.PI * t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static T Register<T>(T t) where T : Tween { tweens.Add(t); return t; }

        internal static void Tick(float scaled, float unscaled)
        {
            foreach (var t in tweens.ToList()) t.Tick(scaled, unscaled);
        }

        internal static TweenerCore<T> Make<T>(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add = null) =>
            Register(new TweenerCore<T> { target = target, getter = get, setter = set, end = end, duration = duration, lerp = lerp, add = add });

        internal static TweenerCore<float> Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            Make(target, get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        public static Sequence Sequence() => Register(new Sequence());
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Float(null, () => getter(), x => setter(x), endValue, duration);
        public static TweenerCore<float> To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            Float(null, () => startValue, x => setter(x), endValue, duration);

        public static int Kill(object target, bool complete = false)
        {
            var hit = tweens.Where(t => Equals(t.target, target) || ReferenceEquals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToList();
            foreach (var t in all) t.Kill(complete);
            return all.Count;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Register(new Tweener { duration = delay, unscaled = ignoreTimeScale, onComplete = callback });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.link = gameObject; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.complete) t.playing = true; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    /// <summary>Control calls; as DOTween's, they do nothing (or answer false/0) on a null tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0 && !t.complete)
            {
                t.Goto(t.FullDuration);
                t.Finish();
            }
            t.active = false;
            DOTween.tweens.Remove(t);
        }

        public static void Restart(this Tween t)
        {
            if (t == null || !t.active) return;
            t.Rewind();
            t.elapsed = 0;
            t.complete = false;
            t.playing = true;
        }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;
        public static int CompletedLoops(this Tween t) => t == null ? 0 : t.completedLoops;
    }

    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
        static Vector2 V2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        public static TweenerCore<Vector3> DOMove(this Transform tr, Vector3 end, float duration) =>
            DOTween.Make(tr, () => tr.position, v => tr.position = v, end, duration, V3, (a, b) => a + b);
        public static TweenerCore<float> DOMoveY(this Transform tr, float end, float duration) =>
            DOTween.Float(tr, () => tr.position.y, y => tr.position = new Vector3(tr.position.x, y, tr.position.z), end, duration);
        public static TweenerCore<Vector3> DOLocalMove(this Transform tr, Vector3 end, float duration) =>
            DOTween.Make(tr, () => tr.localPosition, v => tr.localPosition = v, end, duration, V3, (a, b) => a + b);
        public static TweenerCore<float> DOLocalMoveY(this Transform tr, float end, float duration) =>
            DOTween.Float(tr, () => tr.localPosition.y, y => tr.localPosition = new Vector3(tr.localPosition.x, y, tr.localPosition.z), end, duration);
        public static TweenerCore<Vector3> DOScale(this Transform tr, Vector3 end, float duration) =>
            DOTween.Make(tr, () => tr.localScale, v => tr.localScale = v, end, duration, V3, (a, b) => a + b);
        public static TweenerCore<Vector3> DOScale(this Transform tr, float end, float duration) => tr.DOScale(Vector3.one * end, duration);
        public static TweenerCore<float> DOScaleX(this Transform tr, float end, float duration) =>
            DOTween.Float(tr, () => tr.localScale.x, x => tr.localScale = new Vector3(x, tr.localScale.y, tr.localScale.z), end, duration);

        /// <summary>
        /// Tweens localEulerAngles, whereas DOTween's DORotate tweens the world rotation. With
        /// Fast, each axis takes the shorter way: from 350 to 10, Wrap(-340) gives 20, so the end
        /// becomes 370.
        /// </summary>
        public static TweenerCore<Vector3> DORotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = DOTween.Make(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, end, duration, V3, (a, b) => a + b);
            if (mode == RotateMode.LocalAxisAdd) t.relative = true;
            else t.fix = (s, e) => s + new Vector3(Wrap(e.x - s.x), Wrap(e.y - s.y), Wrap(e.z - s.z));
            return t;
        }
        static float Wrap(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        static OffsetTweener Offset(object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<Vector3[]> points) =>
            DOTween.Register(new OffsetTweener { target = target, getter = get, setter = set, duration = duration, makePoints = points });

        /// <summary>
        /// randomness and snapping are ignored here, and offsets come from a fixed-seed generator.
        /// DOTween uses randomness to vary each shake direction and snapping to round positions to
        /// whole numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform tr, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Offset(tr, () => tr.localPosition, v => tr.localPosition = v, duration, () => OffsetTweener.Shake(duration, strength, vibrato, fadeOut));
        public static Tweener DOShakePosition(this Transform tr, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            tr.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        public static Tweener DOShakePosition(this Camera cam, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            cam.transform.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, false, fadeOut);
        /// <summary>
        /// The randomness and ShakeRandomnessMode arguments are ignored, so a Harmonic shake moves
        /// the same as a Full one here.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform tr, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true, ShakeRandomnessMode mode = ShakeRandomnessMode.Full) =>
            Offset(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, duration, () => OffsetTweener.Shake(duration, strength, vibrato, fadeOut));
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Offset(tr, () => tr.localScale, v => tr.localScale = v, duration, () => OffsetTweener.Shake(duration, Vector3.one * strength, vibrato, fadeOut));
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Offset(tr, () => tr.localScale, v => tr.localScale = v, duration, () => OffsetTweener.Punch(punch, vibrato, elasticity));

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform rt, Vector2 end, float duration) =>
            DOTween.Make(rt, () => rt.anchoredPosition, v => rt.anchoredPosition = v, end, duration, V2, (a, b) => a + b);
        public static TweenerCore<float> DOAnchorPosX(this RectTransform rt, float end, float duration) =>
            DOTween.Float(rt, () => rt.anchoredPosition.x, x => rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y), end, duration);
        public static TweenerCore<float> DOAnchorPosY(this RectTransform rt, float end, float duration) =>
            DOTween.Float(rt, () => rt.anchoredPosition.y, y => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y), end, duration);

        public static TweenerCore<float> DOFade(this Graphic g, float end, float duration) =>
            DOTween.Float(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration);
        public static TweenerCore<Color> DOColor(this Graphic g, Color end, float duration) =>
            DOTween.Make(g, () => g.color, c => g.color = c, end, duration, Color.LerpUnclamped);
        public static TweenerCore<float> DOFillAmount(this Image image, float end, float duration) =>
            DOTween.Float(image, () => image.fillAmount, f => image.fillAmount = f, end, duration);
        public static TweenerCore<float> DOFade(this CanvasGroup cg, float end, float duration) =>
            DOTween.Float(cg, () => cg.alpha, a => cg.alpha = a, end, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
