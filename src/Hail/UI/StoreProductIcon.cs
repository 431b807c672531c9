using UnityEngine;
using UnityEngine.UI;
using UI;

namespace Hail.UI
{
    public class StoreProductIcon : StoreDecorator
    {
        [SerializeField] private Image _Image;

        public override void ConfigView(DecoratorConfig decoratorConfig)
        {
            // Stays empty when there is no view or no image override; the sprite lookup below then
            // runs with an empty key.
            string image = string.Empty;

            StoreProductView productView = decoratorConfig.ProductView;
            if (productView != null)
            {
                // see if there's an image override stored with the product view
                if (!string.IsNullOrEmpty(productView.Image))
                {
                    image = productView.Image;
                }
            }

            // SD-1138: trying to set an included image for StreamingAssets
            Sprite loadedSprite = HailSpriteManager.Instance.GetSprite(image);
            if ( loadedSprite == null )
            {
                // Second attempt: load the same name from the common icons folder under Resources.
                loadedSprite = UIPrefabsManager.LoadSprite( "Hail/CommonIcons/" + image, false, false, false );
            }

            if (loadedSprite == null)
            { // if we still haven't found an image, let's go back to the defaults
                // Reads ProductView without the null check used above, so a missing view throws
                // here.
                switch (decoratorConfig.ProductView.ConsumableType)
                {
                    case BELNEZA.Client.Consumables.Types.Card:
                        image = "CardIcons/pf_icon_card_alchemist";
                        break;
                    case BELNEZA.Client.Consumables.Types.Chest:
                        image = "PVP/pf_icon_pvp_chest_bronze";
                        break;
                    case BELNEZA.Client.Consumables.Types.SoftCurrency:
                        image = "Currency/pf_icon_sc";
                        break;
                    case BELNEZA.Client.Consumables.Types.HardCurrency:
                        image = "Currency/pf_icon_hc";
                        break;
                    default: // this is a queue up
                        // ViewId must contain an underscore when it contains "chest", or
                        // GetChestImage throws.
                        if (decoratorConfig.ProductView.ViewId.Contains("chest"))
                        {
                            image = GetChestImage(decoratorConfig.ProductView.ViewId);
                        }
                        else
                        { // generic card icon should only come up in testing scenarios with no fallback loading from the gamedata
                            image = "CardIcons/pf_icon_card_default";
                        }
                        break;
                }
                // Always true here, since this block is only entered with a null sprite.
                if (loadedSprite == null)
                {
                    loadedSprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/" + image, false, false, false);
                }
            }

            // DEFECT-2907 included check for .png
            if (image.EndsWith(".png")) { } // do nothing
            else if (_Image != null)
            {
                // May assign null when every lookup failed, which leaves the image showing no
                // sprite.
                _Image.sprite = loadedSprite;
            }
        }

        public override void ConfigView(DecoratorConfig decoratorConfig, BELNEZA.Client.Model.ProductDrop drop)
        {
            // Image is always empty at this point, so the switch always runs.
            string image = string.Empty;
            if (string.IsNullOrEmpty(image))
            {
                switch (drop.ConsumableType())
                {
                    case BELNEZA.Client.Consumables.Types.Card:
                        image = "CardIcons/pf_icon_card_alchemist";
                        break;
                    case BELNEZA.Client.Consumables.Types.Chest:
                        image = "PVP/pf_icon_pvp_chest_bronze";
                        break;
                    case BELNEZA.Client.Consumables.Types.SoftCurrency:
                        image = "Currency/pf_icon_sc";
                        break;
                    case BELNEZA.Client.Consumables.Types.HardCurrency:
                        image = "Currency/pf_icon_hc";
                        break;
                    // A recipe whose ID lacks "chest" leaves image empty, so the load below asks
                    // for the bare folder path.
                    case BELNEZA.Client.Consumables.Types.Recipe:  // uses chest icon when creating queueup package 
                        if (drop.GetID().Contains("chest"))
                        {
                            image = GetChestImage(drop.GetID());
                        }
                        break;
                    default:
                        //check the decorator configuration, which could be static on the prefab as it is with event packages
                        if (decoratorConfig.ProductView.ViewId.Contains("chest"))
                        {
                            image = GetChestImage(decoratorConfig.ProductView.ViewId);
                        }
                        else
                        { // generic card icon should only come up in testing scenarios with no fallback loading from the gamedata
                            image = "CardIcons/pf_icon_card_default";
                        }
                        break;
                }
            }

            // DEFECT-2907 included check for .png
            if (image.EndsWith(".png")) { } // do nothing
            else if (_Image != null)
            {
                _Image.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/" + image, false, false, false);
            }
        }

        /// <summary>
        /// Drops the last underscore and what follows it; for example "silver_chest_2" gives
        /// "PVP/pf_icon_silver_chest". Throws when the ID has no underscore, because LastIndexOf
        /// returns -1.
        /// </summary>
        private string GetChestImage( string chestId )
        {
            int lastIndex = chestId.LastIndexOf('_');
            string storeId = chestId.Substring(0, lastIndex);
            return "PVP/pf_icon_" + storeId;
        }

    }
}
