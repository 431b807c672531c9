/*
 * Draws one row of the guild perk list and works out its size ahead of time. Init clears any
 * widgets left from an earlier use of the cell and writes the level and XP labels. It marks the
 * row unlocked when the perk level is at or below the guild's level, and adds one widget for each
 * non-empty perk field. GetPerkCount counts the same five fields under the same conditions.
 * GetCellSizeForPerkCount combines that count with the sizes of the cell and widget prefabs and
 * the layout group's padding and spacing to return a row size before any cell exists.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using UI;

namespace Hail.UI
{
	public class GuildPerkCellController : ScrollViewCell
	{
        [SerializeField] private TextMeshProUGUI _levelLabel = null;
        [SerializeField] private TextMeshProUGUI _xpNeededLabel = null;
        [SerializeField] private Transform _widgetParent = null;
		[SerializeField] private ToggleImageWidgetController _unlockedSprite = null;
        [SerializeField] private VerticalLayoutGroup _verticalGroup = null;

        private CopyRectComponent _copyRectComponent = null;

        private Action<PerksManager.GuildPerks> _onClickPerkCell = null;
        private PerksManager.GuildPerks _perk = null;

        #region MonoBehavior
        private void Start()
        {
            _copyRectComponent = GetComponent<CopyRectComponent>();
        }
        #endregion

        #region Public Methods
        public void Init(PerksManager.GuildPerks perk, int currentLevel, Action<PerksManager.GuildPerks> onClickPerkCell)
		{
            // Cells are reused, so earlier widgets are removed first; Unity destroys them at the
            // end of the frame.
            if (_widgetParent.childCount > 0)
            {
                foreach (Transform child in _widgetParent.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            if (_levelLabel != null)
            {
                _levelLabel.text = string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_LEVEL"), perk.Level);
            }

            if (_xpNeededLabel != null)
            {
                // Shows the experience table's requirement for the perk's own level; with no
                // entry, the label keeps its previous text.
                GuildExperienceData expData = GamedataProvider.Gamedata.GuildExperience.FindByLevel(perk.Level);
                if (expData != null)
                {
                    int xpNeeded = expData.ExpRequired;
                    _xpNeededLabel.text = string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_XP_NEEDED"), xpNeeded);
                }
            }

            // For example, a level 5 perk is unlocked for a guild at level 5 or higher and locked
            // for a guild at level 4.
            bool isUnlocked = perk.Level <= currentLevel;

            if (_unlockedSprite != null)
            {
                _unlockedSprite.Toggle(isUnlocked);
            }    
             
            // Widgets are added in a fixed order: XP, SC, quest items, free chest, card discount.
            // XP and SC count when non-zero, while chest and discount count only when positive.
            if(perk.XPIncrease != 0)
            {
                AddPerkWidget(isUnlocked, perk.XPIncreaseDescription);
            }

            if(perk.SCIncrease != 0)
            {
                AddPerkWidget(isUnlocked, perk.SCIncreaseDescription);
            }

            if(perk.QuestItemsIncrease != null && perk.QuestItemsIncrease.Count > 0)
            {
                AddPerkWidget(isUnlocked, perk.QuestItemsIncreaseDescription);
            }

            if(perk.FreeChestQty > 0)
            {
                AddPerkWidget(isUnlocked, perk.FreeChestQtyDescription);
            }

            if(perk.CardDiscount > 0)
            {
                AddPerkWidget(isUnlocked, perk.CardDiscountDescription);
            }

            // The perk and callback are stored last, so OnClickPerkCell reports the perk this cell
            // was most recently given.
            _perk = perk;
            _onClickPerkCell = onClickPerkCell;
		}

        private void AddPerkWidget(bool unlocked, string perkDescription)
        {
            GuildPerkWidgetController widgetController = UIPrefabsManager.Load<GuildPerkWidgetController>("Hail/2.0_MainHub/Guilds/GuildPerkWidget");
            widgetController.Init(unlocked, perkDescription);            
            widgetController.transform.SetParent(_widgetParent, false);
        }

        public void OnClickPerkCell()
        {
            if (_onClickPerkCell != null)
            {
                _onClickPerkCell(_perk);
            }
        }

        public static Vector2 GetCellSizeForPerkCount(PerksManager.GuildPerks perk)
        {
            int perkCount = GetPerkCount(perk);
            // Returned unchanged, as 1 by 1, when the cell prefab fails to load.
            Vector2 cellSize = new Vector2(1,1);

            // Fallback sizes for when a prefab fails to load; padding and spacing stay 0 when the
            // cell has no layout group.
            float preferredCellWidth = 260.0f;
            float preferredCellHeight = 100.0f;

            float paddingX = 0.0f;
            float paddingY = 0.0f;
            float verticalSpaceX = 0.0f;

            float preferredWidgetWidth = 328.0f;
            float preferredWidgetHeight = 0.25f;

            GameObject cell = UIPrefabsManager.Load("Hail/2.0_MainHub/Guilds/GuildPerkCell");
            if (cell != null)
            {
                RectTransform tempCellRt = cell.GetComponent<RectTransform>();
                preferredCellWidth = tempCellRt.sizeDelta.x;
                preferredCellHeight = tempCellRt.sizeDelta.y;

                CopyRectComponent copyRect = cell.GetComponent<CopyRectComponent>();
                if(copyRect != null)
                {
                    // Sizes are computed only when the cell's CopyRectComponent copies height or
                    // width; otherwise the prefab's own sizeDelta is returned.
                    if(copyRect.CopyHeight || copyRect.CopyWidth)
                    {                        
                        //Get Padding From VerticalGroup
                        GuildPerkCellController controller = cell.GetComponent<GuildPerkCellController>();
                        // controller is the loaded prefab's component, and its private layout
                        // group field is readable here because this method belongs to the same
                        // class.
                        if(controller != null && controller._verticalGroup != null)
                        {
                            paddingX = controller._verticalGroup.padding.left + controller._verticalGroup.padding.right;
                            paddingY = controller._verticalGroup.padding.top + controller._verticalGroup.padding.bottom;
                            verticalSpaceX = controller._verticalGroup.spacing;
                        }
                        //Get Perk Height
                        if(perkCount > 0)
                        {
                            GameObject perkPrefab = UIPrefabsManager.Load("Hail/2.0_MainHub/Guilds/GuildPerkWidget");
                            if(perkPrefab != null)
                            {
                                RectTransform tempWidgetRT = perkPrefab.GetComponent<RectTransform>();
                                preferredWidgetWidth = tempWidgetRT.sizeDelta.x;
                                preferredWidgetHeight = tempWidgetRT.sizeDelta.y;
                                Destroy(perkPrefab);
                            }
                        }
                        //Calculate Height
                        if(copyRect.CopyHeight)
                        {
                            // Height is the vertical padding plus every widget and the gaps
                            // between them. With top and bottom padding of 10 each, spacing of 5,
                            // a widget height of 40 and 3 perks, 20 + 120 + 10 gives 150. With no
                            // perks, the height is just the padding.
                            var perkHeight = perkCount > 0 ? (perkCount * preferredWidgetHeight) + ((perkCount - 1) * verticalSpaceX) :
                                                             0;
                            preferredCellHeight = paddingY + perkHeight;
                        }
                        //Calculate Width
                        if(copyRect.CopyWidth)
                        {
                            // Width is one widget wide plus horizontal padding, so left and right
                            // padding of 8 with a 328-wide widget gives 344.
                            preferredCellWidth = paddingX + preferredWidgetWidth;
                        }
                        cellSize = new Vector2(preferredCellWidth, preferredCellHeight);
                        // The loaded cell object is destroyed once measured, both here and on the
                        // fallback path below.
                        Destroy(cell);
                        return cellSize;
                    }
                }
                cellSize = tempCellRt.sizeDelta;
                Destroy(cell);
            }
            return cellSize;
        }

        /// <summary>
        /// Must use the same conditions as Init so the computed height matches the widgets actually
        /// added; a null QuestItemsIncrease counts as empty.
        /// </summary>
        public static int GetPerkCount(PerksManager.GuildPerks perk)
        {
            int count = 0;
            if (perk.XPIncrease != 0)
            {
                count += 1;
            }

            if (perk.SCIncrease != 0)
            {
                count += 1;
            }

            if (perk.QuestItemsIncrease != null && perk.QuestItemsIncrease.Count > 0)
            {
                count += 1;
            }

            if (perk.FreeChestQty > 0)
            {
                count += 1;
            }

            if (perk.CardDiscount > 0)
            {
                count += 1;
            }
            return count;
        }
		#endregion
	}
}
