/*
 * Internal tween target that takes a float progress value and reports its duration, time-scale use
 * and validity.
 */
using UnityEngine;

namespace TMPro
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
    }
}
