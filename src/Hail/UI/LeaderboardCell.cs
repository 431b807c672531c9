/*
 * Base class for leaderboard rows. InitBase writes the rank number and passes the rank change to
 * the progress icon when that icon exists and is active. It also shows a place badge sprite for
 * ranks up to 3 and hides the badge for lower ranks.
 */
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public abstract class LeaderboardCell : ScrollViewCell
    {
        [SerializeField]
        protected TextMeshProUGUI _PositionText = null;
        [SerializeField]
        protected Image _PositionIcon = null;
        [SerializeField]
        protected LeaderboardProgressIcon _ProgressIcon = null;
        [SerializeField]
        protected GameObject _ColorLayer = null;

        protected void InitBase(int position, int posChange = 0)
        {
            _PositionText.text = position.ToString();

            // A progress icon that is inactive in the prefab is left untouched, so a row variant
            // can hide rank movement just by disabling that object.
            if(_ProgressIcon != null && _ProgressIcon.gameObject.activeSelf)
            {
                _ProgressIcon.SetProgressValue(posChange);
            }

            if(_PositionIcon != null)
            {
                // Ranks of zero or below also pass this test and try to load a badge. When no
                // sprite is found, the icon keeps whatever sprite and visibility it had before.
                if(position <= 3)
                {
                    Sprite iconSprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leaderboards/icon_leaderboard_place_" + position);
                    if(iconSprite != null)
                    {
                        _PositionIcon.sprite = iconSprite;
                        _PositionIcon.gameObject.SetActive(true);
                    }
                }
                else
                {
                    _PositionIcon.gameObject.SetActive(false);
                }
            }
        }
    }
}
