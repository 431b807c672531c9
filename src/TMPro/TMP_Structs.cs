using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    /// <summary>
    /// Materials and Font Assets to be Applied depending on the weight value.
    /// </summary>
    [Serializable]
    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface; // 100 - 500
        public TMP_FontAsset italicTypeface; // 100 - 500
    }


    /// <summary>
    /// Structure containing the information associated with individual Pages of text.
    /// </summary>
    public struct TMP_PageInfo
    {
        /// <summary>
        /// Page bounds as character indexes, plus vertical metrics for that page.
        /// </summary>
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }


    /// <summary>
    /// Structure containing the information associated with Sprites.
    /// </summary>
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }


    public enum TMP_TextElementType
    {
        /// <summary>
        /// Character is 0, the default element type.
        /// </summary>
        Character,
        Sprite
    }


    /// <summary>
    /// Struct containing Tag attribute.
    /// </summary>
    /// <remarks>
    /// start index is the position of the < in the original string
    /// length of the tag is how many characters the tag itself is
    /// hashcode value reprenting the letters of the tag, but not their case
    /// </remarks>
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }


    /// <summary>
    /// Values are powers of two, so they can be ORed, but without a Flags attribute ToString prints
    /// a combination as a number.
    /// </summary>
    public enum TagType
    {
        None = 0x0,
        NumericalValue = 0x1,
        StringValue = 0x2,
        ColorValue = 0x4
    }


    public enum TagUnits
    {
        /// <summary>
        /// Pixels is 0, the default unit.
        /// </summary>
        Pixels,
        FontUnits,
        Percentage
    }
}
