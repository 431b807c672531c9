/*
 * Gives a uniform text and color interface over a UI Text, found from the serialized field or else
 * on this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    /// <summary>
    /// One per GameObject, so the fallback lookup of the Text component always resolves to the same
    /// Text.
    /// </summary>
    [DisallowMultipleComponent]
    public class TextController : MonoBehaviour
    {
        [SerializeField]
        private Text _TextComponent;

        /// <summary>
        /// Falls back to the Text on this GameObject when the serialized reference is empty and
        /// stores the result. If that Text is missing too, the text and color accessors throw.
        /// </summary>
        private Text textComponent
        {
            get
            {
                if (_TextComponent == null)
                {
                    _TextComponent = GetComponent<Text>();
                }
                return _TextComponent;
            }
        }

        public string text
        {
            get
            {
                return textComponent.text;
            }
            set
            {
                textComponent.text = value;
            }
        }

        public Color color
        {
            get
            {
                return textComponent.color;
            }
            set
            {
                textComponent.color = value;
            }
        }
    }
}
