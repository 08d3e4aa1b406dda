// Stand-in for DOTween: not the real thing; tweens and sequences on the engine's simulated clock (linear easing),
// each sets its end value when it finishes and then fires its completion, never inside the call that made it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, elapsed;
        internal bool killed, completed, begun;
        internal Sequence parent;

        // Moves the tween to time t (from its start): at its end it sets the end value, then fires onComplete.
        internal void Goto(float t)
        {
            if (killed || completed) return;
            elapsed = t;
            if (!begun) { begun = true; Begin(); }
            Render(Math.Min(t, duration));
            if (t < duration) return;
            completed = true;
            onComplete?.Invoke();
            if (parent == null) Kill();
        }

        internal abstract void Begin();
        internal abstract void Render(float at);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Goto(duration);
            killed = true;
            DOTween.active.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;   // captures the start value when the tween begins, returns the setter for 0..1
        Action<float> apply;
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target; this.duration = duration; this.setup = setup;
            DOTween.active.Add(this);
        }
        internal override void Begin() => apply = setup();
        internal override void Render(float at)
        {
            if (target is UnityEngine.Object o && !o) return;
            apply(duration > 0 ? at / duration : 1f);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> items = new List<(float, Tween, TweenCallback)>();
        float lastAppendAt, done = -1;

        internal Sequence() { DOTween.active.Add(this); }

        Sequence Add(float at, Tween t, TweenCallback c)
        {
            if (t != null) { DOTween.active.Remove(t); t.parent = this; duration = Math.Max(duration, at + t.duration); }
            else duration = Math.Max(duration, at);
            items.Add((at, t, c));
            return this;
        }
        public Sequence Append(Tween t) { lastAppendAt = duration; return Add(duration, t, null); }
        public Sequence Join(Tween t) => Add(lastAppendAt, t, null);
        public Sequence AppendInterval(float interval) { lastAppendAt = duration; duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { lastAppendAt = duration; return Add(duration, null, callback); }

        internal override void Begin() { }

        // Plays the nested tweens and callbacks, in the order of their place in the sequence, up to time t.
        internal override void Render(float t)
        {
            foreach (var it in items.OrderBy(i => i.at).ToList())
            {
                if (it.at > t || killed) continue;
                if (it.call != null) { if (it.at > done) it.call(); }
                else it.tween.Goto(Math.Min(t - it.at, it.tween.duration));
            }
            done = t;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        public static Sequence Sequence() => new Sequence();
        public static int Kill(object target, bool complete = false)
        {
            var hit = active.Where(t => Equals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }
        public static int KillAll(bool complete = false)
        {
            var all = active.ToList();
            foreach (var t in all) t.Kill(complete);
            return all.Count;
        }

        // Called by the engine host once per frame.
        internal static void Tick(float dt)
        {
            // As DOTween's safe mode does, an exception in a callback is logged and the other tweens go on.
            foreach (var t in active.ToList())
                if (!t.killed) UnityEngine.Engine.Guard(() => t.Goto(t.elapsed + dt));
        }
    }

    // Settings, chained as in DOTween (each returns the tween it was called on).
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    // The shortcuts the code calls, on Transform, Image/Text, AudioSource.
    public static class ShortcutExtensions
    {
        static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d) =>
            new Tweener(target, d, () => { var s = get(); return f => set(s + (end - s) * f); });
        static Tweener F(object target, Func<float> get, Action<float> set, float end, float d) =>
            new Tweener(target, d, () => { var s = get(); return f => set(s + (end - s) * f); });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) => F(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) => F(t, () => t.localPosition.z, z => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, z), endValue, duration);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => V3(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) => V3(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => DOScale(t, new Vector3(endValue, endValue, endValue), duration);

        // A jump to endValue: rises by jumpPower and comes down numJumps times on the way.
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = new Tweener(t, duration, () =>
            {
                var s = t.localPosition;
                return f =>
                {
                    float phase = f * Math.Max(1, numJumps) % 1f;
                    t.localPosition = s + (endValue - s) * f + (f < 1 ? Vector3.up * (jumpPower * 4 * phase * (1 - phase)) : Vector3.zero);
                };
            });
            return DOTween.Sequence().Append(jump);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            new Tweener(g, duration, () => { var s = g.color; return f => g.color = new Color(s.r + (endValue.r - s.r) * f, s.g + (endValue.g - s.g) * f, s.b + (endValue.b - s.b) * f, s.a + (endValue.a - s.a) * f); });
        public static Tweener DOFade(this Graphic g, float endValue, float duration) => F(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration);
        public static Tweener DOFade(this AudioSource a, float endValue, float duration) => F(a, () => a.volume, v => a.volume = v, endValue, duration);

        // Types the text in: the first part of endValue, growing with time.
        public static Tweener DOText(this Text text, string endValue, float duration) =>
            new Tweener(text, duration, () => f => text.text = endValue.Substring(0, (int)Math.Round(endValue.Length * f)));
    }
}

namespace DG.Tweening.Plugins.Options { public struct VectorOptions { } }
