// Plug-in stand-in for TextMeshPro: the text component base, kept as plain UI text (text, color, font) that draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = string.Empty;
        TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public TMP_FontAsset font { get; set; }
        public virtual Material fontSharedMaterial { get; set; }
        public bool richText { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;

        /// <summary>Layout results; this stand-in lays nothing out, so it holds no links.</summary>
        public TMP_TextInfo textInfo
        {
            get { return m_textInfo ?? (m_textInfo = new TMP_TextInfo()); }
        }

        public void SetText(string text)
        {
            this.text = text;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;

        public string GetLinkID()
        {
            return linkId ?? string.Empty;
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>No glyphs are laid out, so no point is ever over a link.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
