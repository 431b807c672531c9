/*
 * Feeds a scrolling card-collection list. A CardCollectionAdapter turns the section layout and the
 * current sort mode into a flat list of cell configs, and this class serves that list to a
 * SimpleScrollView through CellCount, GetCellPath and SetCell. Init must run before any refresh,
 * because RefreshCollection uses the adapter and layout it stores. The decks cell is bound once to
 * a LoadoutDecksController, which calls back here when the active deck changes or a card is
 * equipped. Starting an equip locks scrolling until a card is equipped or equipping is cancelled,
 * and slot clicks are scrolled into view before being forwarded to the listener given to Init.
 */
namespace Hail.UI
{
    using UnityEngine;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BELNEZA.Client;
    using BELNEZA.Client.Model;
    using UnityEngine.UI;

    public class CardCollectionScrollViewController : MonoBehaviour, BELNEZA.Keystone.UI.SimpleScrollView.ISimpleScrollViewDelegate, LoadoutSlotController.ISlotEventListener
    {
        [SerializeField]
        private ScrollRect _ViewScroll = null;

        [SerializeField]
        private BELNEZA.Keystone.UI.SimpleScrollView _ScrollView = null;
        /// <summary>
        /// Subtracted from the clicked slot's top edge in OnClickSlot, so the range scrolled into
        /// view starts this many units above the slot.
        /// </summary>
        [SerializeField]
        private float _ScrollHiddenTopOffset = 30.0f;

        /// <summary>
        /// Added to a clicked slot's absolute cell position to form the far corner of the range
        /// that must be visible.
        /// </summary>
        internal Vector2 CardMenuSize;

        /// <summary>
        /// Replaced with the adapter's list on every refresh; CellCount, GetCellPath and SetCell
        /// all index into it.
        /// </summary>
        private List<CardCollectionScrollViewController.CellConfig> _cellConfigs = new List<CellConfig>();

        /// <summary>
        /// Null until SetCell binds the decks cell for the first time, which is why most uses check
        /// it first.
        /// </summary>
        private LoadoutDecksController _decksController;

        private LoadoutSlotController.ISlotEventListener _slotEventListener;

        private CardCollectionAdapter _collectionAdapter;
        /// <summary>
        /// Advanced by NextSortMode and handed to the adapter on every refresh.
        /// </summary>
        private CardCollectionAdapter.SortMode _currentSortMode = CardCollectionAdapter.SortMode.LEAGUE;
        List<CardCollectionAdapter.Sections> _layout;
        public CardCollectionScrollViewController()
        {
            
        }

        #region Init

        public void Init(List<CardCollectionAdapter.Sections> layout, CardCollectionAdapter collectionAdapter, LoadoutSlotController.ISlotEventListener slotListener)
        {
            _layout = layout;
            _collectionAdapter = collectionAdapter;
            _slotEventListener = slotListener;
            // The first build marks the scroll view dirty instead of sorting, so no scroll
            // position is applied.
            RefreshCollection(false, 0.0f, false);
        }

        private void Awake()
        {
            if (_ScrollView != null)
            {
                _ScrollView.Delegate = this;
                // Any drag start clears the current slot selection through OnDrag.
                _ScrollView.IsDragging = this.OnDrag;
            }
        }
        #endregion

        #region ScollControlls
        public float GetScrollPosition()
        {
            return _ViewScroll.content.anchoredPosition.y;
        }

        /// <summary>
        /// Reads the content offset before rebuilding, then sorts with that offset and wait set to
        /// true, so the list returns to where the user was.
        /// </summary>
        public void RefreshCollectionScrollBack()
        {
            float pos = _ViewScroll.content.anchoredPosition.y;
            RefreshCollection(false, 0.0f, false);
            _ScrollView.Sort(pos, true);
        }

