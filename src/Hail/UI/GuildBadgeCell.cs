//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;

using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildBadgeCell
    ///-----------------------------------------------------------------------------
    public class GuildBadgeCell : ScrollViewCell
    {
        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        UnityEngine.UI.Image _Icon;
        /// <summary>
        /// Set by Init and invoked with _iconId when the cell is clicked.
        /// </summary>
        System.Action<string> _onClickBadge;
        string _iconId;

        //---------------------
        // MEMBER METHODS
        //---------------------
        public void Init(string iconId, System.Action<string> onClickBadge)
        {
            _iconId = iconId;
            _onClickBadge = onClickBadge;

            if (_Icon != null)
            {
                // The sprite path is the icon id appended to the guild icons folder. If no sprite
                // loads, the image keeps whatever sprite it already had.
                Sprite iconSprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + iconId);
                if (iconSprite != null)
                {
                    _Icon.sprite = iconSprite;
                }
            }
        }

        public string GetIconId()
        {
            return _iconId;
        }

        public void OnClickBadge()
        {
            // Without a callback, a click does nothing.
            if (_onClickBadge != null)
            {
                _onClickBadge.Invoke(_iconId);
            }
        }
    }
}
