/*
 * Two masking offset units: Percentage (0, the default) and Pixel (1).
 */
using UnityEngine;

namespace TMPro
{
    public enum MaskingOffsetMode
    {
        Percentage,
        Pixel
    }
}