        /// <summary>
        /// Does nothing at all when no scroll view is assigned, not even an adapter rebuild. With
        /// sort true the view is re-sorted to the given vertical offset; otherwise it is only
        /// marked dirty. The decks controller is refreshed last so it sees the rebuilt configs.
        /// </summary>
        public void RefreshCollection(bool sort = false, float vertical = 0f, bool wait = false)
        {
            if (_ScrollView != null)
            {
                _cellConfigs.Clear();
                _collectionAdapter.Init(_layout, _currentSortMode);
                _cellConfigs = _collectionAdapter.GetConfigs();

                if (_ScrollView != null)
                {
                    if (sort)
                    {
                        _ScrollView.Sort(vertical, wait);
                    }
                    else
                    {
                        _ScrollView.SetDirty();
                    }
                }
                if (_decksController != null)
                    _decksController.Refresh();
            }
        }

        public void PlayIntro()
        {
            if (_decksController != null)
                _decksController.PlayIntro();
        }

        /// <summary>
        /// ScrollRect normalized positions run from 0 to 1, so the defaults of 1 jump to the top
        /// and right edge. Equipping is cancelled first, which also turns scrolling back on.
        /// </summary>
        public void Reset(float vertical = 1f, float horizontal = 1f)
        {
            CancelEquipping();

            if (_ViewScroll)
            {
                _ViewScroll.verticalNormalizedPosition = vertical;
                _ViewScroll.horizontalNormalizedPosition = horizontal;
            }
        }

        #endregion
        #region EventHandling
        /// <summary>
        /// Requires the decks cell to be bound already. Scrolling is disabled only after the scroll
        /// to 140 finishes, and stays off until OnCardEquipped or CancelEquipping turns it back on.
        /// </summary>
        public void StartCardEquipping(UserCard card)
        {
            _decksController.OnStartEquip(card);
            _ScrollView.ScrollToPosition(140f, false, () =>
            {
                _ScrollView.ToggleScrolling(false);
            });
        }

        /// <summary>
        /// Clears any slot selection before switching. The rebuild and the deck-change animation
        /// run only if CardManager accepts the new deck index.
        /// </summary>
        void OnActiveDeckChange(int selected)
        {
            if (_slotEventListener != null)
                _slotEventListener.OnClickSlot(null);

            if (CardManager.Instance.ChangeSelectedDeck(selected))
            {
                this.RefreshCollection();
                _decksController.PlayChangeDeckAnim();
            }
        }

        /// <summary>
        /// Scrolling is re-enabled either way; a null card means no card was placed, so equip mode
        /// is cancelled instead of rebuilding.
        /// </summary>
        void OnCardEquipped(int slotIndex, UserCard card)
        {
            _ScrollView.ToggleScrolling(true);

            if (card != null)
            {
                _collectionAdapter.EquipCardAtIndex(slotIndex, card);
                this.RefreshCollection();
            }
            else
                CancelEquipping();
        }

        public void CancelEquipping()
        {
            _ScrollView.ToggleScrolling(true);
            if (_decksController != null && _decksController.EquipState)
                _decksController.CancelEquipping();
        }

        /// <summary>
        /// Only the start of a drag (true) clears the selection; the end of a drag is ignored.
        /// </summary>
        void OnDrag(bool dragging)
        {
            if (dragging)
            {
                if (_slotEventListener != null)
                {
                    _slotEventListener.OnClickSlot(null);
                }
            }
        }

