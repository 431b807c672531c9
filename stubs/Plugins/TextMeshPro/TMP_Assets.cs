// Plug-in stand-in for TextMeshPro: font asset and the sub-objects TextMeshPro adds under a text (blank, draw nothing).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        /// <summary>Rereads the glyph tables from the font's material; there are none to read.</summary>
        public void ReadFontDefinition()
        {
        }
    }

    public class TMP_SubMesh : MonoBehaviour
    {
    }

    public class InlineGraphic : MaskableGraphic
    {
    }
}
