/*
 * Shows the card shop's products in the order they were configured, along with a shopkeeper intro
 * animation and a guild discount label. Cells are either built by the base class or pre-placed in
 * the editor and filled by index. The discount text is computed when the list initializes and
 * again on every guild level-up or guild change event. It is derived from the player's guild level
 * through a PerksManager, which is created and registered the first time it is needed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using BELNEZA.Events;
using BELNEZA.Client.Model;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone;
using Keystone = BELNEZA.Keystone.Services;

namespace Hail.UI
{
    public class StoreCardShopDisplayController : StoreDisplayController
    {
        [SerializeField] private Animation _ShopkeeperAnim;
        [SerializeField] private GameObject _DiscountLabel;
        [SerializeField] private TMPro.TextMeshProUGUI _DiscountText;

        private const string ANIM_SHOPKEEPER_INTRO = "Shopkeeper_Intro";
        private const string ANIM_SHOPKEEPER_IDLE = "Shopkeeper_idle";

        void Start()
        {            
            // These registrations are paired with the unregistrations in OnDestroy, and both must
            // use the same event names and handler.
            GameEventsManager.Instance.RegisterListener("ON_GUILD_LEVEL_UP", SetDiscountText);
            GameEventsManager.Instance.RegisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", SetDiscountText);
        }

        /// <summary>
        /// Sorts nothing, so products keep the order they arrive in.
        /// </summary>
        protected override void SortProducts(List<StoreProduct> products)
        {
            // keep the configured order
        }

        protected override IEnumerator InternalInit(ViewConfig config)
        {
            if (_CellContainer.childCount <= 0)
            {
                yield return StartCoroutine(base.InternalInit(config));
            }
            else
            { //our store items are made in editor...
                // Child i receives config.Products[i], so the list needs at least as many products
                // as there are children. A child without a cell component still uses up its index.
                for (int i = 0; i < _CellContainer.childCount; i++)
                {
                    StoreBaseCellController cell = _CellContainer.GetChild(i).GetComponent<StoreBaseCellController>();
                    if ( cell != null)
                    {
                        cell.Init( config.Products[i] );
                    }
                }
            }

            SetDiscountText();
            yield return null;
        }

        private void SetDiscountText()
        {
            int guildLevel = (int)Keystone.ServiceLocator.Get<Keystone.IUserStatProvider>().UserStat.GuildLevel;
            PerksManager perksManager = Keystone.ServiceLocator.Get<PerksManager>();
            if ( perksManager == null )
            {
                // Created and registered once, so later calls reuse the same instance.
                perksManager = new PerksManager( GamedataProvider );
                Keystone.ServiceLocator.Register<PerksManager>( perksManager );
            }

            float discount = -1;
            if (perksManager != null)
            {
                discount = perksManager.GetUserCardDiscount(guildLevel);
            }

            // The discount is a fraction, so 0.15 is formatted as 15. When it is not positive, the
            // text is left unchanged and only the label is hidden.
            if (discount > 0 && _DiscountText != null)       // if they're in a guild w/ a discount
            {
                _DiscountText.text = string.Format(BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_STORE_CARD_SHOP_GUILD_DISCOUNT_FORMAT"), discount * 100f);
            }

            if ( _DiscountLabel != null)
            {
                _DiscountLabel.SetActive( discount > 0 );
            }
        }

        public override void OnIntroToStore()
        {
            base.OnIntroToStore();

            if (_ShopkeeperAnim != null)
            {
                // The intro plays once, and its completion callback then starts the idle clip.
                StartCoroutine(_ShopkeeperAnim.PlayWithCallback(ANIM_SHOPKEEPER_INTRO, () =>                        
                {
                    _ShopkeeperAnim.Play(ANIM_SHOPKEEPER_IDLE);
                }));
            }
        }

        private void OnDestroy()
        {
            GameEventsManager.Instance.UnregisterListener("ON_GUILD_LEVEL_UP", SetDiscountText);
            GameEventsManager.Instance.UnregisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", SetDiscountText);
        }
    }
}
