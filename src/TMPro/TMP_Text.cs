using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace TMPro
{
    /// <summary>
    /// Specifies the method used to apply horizontal and vertical smaring to the specified (Source) texture.
    /// </summary>
    public enum TextureMappingOptions
    {
        /// <summary>
        /// Character is 0, so the default mapping is per character.
        /// </summary>
        Character,
        Line,
        Paragraph,
        MatchAspect
    }


    public enum VertexSortingOrder
    {
        /// <summary>
        /// Normal is 0, Reverse is 1 and Depth is 2.
        /// </summary>
        Normal,
        Reverse,
        Depth
    }


    /// <summary>
    /// List of ways the text can truncate when it does not fit within the bounds of the text object.
    /// </summary>
    public enum TextOverflowModes
    {
        /// <summary>
        /// Words that can not fit within the bounds of the text object will be allowed to overflow.
        /// </summary>
        Overflow,

        /// <summary>
        /// Text that can not fit within the bounds will be truncated. Text is hidden bellow the first line.
        /// </summary>
        Ellipsis,

        /// <summary>
        /// Text that can not fit within the bounds will be masked and progressively hidden.
        /// </summary>
        Masking,

        /// <summary>
        /// Text that can not fit within the bounds will be truncated. Anything below the first line is hidden.
        /// </summary>
        Truncate,

        /// <summary>
        /// Text that can not fit within the bounds will be allowed to overflow.
        /// </summary>
        ScrollRect,

        /// <summary>
        /// Text that can not fit within the bounds will display only the visible portion and the page has to be changed in order to view the next portions of the text.
        /// </summary>
        Page
    }


    public enum TextRenderFlags
    {
        /// <summary>
        /// DontRender is 0 and Render is 0xFF, which is 255; no other values are named.
        /// </summary>
        DontRender = 0x0,
        Render = 0xFF
    }


    /// <summary>
    /// Determines where to place the caret.
    /// </summary>
    public enum CaretPosition
    {
        /// <summary>
        /// None is 0, the value when no caret side is set.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2
    }
}
