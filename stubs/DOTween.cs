// Stand-in for DOTween (DG.Tweening): Transform.DOMove and Text.DOText as real tweens, moved on every frame
// by the engine stand-in, straight from the value at their first frame to their target, ending exactly on it.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Action begin;
        readonly Action<float> apply;
        float elapsed;
        bool begun;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            Engine.tweens.Add(Step);
        }

        /// <summary>False once the tween is over, or its target gone.</summary>
        bool Step()
        {
            if (target == null) return false;
            if (!begun)
            {
                begun = true;
                begin();
            }
            elapsed += Time.deltaTime;
            float progress = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            apply(progress);
            return progress < 1;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return new Tweener(target, duration, () => start = target.position,
                p => target.position = p < 1 ? start + (endValue - start) * p : endValue);
        }

        /// <summary>Types the new text over the old one, a character at a time.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string start = "";
            return new Tweener(target, duration, () => start = target.text, p =>
            {
                int shown = (int)(endValue.Length * p);
                target.text = p < 1 ? endValue.Substring(0, shown) + (start.Length > shown ? start.Substring(shown) : "") : endValue;
            });
        }
    }
}
