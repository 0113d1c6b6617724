// Stand-in for DOTween (DG.Tweening): a small working replacement. Tweens and sequences move their
// values over time on the frame loop (a hidden "[DOTween]" object updates them), with the eases,
// loops, intervals, callbacks, kill, complete, pause and play that the project calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, InSine, OutSine, OutQuad, OutCubic, InBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { FastBeyond360 }

    public abstract class Tween {
        internal float m_duration;
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease = Ease.OutQuad;
        internal float m_elapsed;
        internal bool m_playing = true;
        internal bool m_active = true;
        internal bool m_complete;
        internal Sequence m_parent;
        internal TweenCallback m_onComplete;

        protected Tween() { DOTween.Add(this); }

        internal float FullDuration { get { return m_loops < 0 ? float.PositiveInfinity : m_duration * m_loops; } }

        internal void Update(float deltaTime) {
            if (m_playing && m_active && !m_complete) SetElapsed(m_elapsed + deltaTime);
        }

        /// <summary>Moves the playhead to a total time across loops, applying each loop end it passes.</summary>
        internal void SetElapsed(float total) {
            if (m_duration <= 0.0f) {
                if (m_loops < 0) return;
                ApplyAt(0.0f, 0);
                m_elapsed = 0.0f;
                Finish();
                return;
            }
            total = Math.Max(0.0f, Math.Min(total, FullDuration));
            int previousLoop = LoopIndex(m_elapsed, out float unused);
            int loop = LoopIndex(total, out float time);
            for (int l = previousLoop; l < loop; l++) Evaluate(l, m_duration);
            Evaluate(loop, time);
            m_elapsed = total;
            if (total >= FullDuration) {
                Finish();
            } else {
                m_complete = false;
            }
        }

        int LoopIndex(float total, out float time) {
            int loop = (int)Math.Floor(total / m_duration);
            time = total - loop * m_duration;
            if (m_loops >= 0 && loop >= m_loops) {
                loop = m_loops - 1;
                time = m_duration;
            }
            return loop;
        }

        void Evaluate(int loop, float time) {
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1) time = m_duration - time;
            ApplyAt(time, loop);
        }

        void Finish() {
            if (m_complete) return;
            m_complete = true;
            m_onComplete?.Invoke();
            if (m_parent == null) m_active = false;
        }

        internal abstract void ApplyAt(float time, int loop);

        internal float Eased(float time) {
            float t = m_duration <= 0.0f ? 1.0f : Mathf.Clamp01(time / m_duration);
            return EaseFunctions.Evaluate(m_ease, t);
        }
    }

    /// <summary>A tween of one value from its value when it starts (or by a relative amount) to an end.</summary>
    public class Tweener : Tween {
        readonly Action m_capture;
        readonly Action<float> m_apply;
        bool m_started;

        internal Tweener(float duration, Action capture, Action<float> apply) {
            m_duration = duration;
            m_capture = capture;
            m_apply = apply;
        }

        internal override void ApplyAt(float time, int loop) {
            if (!m_started) {
                m_started = true;
                m_capture?.Invoke();
            }
            m_apply(Eased(time));
        }

        internal static Tweener Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) {
            T start = default(T);
            return new Tweener(duration, () => start = getter(), f => setter(lerp(start, endValue, f)));
        }

        /// <summary>Adds the change of the eased fraction times the amount, so it blends with others on the target.</summary>
        internal static Tweener CreateBlendable(float duration, Action<float> addFraction) {
            float last = 0.0f;
            return new Tweener(duration, null, f => {
                addFraction(f - last);
                last = f;
            });
        }
    }

    public sealed class Sequence : Tween {
        readonly List<(float start, Tween tween)> m_items = new List<(float, Tween)>();
        internal readonly List<(float time, TweenCallback callback)> m_callbacks = new List<(float, TweenCallback)>();
        internal float m_lastAppendStart;
        float m_lastTime;
        int m_lastLoop = -1;

        internal Sequence() { m_ease = Ease.Linear; }

        internal void AddTween(float start, Tween tween) {
            DOTween.Remove(tween);
            tween.m_parent = this;
            m_items.Add((start, tween));
            m_duration = Math.Max(m_duration, start + tween.FullDuration);
        }

        internal override void ApplyAt(float time, int loop) {
            bool fresh = m_lastLoop < 0 || (loop != m_lastLoop && m_loopType != LoopType.Yoyo);
            float from = m_lastTime;
            if (fresh && m_lastLoop >= 0) {
                for (int i = m_items.Count - 1; i >= 0; i--) {
                    if (m_items[i].start < from) m_items[i].tween.SetElapsed(0.0f);
                }
            }
            if (fresh) from = 0.0f;
            if (time >= from) {
                foreach ((float start, Tween tween) in m_items.ToArray()) {
                    if (start <= time && start + tween.FullDuration >= from) tween.SetElapsed(time - start);
                }
                foreach ((float at, TweenCallback callback) in m_callbacks.ToArray()) {
                    if ((at > from || (fresh && at == from)) && at <= time) callback();
                }
            } else {
                for (int i = m_items.Count - 1; i >= 0; i--) {
                    (float start, Tween tween) = m_items[i];
                    if (start <= from && start + tween.FullDuration >= time) tween.SetElapsed(time - start);
                }
                foreach ((float at, TweenCallback callback) in m_callbacks.ToArray()) {
                    if (at >= time && at < from) callback();
                }
            }
            m_lastTime = time;
            m_lastLoop = loop;
        }
    }

    public static class DOTween {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static DOTweenComponent s_component;

        internal static void Add(Tween tween) {
            if (s_component == null) {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_component = go.AddComponent<DOTweenComponent>();
            }
            s_tweens.Add(tween);
        }

        internal static void Remove(Tween tween) { s_tweens.Remove(tween); }

        internal static void UpdateAll(float deltaTime) {
            foreach (Tween tween in s_tweens.ToArray()) {
                tween.Update(deltaTime);
                if (!tween.m_active) s_tweens.Remove(tween);
            }
        }

        internal static void Clear() { s_tweens.Clear(); }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            return Tweener.Create(getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }
    }

    sealed class DOTweenComponent : MonoBehaviour {
        void Update() { DOTween.UpdateAll(Time.deltaTime); }
        void OnDestroy() { DOTween.Clear(); }
    }

    static class EaseFunctions {
        const float k_back = 1.70158f;

        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1.0f - (float)Math.Cos(t * Math.PI / 2.0);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2.0);
                case Ease.OutCubic: { float u = t - 1.0f; return u * u * u + 1.0f; }
                case Ease.InBack: return t * t * ((k_back + 1.0f) * t - k_back);
                default: return 1.0f - (1.0f - t) * (1.0f - t);
            }
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.m_ease = ease; return tween; }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween {
            tween.m_loops = loops == 0 ? 1 : loops;
            tween.m_loopType = loopType;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.m_onComplete = action; return tween; }

        public static Sequence Append(this Sequence sequence, Tween tween) {
            sequence.m_lastAppendStart = sequence.m_duration;
            sequence.AddTween(sequence.m_lastAppendStart, tween);
            return sequence;
        }

        public static Sequence Join(this Sequence sequence, Tween tween) {
            sequence.AddTween(sequence.m_lastAppendStart, tween);
            return sequence;
        }

        public static Sequence Insert(this Sequence sequence, float atPosition, Tween tween) {
            sequence.AddTween(atPosition, tween);
            return sequence;
        }

        public static Sequence AppendInterval(this Sequence sequence, float interval) {
            sequence.m_duration += interval;
            return sequence;
        }

        public static Sequence AppendCallback(this Sequence sequence, TweenCallback callback) {
            sequence.m_callbacks.Add((sequence.m_duration, callback));
            return sequence;
        }
    }

    public static class TweenExtensions {
        public static T Play<T>(this T tween) where T : Tween { tween.m_playing = true; return tween; }
        public static T Pause<T>(this T tween) where T : Tween { tween.m_playing = false; return tween; }

        /// <summary>Goes to the end (the end of the current loop when it loops forever), firing what it passes.</summary>
        internal static void Complete(this Tween tween) {
            if (!tween.m_active) return;
            if (tween.m_loops < 0) {
                float loopEnd = ((float)Math.Floor(tween.m_elapsed / tween.m_duration) + 1.0f) * tween.m_duration;
                tween.SetElapsed(loopEnd - 0.0001f);
            } else {
                tween.SetElapsed(tween.FullDuration);
            }
        }

        public static bool IsActive(this Tween tween) { return tween.m_active; }

        public static void Kill(this Tween tween, bool complete = false) {
            if (!tween.m_active) return;
            if (complete) tween.Complete();
            tween.m_active = false;
            DOTween.Remove(tween);
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
            return Tweener.Create(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return Tweener.Create(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration) {
            return Tweener.CreateBlendable(duration, f => target.localPosition += byValue * f);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode) {
            return Tweener.CreateBlendable(duration, f => target.localRotation = target.localRotation * Quaternion.Euler(byValue * f));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
            return Tweener.Create(() => target.alpha, v => target.alpha = v, endValue, duration, Mathf.LerpUnclamped);
        }
    }
}
