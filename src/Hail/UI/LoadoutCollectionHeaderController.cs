/*
 * Header for the card collection list. It adds a found-cards counter and a sort button to the base
 * header, and the owner supplies the current sort mode and the sort action through SetOnClickSort.
 */
using System;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class LoadoutCollectionHeaderController : LoadoutHeaderController
    {
        [SerializeField] private TextMeshProUGUI _FoundText;
        [SerializeField] private ButtonBaseController _SortButton;
        
        private Action _onClickSort;
        
        public override void Init(string headerText)
        {
            base.Init(headerText);

            if (_SortButton != null)
            {
                _SortButton.SetState(ButtonState.ACTIVE);   
            }

            if (_FoundText != null)
            {
                int unlocked = CardManager.Instance.GetUserCardCollectionCount();
                int total = CardManager.Instance.GetTotalCardCollectionCount();

                // Shows unlocked over total card counts from CardManager, for example Found:
                // 12/40. This label is not localized.
                _FoundText.text = string.Format("Found: {0}/{1}", unlocked, total);
            }
        }

        public void SetOnClickSort(CardCollectionAdapter.SortMode currentSortMode, Action onClickSort)
        {
            if (_SortButton != null)
            {
                // The label key is ID_SORT_ followed by the enum member's name.
                _SortButton.SetText(LocalizationProvider.Localize("ID_SORT_"+currentSortMode.ToString()));   
            }
            
            _onClickSort = onClickSort;
        }

        public void OnClickSort()
        {
            // Clicks that arrive before SetOnClickSort do nothing.
            if (_onClickSort != null)
            {
                _onClickSort.Invoke();
            }
        }
    }
}
