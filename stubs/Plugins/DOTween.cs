// Stand-in for the DOTween plugin (not DOTween): tweens of a transform's scale and local x that run on
// the frame loop, with loops (restart or yoyo), From() and sequences.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal float elapsed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>Puts the tween where it is `at` seconds after its start.</summary>
        internal void Goto(float at)
        {
            if (duration <= 0) { Apply(1); return; }
            at = Math.Min(at, FullDuration);
            int loop = (int)(at / duration);
            float t = at / duration - loop;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; t = 1; }
            // Incremental loops replay from the start here, as Restart does, while in DOTween each
            // Incremental loop carries on from where the last one ended.
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(t);
        }
        internal abstract void Apply(float t);
        internal abstract bool TargetGone { get; }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        Vector3 from, to;
        bool started;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.to = to; this.duration = duration;
        }
        internal override bool TargetGone { get { return target == null; } }
        internal Tweener MakeFrom()
        {
            from = to;
            to = get();
            started = true;
            set(from);
            return this;
        }
        /// <summary>
        /// Interpolation here is always linear, while DOTween by default eases with OutQuad.
        /// </summary>
        internal override void Apply(float t)
        {
            if (TargetGone) return;
            if (!started) { started = true; from = get(); }
            set(from + (to - from) * t);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal override bool TargetGone { get { return items.Exists(i => i.Value.TargetGone); } }
        internal override void Apply(float t)
        {
            float at = t * duration;
            foreach (var i in items)
                if (at >= i.Key) i.Value.Goto(at - i.Key);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Sequence Sequence() { return Play(new Sequence()); }

        internal static T Play<T>(T tween) where T : Tween
        {
            if (GameObject.Find("[DOTween]") == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                go.AddComponent<DOTweenComponent>();
            }
            running.Add(tween);
            return tween;
        }

        internal static void Stop(Tween tween) { running.Remove(tween); }

        internal static void Update(float dt)
        {
            foreach (var t in running.ToArray())
            {
                if (t.TargetGone) { running.Remove(t); continue; }
                t.elapsed += dt;
                t.Goto(t.elapsed);
                if (t.elapsed >= t.FullDuration) running.Remove(t);
            }
        }
    }

    /// <summary>Runs the tweens every frame from a hidden object, as the plugin's own component does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration));
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var p = target.localPosition;
            return DOTween.Play(new Tweener(target, () => target.localPosition, v => target.localPosition = new Vector3(snapping ? (float)Math.Round(v.x) : v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, p.y, p.z), duration));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static Tweener From(this Tweener t) { return t.MakeFrom(); }
        /// <summary>The tween now plays inside the sequence, starting `atPosition` seconds in.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            DOTween.Stop(t);
            s.items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            s.duration = Math.Max(s.duration, atPosition + t.FullDuration);
            return s;
        }
    }
}
