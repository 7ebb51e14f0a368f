// Stand-in for the DOTween tweening plug-in (not available here): real tweens stepped each frame.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween also has LoopType.Incremental; this stub offers only Restart and Yoyo.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// DOTween has many more eases, such as Linear, InSine or OutElastic; only these two exist in
    /// this stub.
    /// </summary>
    public enum Ease
    {
        OutQuad, InOutBounce
    }

    /// <summary>
    /// DOTween's ScrambleMode also has All, Uppercase, Lowercase and Custom; only None and Numerals
    /// exist here, so the scrambleChars argument of DOText never takes effect.
    /// </summary>
    public enum ScrambleMode
    {
        None, Numerals
    }

    public class Tween
    {
        internal object Target;
        internal float Duration;
        internal int Loops = 1;
        internal LoopType LoopType = LoopType.Restart;
        internal Ease Ease = Ease.OutQuad;
        internal bool IsIndependentUpdate;
        internal TweenCallback OnCompleteCallback;
        private readonly Action<float> _setter;
        private float _elapsed;
        private int _completedLoops;
        private bool _active = true;

        internal Tween(object target, float duration, Action<float> setter)
        {
            Target = target;
            Duration = duration;
            _setter = setter;
        }

        public void Kill() => _active = false;

        public bool IsActive() => _active;

        // Advances the tween; false once it is finished or killed.
        internal bool Step(float dt)
        {
            if (!_active)
            {
                return false;
            }

            if (Target is UnityEngine.Object unityTarget && null == unityTarget)
            {
                _active = false;
                return false;
            }

            _elapsed += dt;
            while (Duration <= 0f || _elapsed >= Duration)
            {
                _completedLoops++;
                if (Duration <= 0f || (Loops >= 0 && _completedLoops >= Loops))
                {
                    bool endsAtStart = LoopType == LoopType.Yoyo && _completedLoops % 2 == 0;
                    _setter(endsAtStart ? 0f : 1f);
                    _active = false;
                    OnCompleteCallback?.Invoke();
                    return false;
                }

                _elapsed -= Duration;
            }

            float position = _elapsed / Duration;
            if (LoopType == LoopType.Yoyo && _completedLoops % 2 == 1)
            {
                position = 1f - position;
            }

            _setter(Evaluate(Ease, position));
            return true;
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }

            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }

            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }

            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action<float> setter) : base(target, duration, setter)
        {
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner _runner;

        /// <summary>
        /// DOTween's Kill also matches tweens by an id set with SetId and can complete them first;
        /// this stub only compares each tween's target, and never completes a tween or calls its
        /// OnComplete.
        /// </summary>
        public static int Kill(object target)
        {
            int killed = 0;
            foreach (Tween tween in Tweens)
            {
                if (tween.IsActive() && Equals(tween.Target, target))
                {
                    tween.Kill();
                    killed++;
                }
            }

            return killed;
        }

        internal static Tweener Start(object target, float duration, Action<float> setter)
        {
            // A destroyed runner means the world was torn down: its tweens went with it.
            if (null == _runner)
            {
                Tweens.Clear();
                var host = new GameObject("[DOTween]");
                _runner = host.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(host);
            }

            var tweener = new Tweener(target, duration, setter);
            Tweens.Add(tweener);
            return tweener;
        }

        internal static void StepAll()
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!tween.Step(tween.IsIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    Tweens.Remove(tween);
                }
            }
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private void Update() => DOTween.StepAll();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);

        private static Tweener Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            float from = get().a;
            return DOTween.Start(target, duration, p =>
            {
                Color color = get();
                color.a = from + (endValue - from) * p;
                set(color);
            });
        }

        // Rich-text tags are not treated apart: the text is revealed character by character.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            string from = target.text ?? string.Empty;
            string to = endValue ?? string.Empty;
            string chars = ScrambleMode.Numerals == scrambleMode ? "0123456789" : null;
            return DOTween.Start(target, duration, p => target.text = TextAt(from, to, p, chars));
        }

        // The end text's first characters are revealed; the rest shows the start text or scrambled characters.
        private static string TextAt(string from, string to, float p, string chars)
        {
            if (p >= 1f)
            {
                return to;
            }

            p = Math.Max(p, 0f);
            int length = (int)Math.Round(from.Length + (to.Length - from.Length) * p);
            int revealed = Math.Min((int)(to.Length * p), length);
            var builder = new StringBuilder(to, 0, revealed, length);
            for (int i = revealed; i < length; i++)
            {
                if (null != chars)
                {
                    builder.Append(chars[UnityEngine.Random.Range(0, chars.Length)]);
                }
                else if (i < from.Length)
                {
                    builder.Append(from[i]);
                }
            }

            return builder.ToString();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = 0 == loops ? 1 : loops;
            t.LoopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.IsIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }
}
