using UnityEngine;

/// <summary>
/// Interpolation helpers for the scroll animations.
/// </summary>
public class InterpolationAnimation
{
    public enum EaseInOutType
    {
        Linear
    }

    /// <summary>
    /// The value between startValue and endValue at the given ratio (0 to 1) of the animation, eased by easeType.
    /// </summary>
    public static float GetInterpolationRatio(float startValue, float endValue, float ratio, EaseInOutType easeType)
    {
        // Linear, the one ease there is: straight from the start value to the end value.
        return Mathf.Lerp(startValue, endValue, ratio);
    }
}
