/*
 * Fills a name label and a value label, accepting either a string or an integer value.
 */
using UnityEngine;
using TMPro;

namespace Hail.UI
{
    public class NameValueViewController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI Name;
        [SerializeField]
        private TextMeshProUGUI Value;

        public void Init(string name, string value)
        {
            if (Name != null)
            {
                Name.text = name;
            }
            if (Value != null)
            {
                Value.text = value;
            }
        }

        /// <summary>
        /// Same as the string overload, except the integer is turned into text with ToString.
        /// Labels that are not assigned are skipped.
        /// </summary>
        public void Init(string name, int value)
        {
            if (Name != null)
            {
                Name.text = name;
            }
            if (Value != null)
            {
                Value.text = value.ToString();
            }
        }
    }
}
