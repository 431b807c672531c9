/*
 * Fills a one- or two-line bonus label from a string array, showing only the lines it uses.
 */
using UnityEngine;
using TMPro;

namespace Hail.UI
{
    public class StoreBonusLabelController : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _TopText;

        [SerializeField]
        TextMeshProUGUI _BotText;

        public void Set(string[] strings)
        {
            // A null or empty array changes nothing, so the texts keep their previous visibility
            // and content.
            if (strings != null && strings.Length > 0)
            {
                if (strings.Length == 1)
                {
                    ToggleObject(_TopText, true);
                    ToggleObject(_BotText, false);
                    SetText(_TopText, strings[0]);
                }
                else if (strings.Length >= 2)
                {
                    // Two or more strings show both lines; strings after the second are ignored.
                    ToggleObject(_TopText, true);
                    ToggleObject(_BotText, true);
                    SetText(_TopText, strings[0]);
                    SetText(_BotText, strings[1]);
                }
            }
        }

        /// <summary>
        /// Both helpers ignore an unassigned text field, so either line may be left empty in the
        /// prefab.
        /// </summary>
        void ToggleObject(TextMeshProUGUI obj, bool active)
        {
            if (obj != null)
            {
                obj.gameObject.SetActive(active);
            }
        }

        void SetText(TextMeshProUGUI textComponent, string text)
        {
            if (textComponent != null)
            {
                textComponent.text = text;
            }
        }
    }
}
