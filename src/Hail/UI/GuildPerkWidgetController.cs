using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    /// <summary>
    /// One line of perk text with a highlight shown when the perk is unlocked.
    /// </summary>
    public class GuildPerkWidgetController: StatWidgetBaseController
    {
        #region Inspector Fields
        [SerializeField]
        private TextMeshProUGUI _perkDescription = null;
        [SerializeField]
        private Image _highlight = null;
        #endregion

        /// <summary>
        /// Initializes the perk widget.
        /// </summary>
        /// <param name="unlocked">Whether the perk is unlocked; shows the highlight.</param>
        /// <param name="perkDescription">The text describing the perk.</param>
        public void Init(bool unlocked, string perkDescription)
        {
            if (_perkDescription != null)
            {
                _perkDescription.text = perkDescription;
            }

            if (_highlight != null)
            {
                // The highlight is toggled both ways, so a reused widget does not keep a stale
                // state.
                _highlight.gameObject.SetActive(unlocked);
            }
        }
    }
}
