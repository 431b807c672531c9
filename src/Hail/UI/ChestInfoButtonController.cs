/*
 * Shows one chest type's icon and card count, and opens an info tooltip for it when tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BELNEZA.Client;

namespace Hail.UI
{
    public class ChestInfoButtonController : MonoBehaviour
    {
        [SerializeField] Image _Image;
        [SerializeField] TextMeshProUGUI _AmountText;
        [SerializeField] Transform _TooltipOrigin;
        ChestInfoTooltipController _openCallout;
        Config _config;

        /// <summary>
        /// The icon is looked up in the card art atlas first, and loaded from the common icons
        /// folder only when the atlas has no sprite of that name.
        /// </summary>
        public void Init(Config config)
        {
            _config = config;
            if (_Image != null)
            {
                Sprite atlasSprite = HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", config.Image);
                if (atlasSprite == null)
                {
                    atlasSprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/" + config.Image);
                }
                _Image.sprite = atlasSprite;
            }
            if (_AmountText != null && config != null && config.Contents != null)
            {
                _AmountText.text = config.Contents.TotalCards.ToString();
            }
        }

        public void OnClick()
        {
            Vector3 anchorPoint = _TooltipOrigin != null ? _TooltipOrigin.position : this.transform.position;
            // The tooltip key is the image name with the league number appended, so image abc and
            // league 2 give abc2; the tooltip is anchored at _TooltipOrigin, or at this button
            // when that is unset.
            ChestInfoTooltipController.OpenChestInfoTooltip(_config.Image + _config.League, _config.Contents, anchorPoint, UILayer.DIALOGUE);
        }

        public class Config
        {
            public int League;
            public string Image;
            public ChestData Contents;
        }
    }
}
