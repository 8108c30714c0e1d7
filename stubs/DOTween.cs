// Stand-in for the DOTween tween library (DG.Tweening), which is not served for .NET: a small
// working replacement of the members the game calls. Tweens advance every frame by Time.deltaTime
// through a hidden component made at DOTween.Init or the first tween and kept across scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        public static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }
}

namespace DG.Tweening
{
    using DG.Tweening.Core.Easing;

    public enum Ease { Linear, OutQuad, OutQuart }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { CatmullRom }
    public enum PathMode { Full3D }

    public abstract class Tween
    {
        internal float m_Duration;
        internal float m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Action m_OnComplete;
        internal bool m_Started, m_Done;
        internal UnityEngine.Object m_Target;

        /// <summary>Moves to the time; true once it reached its end.</summary>
        internal virtual bool Goto(float time)
        {
            m_Elapsed = time;
            if (!(m_Target is null) && m_Target == null) { Kill(); return false; }
            if (!m_Started) { m_Started = true; OnStart(); }
            if (m_Loops < 0 || m_Loops > 1)
            {
                int cycle = m_Duration > 0 ? (int)(time / m_Duration) : 0;
                if (m_Loops > 1 && cycle >= m_Loops) { Apply(m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0 ? 0 : 1); return true; }
                float t = m_Duration > 0 ? (time - cycle * m_Duration) / m_Duration : 1;
                Apply(m_LoopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - t : t);
                return false;
            }
            Apply(m_Duration > 0 ? Mathf.Clamp01(time / m_Duration) : 1);
            return time >= m_Duration;
        }

        internal virtual void OnStart() { }
        internal abstract void Apply(float t);

        internal void Finish()
        {
            if (m_Done) return;
            m_Done = true;
            DOTween.s_Running.Remove(this);
            m_OnComplete?.Invoke();
        }

        public void Kill()
        {
            m_Done = true;
            DOTween.s_Running.Remove(this);
        }

        public Tween Play() => this;

        /// <summary>Jumps to the end and fires OnComplete.</summary>
        public virtual void Complete()
        {
            if (m_Done) return;
            if (!m_Started) { m_Started = true; OnStart(); }
            Apply(m_Loops > 1 && m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0 ? 0 : 1);
            Finish();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> m_Begin;
        Action<float> m_Set;

        /// <summary>begin is called when the tween starts and returns the setter of the eased fraction.</summary>
        internal Tweener(float duration, UnityEngine.Object target, Func<Action<float>> begin)
        {
            m_Duration = duration;
            m_Target = target;
            m_Begin = begin;
            DOTween.Add(this);
        }

        internal override void OnStart() => m_Set = m_Begin();
        internal override void Apply(float t) => m_Set(EaseManager.Evaluate(m_Ease, t));
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> m_Items = new List<(float, Tween)>();
        readonly List<(float time, Action call)> m_Callbacks = new List<(float, Action)>();

        internal Sequence()
        {
            m_Ease = Ease.Linear;
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            DOTween.s_Running.Remove(t);
            m_Items.Add((m_Duration, t));
            m_Duration += t.m_Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < m_Items.Count; i++) m_Items[i] = (m_Items[i].start + interval, m_Items[i].tween);
            m_Duration += interval;
            return this;
        }

        /// <summary>
        /// Loops and ease set on a sequence are ignored here, since neither this override nor the
        /// empty Apply reads them; DOTween repeats and eases a whole sequence.
        /// </summary>
        internal override bool Goto(float time)
        {
            m_Elapsed = time;
            foreach (var (start, tween) in m_Items)
                if (time >= start && !tween.m_Done && tween.Goto(time - start)) tween.Finish();
            return time >= m_Duration;
        }

        internal override void Apply(float t) { }

        public override void Complete()
        {
            if (m_Done) return;
            foreach (var (_, tween) in m_Items) tween.Complete();
            Finish();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Running = new List<Tween>();
        static DOTweenComponent s_Component;

        public static void Init()
        {
            if (s_Component != null) return;
            s_Running.Clear();
            var go = new GameObject("[DOTween]");
            s_Component = go.AddComponent<DOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        internal static void Add(Tween t)
        {
            Init();
            s_Running.Add(t);
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Tick(float dt)
        {
            foreach (var t in s_Running.ToArray())
                if (!t.m_Done && t.Goto(t.m_Elapsed + dt)) t.Finish();
            s_Running.RemoveAll(t => t.m_Done);
        }
    }

    /// <summary>The hidden component that ticks the tweens after each frame's Update.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Awake() => Engine.AfterUpdate += TickTweens;
        void OnDestroy() => Engine.AfterUpdate -= TickTweens;
        void TickTweens() => DOTween.Tick(Time.deltaTime);
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
            new Tweener(duration, null, () => v => onVirtualUpdate(from + (to - from) * v));

        /// <summary>
        /// The delay advances by Time.deltaTime, so the time scale stretches or freezes it;
        /// DOTween's DelayedCall ignores the time scale unless told otherwise.
        /// </summary>
        public static Tween DelayedCall(float delay, Action callback) =>
            new Tweener(delay, null, () => v => { }).OnComplete(callback);

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType) =>
            from + (to - from) * EaseManager.Evaluate(easeType, lifetimePercentage);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.m_OnComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves along a Catmull-Rom curve from the current position through the points.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution) =>
            new Tweener(duration, target, () =>
            {
                // pathType, pathMode and resolution are never read here: the curve always runs
                // from the current position through the given points, while DOTween samples the
                // path with the given resolution.
                var points = new List<Vector3> { target.position };
                points.AddRange(path.SkipWhile((p, i) => i == 0 && p == target.position));
                return v => target.position = CatmullRom(points, v);
            });

        static Vector3 CatmullRom(List<Vector3> p, float v)
        {
            if (p.Count == 1) return p[0];
            float f = v * (p.Count - 1);
            int i = Math.Min((int)f, p.Count - 2);
            float t = f - i;
            Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Count - 1)];
            return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (t * t) + (3 * p1 - p0 - 3 * p2 + p3) * (t * t * t));
        }

        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            new Tweener(duration, target, () =>
            {
                float from = target.color.a;
                return v => { var c = target.color; c.a = from + (endValue - from) * v; target.color = c; };
            });

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new Tweener(duration, target, () =>
            {
                float from = target.anchoredPosition.y;
                return v => { var p = target.anchoredPosition; p.y = from + (endValue - from) * v; target.anchoredPosition = p; };
            });

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration) =>
            new Tweener(duration, target, () =>
            {
                float from = target.verticalNormalizedPosition;
                return v => target.verticalNormalizedPosition = from + (endValue - from) * v;
            });
    }
}
