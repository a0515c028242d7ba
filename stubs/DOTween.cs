// Stand-in for the DOTween tween plug-in, not the plug-in: sequences of intervals and callbacks,
// shakes and moves, played on game time by an updater that outlives scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float elapsed;
        internal float duration;
        internal bool killed;
        internal TweenCallback onComplete;

        public bool IsPlaying()
        {
            return !killed;
        }

        public void Kill()
        {
            killed = true;
        }

        internal virtual void Apply()
        {
        }

        internal void Update(float deltaTime)
        {
            elapsed += deltaTime;
            Apply();
            if (!killed && elapsed >= duration - 1e-5f)
            {
                killed = true;
                DOTween.Call(onComplete);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
            return this;
        }

        internal override void Apply()
        {
            while (!killed && callbacks.Count > 0 && callbacks[0].Key <= elapsed + 1e-5f)
            {
                TweenCallback callback = callbacks[0].Value;
                callbacks.RemoveAt(0);
                DOTween.Call(callback);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Transform target;
        internal Vector3 start;
        internal Func<float, Vector3> at;

        /// <summary>
        /// A tween whose target is destroyed is killed without completing.
        /// </summary>
        internal override void Apply()
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            target.position = at(Math.Min(elapsed / duration, 1));
        }
    }

    public static class DOTween
    {
        static DOTweenComponent updater;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                updater = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            updater.tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// As in safe mode, an exception in a callback is logged and play goes on.
        /// </summary>
        internal static void Call(TweenCallback callback)
        {
            try
            {
                if (callback != null)
                {
                    callback();
                }
            }
            catch (Exception e)
            {
                Debug.Log("DOTween callback: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween tween in tweens.ToList())
            {
                tween.Update(Time.deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves the target around its start by up to strength, fading out, and ends where it began.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            Vector3 start = target.position;
            // Vibrato, randomness and snapping are ignored, and a new random x/y offset is drawn
            // every frame. DOTween uses these arguments for how fast the shake vibrates, how
            // widely its directions spread, and whether values snap to whole units.
            return DOTween.Add(new Tweener { target = target, duration = duration, at = t => t >= 1 ? start
                : start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1 - t)) });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.position;
            // The move is linear here, while DOTween's default ease is OutQuad, so positions along
            // the way differ even though both end at endValue.
            return DOTween.Add(new Tweener { target = target, duration = duration, at = t => new Vector3(start.x, start.y + (endValue - start.y) * t, start.z) });
        }
    }
}
