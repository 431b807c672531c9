/*
 * A reward display button that shows either one reward in a single layout or several rewards as
 * rows instantiated from a list layout. Each reward is turned into a ViewConfig, an icon path plus
 * a text, according to its consumable type. A hand-built ViewConfig can also carry a click action,
 * and that is the only case in which the button becomes interactable. Sprites are looked up in two
 * atlases in turn, with loading by path as the last resort.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.UI;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class RewardWidgetController : ButtonBaseController
    {
        /// <summary>
        /// Plain view data. A null OnClick leaves the button non-interactive when passed to the
        /// ViewConfig overload of Init.
        /// </summary>
        public class ViewConfig
        {
            public string IconPath;
            public string MainText;
            public Action OnClick;
        }

        [SerializeField] RewardWidgetLayout _SingleRewardLayout;
        [SerializeField] RewardWidgetLayout _ListRewardLayout;
        [SerializeField] Transform _Container;

        public void Init(ViewConfig config)
        {
            SetupSingleView(config);
            SetupButton(config);
        }

        /// <summary>
        /// Reward-based widgets are display only and are never interactable.
        /// </summary>
        public void Init(IConsumable reward)
        {
            ViewConfig config = GetConfigForReward(reward);
            SetupSingleView(config);
            Interactable = false;
        }

        /// <summary>
        /// Expects a non-null list. Each reward becomes its own row in the list layout.
        /// </summary>
        public void Init(List<IConsumable> rewards)
        {
            List<ViewConfig> configs = new List<ViewConfig>();
            for (int i = 0; i < rewards.Count; i++)
            {
                configs.Add(GetConfigForReward(rewards[i]));
            }
            SetupMultipleView(configs);
            Interactable = false;
        }

        ViewConfig GetConfigForReward(IConsumable reward)
        {
            var config = new ViewConfig();
            BELNEZA.Client.Consumables.Types rewardType = reward.ConsumableType();
            string rewardId = reward.GetID();

            // IDs containing "pvp_chest_" are treated as chests, whatever type the consumable
            // reports.
            if (rewardId.Contains("pvp_chest_"))
            {
                rewardType = BELNEZA.Client.Consumables.Types.Chest;
            }
            
            switch (rewardType)
            {
                case BELNEZA.Client.Consumables.Types.Chest:
                    config.IconPath = reward.GetIcon();
                    if (rewardId.Contains("tutorial"))
                    {
                        config.MainText = LocalizationProvider.Localize("ID_CHEST_TUTORIAL_LEAGUE");
                    }
                    else
                    {
                        // The league text is whatever follows the last underscore, so
                        // "pvp_chest_3" gives "3". With no underscore, LastIndexOf returns -1 and
                        // Substring(0) keeps the whole ID.
                        int lastUnderscoreIndex = rewardId.LastIndexOf('_');
                        string leagueText = rewardId.Substring(lastUnderscoreIndex + 1);
                        config.MainText = string.Format(LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), leagueText);
                    }
                    break;
                case BELNEZA.Client.Consumables.Types.SoftCurrency:
                    // Soft currency uses the icon name with a "_rewards" suffix. A quantity of 50
                    // shows as "+50", while the default case below shows just "50".
                    config.IconPath = reward.GetIcon() + "_rewards";
                    config.MainText = "+" + reward.GetQuantity();
                    break;
                case BELNEZA.Client.Consumables.Types.HardCurrency:
                    config.IconPath = reward.GetIcon();
                    config.MainText = "+" + reward.GetQuantity();
                    break;
                default:
                    config.IconPath = reward.GetIcon();
                    config.MainText = reward.GetQuantity().ToString();
                    break;
            }
            return config;
        }

        void SetupButton(ViewConfig config)
        {
            // Interactable is set in both branches, so reusing a widget does not keep an earlier
            // state.
            if (config.OnClick != null)
            {
                Interactable = true;
                onClick.AddListener(() =>
                {
                    config.OnClick();
                });
            }
            else
            {
                Interactable = false;
            }
        }

        void SetupSingleView(ViewConfig config)
        {
            if (_SingleRewardLayout != null && _Container != null)
            {
                // The single layout is moved under the container with worldPositionStays false, so
                // it takes the container's local layout.
                _SingleRewardLayout.transform.SetParent(_Container.transform, false);
                if (_SingleRewardLayout.Icon != null)
                {
                    _SingleRewardLayout.Icon.sprite =GetSprite(config.IconPath);
                }
                if (_SingleRewardLayout.Text != null)
                {
                    _SingleRewardLayout.Text.text = config.MainText;
                }
                _SingleRewardLayout.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Tries the CardArt atlas, then the Global atlas, then a direct sprite load by path. It
        /// can still return null if none of them finds the sprite.
        /// </summary>
        private Sprite GetSprite(string spritePath)
        {
            var itemSprite =HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", spritePath);
            if (itemSprite == null)
            {
                itemSprite = HailSpriteManager.Instance.GetSprite("HailAtlas_Global", spritePath);
            }
            if (itemSprite == null)
            {
                itemSprite = UIPrefabsManager.LoadSprite(spritePath);
            }

            return itemSprite;
        }

        void SetupMultipleView(List<ViewConfig> configs)
        {
            if (_ListRewardLayout != null && _Container != null)
            {

                for (int i = 0; i < configs.Count; i++)
                {
                    // Each row is a new instance of the list layout template, created under the
                    // container. The template itself is never activated here.
                    var row = Instantiate<RewardWidgetLayout>(_ListRewardLayout, _Container, false);
                    if (row.Icon != null)
                    {
                        row.Icon.sprite = GetSprite(configs[i].IconPath);
                    }
                    if (row.Text != null)
                    {
                        row.Text.text = configs[i].MainText;
                    }
                    row.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Holds the icon and text targets for a single view or a list row. Either one may be left
    /// unassigned and is then skipped.
    /// </summary>
    public class RewardWidgetLayout : MonoBehaviour
    {
        public Image Icon;
        public TMPro.TextMeshProUGUI Text;
    }
}
