using System;
using UnityEngine;

namespace Colorful
{
    /// <summary>
    /// This attribute restricts a float property to a minimum value.
    /// </summary>
    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// Minimum possible value
        /// </summary>
        public readonly float Min;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">minimum value</param>
        public MinAttribute(float min)
        {
            Min = min;
        }
    }

    /// <summary>
    /// Common library.
    /// </summary>
    public static class CLib
    {
        /// <summary>
        /// π/2.
        /// </summary>
        public const float PI_2 = Mathf.PI * 0.5f;

        /// <summary>
        /// 2π.
        /// </summary>
        public const float PI2 = Mathf.PI * 2.0f;

        /// <summary>
        /// Gets the fractional part of a number.
        /// </summary>
        /// <param name="f">number</param>
        /// <returns>f - floor(f)</returns>
        public static float Frac(float f)
        {
            // Always in [0, 1), even for negatives: Frac(-1.25) = -1.25 - (-2) = 0.75.
            return f - Mathf.Floor(f);
        }

        /// <summary>
        /// Gets weither or not the Unity Project is using the Linear colorspace.
        /// </summary>
        /// <returns>Project is setup with the Linear Colour Space</returns>
        public static bool IsLinearColorSpace()
        {
            return QualitySettings.activeColorSpace == ColorSpace.Linear;
        }

        /// <summary>
        /// Returns True or False depending on if the given 
        /// values are approximate to each other
        /// </summary>
        /// <param name="source">Source value</param>
        /// <param name="about">Comparison value</param>
        /// <param name="range">Range for approximation</param>
        public static bool Approximately(float source, float about, float range = 0.0001f)
        {
            // The comparison is strict, so a difference exactly equal to range returns false.
            return Mathf.Abs(source - about) < range;
        }
    }
}