        /// <summary>
        /// Example: a cell at (-20, -400) with CardMenuSize (300, 200) becomes (20, 400), giving a
        /// far corner of (320, 600). The top is then moved to 370 with the default offset, and the
        /// view scrolls only if that range is not already visible. The far corner is computed
        /// before the offset is applied. A null slot skips scrolling but is still forwarded so the
        /// listener can deselect.
        /// </summary>
        public void OnClickSlot(LoadoutSlotController slot)
        {
            if (slot != null && _ScrollView != null)
            {
                Vector2 slotPos = _ScrollView.GetCellPosition(slot.ScrollIndex);
                slotPos.x = Math.Abs(slotPos.x);
                slotPos.y = Math.Abs(slotPos.y);

                Vector2 totalSize = CardMenuSize + slotPos;
                slotPos.y -= _ScrollHiddenTopOffset;

                if (!_ScrollView.IsRangeVisible(slotPos, totalSize))
                {
                    _ScrollView.ScrollToRange(slotPos, totalSize, false);
                }
            }

            if (_slotEventListener != null)
            {
                _slotEventListener.OnClickSlot(slot);
            }
        }
        private void NextSortMode()
        {
            // Steps the enum index by one and wraps to 0 at the count of defined values, treating
            // the enum as consecutive values from 0. For example, with three modes, index 2 goes
            // back to 0. It then re-sorts while keeping the current scroll offset.
            List<CardCollectionAdapter.SortMode> _values = System.Enum.GetValues(typeof(CardCollectionAdapter.SortMode)).Cast<CardCollectionAdapter.SortMode>().ToList();
            int i = (int)_currentSortMode;
            i++;
            if (i >= _values.Count) i = 0;
            _currentSortMode = (CardCollectionAdapter.SortMode)i;
            this.RefreshCollection(true, _ViewScroll.content.anchoredPosition.y, true);
        }
        #endregion

        #region ISimpleScrollViewDelegate
        public int CellCount()
        {
            return _cellConfigs.Count;
        }

        public string GetCellPath(int index)
        {
            // Header configs carry their own prefab path; card rows use one fixed path, and every
            // other type (the decks cell) uses another.
            if (_cellConfigs[index].CellType == CellConfig.CellTypes.Header)
            {
                LoadoutHeaderController.Config config = (_cellConfigs[index] as LoadoutHeaderController.Config);
                return config.Prefab;
            }
            else if (_cellConfigs[index].CellType == CellConfig.CellTypes.CardRow)
            {
                return "Hail/3.0_DeckManagement/CardRow";
            }
            else
            {
                return "Hail/3.0_DeckManagement/Section_Decks_v2";
            }
        }

        public void SetCell(int index, BELNEZA.Keystone.UI.ScrollViewCell cell)
        {
            if (_cellConfigs[index].CellType == CellConfig.CellTypes.Header)
            {
                LoadoutHeaderController headerController = cell as LoadoutHeaderController;
                headerController.Init((_cellConfigs[index] as LoadoutHeaderController.Config).Header);

                // Only headers that are also collection headers get the sort button wired to
                // NextSortMode.
                LoadoutCollectionHeaderController collectionHeader = cell as LoadoutCollectionHeaderController;
                if(collectionHeader != null)
                {
                    collectionHeader.SetOnClickSort(_currentSortMode, NextSortMode);
                }
            }
            else if (_cellConfigs[index].CellType == CellConfig.CellTypes.CardRow)
            {
                LoadoutCardRowController rowController = cell as LoadoutCardRowController;
                rowController.Init(_cellConfigs[index] as LoadoutCardRowController.Config, this);
            }
            else
            {
                // The decks cell is initialised only once; later bindings reuse the stored
                // controller.
                if (_decksController == null)
                {
                    _decksController = cell as LoadoutDecksController;

                    LoadoutDecksController.Config row = _cellConfigs[index] as LoadoutDecksController.Config;

                    // The callbacks are placed on the config before Init, so the decks controller
                    // receives them with it.
                    row.OnActiveDeckChange = OnActiveDeckChange;
                    row.OnCardEquipped = OnCardEquipped;

                    _decksController.Init(_cellConfigs[index] as LoadoutDecksController.Config, this);
                }
                // Moving it to the last sibling makes it render above the other cells under the
                // same parent.
                _decksController.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Returns Vector2.zero for every index.
        /// </summary>
        public Vector2 GetCellSize(int index)
        {
            return Vector2.zero;
        }
        #endregion

        /// <summary>
        /// Base config for every cell; header, card-row and decks configs are the derived types
        /// that GetCellPath and SetCell cast to according to CellType.
        /// </summary>
        public class CellConfig
        {
            public enum CellTypes
            {
                Header,
                CardRow,
                Decks
            }
            public CellTypes CellType;
            public int IndexInList = -1;
        }
    }
}
