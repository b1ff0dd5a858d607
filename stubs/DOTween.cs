// Stand-in for DOTween (namespace DG.Tweening), written from the calls of src/: each tween runs
// linearly on the game time of UnityEngine.Engine, from where its value stands to the end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        InCubic
    }

    public class Tween
    {
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;

        public Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            Engine.tick += Step;
        }

        private void Step()
        {
            elapsed += Engine.step;
            apply(Math.Min(1, elapsed / duration));
            if (elapsed >= duration)
            {
                Engine.tick -= Step;
            }
        }

        // linear is enough for the stand-in
        public Tween SetEase(Ease ease)
        {
            // The ease argument is ignored and every tween runs linearly, whereas DOTween shapes
            // each tween's progress with the chosen ease curve.
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 end, float duration)
        {
            var start = target.position;
            return new Tween(duration, t => target.position = Lerp(start, end, t));
        }

        public static Tween DOScale(this Transform target, Vector3 end, float duration)
        {
            var start = target.localScale;
            return new Tween(duration, t => target.localScale = Lerp(start, end, t));
        }

        public static Tween DOScale(this Transform target, float end, float duration)
        {
            return target.DOScale(new Vector3(end, end, end), duration);
        }

        public static Tween DOColor(this Image target, Color end, float duration)
        {
            var start = target.color;
            return new Tween(duration, t => target.color = new Color(Mix(start.r, end.r, t), Mix(start.g, end.g, t), Mix(start.b, end.b, t), Mix(start.a, end.a, t)));
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mix(a.x, b.x, t), Mix(a.y, b.y, t), Mix(a.z, b.z, t));
        }

        // exact on b when t is 1
        private static float Mix(float a, float b, float t)
        {
            return a * (1 - t) + b * t;
        }
    }
}
