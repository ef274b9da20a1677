/*
 * Passes progress t through the chosen easing curve to get a fraction, then moves from toward to
 * by that fraction. The float and Vector3 overloads of Evaluate share the same Ease step.
 */
using UnityEngine;

namespace ToolSystem.Math
{
    /// <summary>Eases between two values: Evaluate gives the value at t (0 = from, 1 = to).</summary>
    public static class Tween
    {
        public enum EasingFunc
        {
            Linear,
            EaseOutQuad,
            EaseOutCubic,
            EaseOutSine,
            EaseInOutSine,
        }

        static float Ease(EasingFunc func, float t)
        {
            switch (func)
            {
                // EaseOutQuad at t = 0.5 gives 1 - 0.25 = 0.75, so Evaluate(EaseOutQuad, 0, 10,
                // 0.5) returns 7.5. t is not clamped, so values outside 0..1 carry on past the
                // ends.
                case EasingFunc.EaseOutQuad: return 1f - (1f - t) * (1f - t);
                case EasingFunc.EaseOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case EasingFunc.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case EasingFunc.EaseInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                // Linear and any value without its own case return t unchanged.
                default: return t;
            }
        }

        public static float Evaluate(EasingFunc func, float from, float to, float t)
        {
            return from + (to - from) * Ease(func, t);
        }

        public static Vector3 Evaluate(EasingFunc func, Vector3 from, Vector3 to, float t)
        {
            return from + (to - from) * Ease(func, t);
        }
    }
}
