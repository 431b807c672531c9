/*
 * Three masking modes: off (0, the default), hard and soft.
 */
using UnityEngine;


namespace TMPro
{
    public enum MaskingTypes
    {
        MaskOff,
        MaskHard,
        MaskSoft
    }
}
