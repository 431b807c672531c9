/*
 * Store tab of the main hub. On Start, unless the Rewards hub screen is locked, it creates a
 * StoreController that fetches the store. UpdateView rebuilds the page: it removes displays for
 * sections without products, then loads or reuses one StoreDisplayController per section and
 * stacks them top to bottom in a scroll container whose height grows with each one. The first
 * activation plays intro animations, later activations scroll back to the top, and a pending store
 * notification can scroll the page to a section. The tab also plays currency fly effects one after
 * another and can tween the scroll view to any built section.
 */
namespace Hail.UI
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using BELNEZA.Keystone.UI;
    using BELNEZA.Keystone.Services;
    using BELNEZA.Events;
    using UnityEngine;
    using UnityEngine.UI;
    using BELNEZA.Client.Model;
    using static BELNEZA.Client.Consumables;
    using TMPro;

    public class StoreTabController : TabViewCell
    {
        /// <summary>
        /// One currency fly effect: the top bar stat it flies to and the amount shown.
        /// </summary>
        public class DropFXConfig
        {
            public GlobalTopBarController.FXStatType FxType;
            public int Amount = 0;
        }

        /// <summary>
        /// ID of the store notification whose int payload names the section to scroll to on
        /// activation.
        /// </summary>
        public const string NOTIF_NEW_SPECIAL_ID = "NewSpecial";

        [SerializeField]
        private ScrollRect ScrollRect = null;

        [SerializeField]
        private RectTransform Container = null;

        /// <summary>
        /// Vertical gap added below each stacked section display.
        /// </summary>
        [SerializeField]
        private float SectionSpacing = 0.0f;

        [SerializeField]
        private float ScrollAnimTime = 0.8f;

        /// <summary>
        /// x is added above the first section and y below the last when the displays are stacked.
        /// </summary>
        [SerializeField]
        private Vector2 VerticalPadding = default(Vector2);

        /// <summary>
        /// Set after the first activation so intro animations play only once.
        /// </summary>
        private bool _introPlayed = false;

        private StoreController _storeController;

        /// <summary>
        /// Holds one display per section and keeps it across refreshes, so a rebuild re-inits the
        /// existing display instead of loading a new prefab.
        /// </summary>
        private Dictionary<StoreController.Section, StoreDisplayController> _storeSections = new Dictionary<StoreController.Section, StoreDisplayController>();

        void Start()
        {
            // While the Rewards hub screen is locked, the store is never fetched;
            // OnTabWillBecomeActive makes the same check.
            if(MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Rewards))
            {
                return;
            }

            Init();
        }

        public override void OnTabWillBecomeActive()
        {
            base.OnTabWillBecomeActive();

            if (MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Rewards))
            {
                return;
            }

            // The first activation plays each display's intro. Later activations reset the scroll
            // to the top and notify each display of the return.
            if (!_introPlayed)
            {
                foreach (KeyValuePair<StoreController.Section, StoreDisplayController> kv in _storeSections)
                {
                    if (kv.Value != null)
                    {
                        kv.Value.OnIntroToStore();
                    }
                }

                _introPlayed = true;
            }
            else
            {
                if(ScrollRect != null)
                {
                    ScrollRect.verticalNormalizedPosition = 1f;
                }
                foreach (KeyValuePair<StoreController.Section, StoreDisplayController> kv in _storeSections)
                {
                    if (kv.Value != null)
                    {
                        kv.Value.OnReturnToStore();
                    }
                }
            }
        }

        public override void OnTabDidBecomeActive()
        {
            base.OnTabDidBecomeActive();

            // Only an int payload is used, cast to a section. All store notifications are cleared
            // afterwards, whether or not a jump happened.
            object data = NotificationsManager.Instance.GetNotificationForID(NotificationType.STORE, NOTIF_NEW_SPECIAL_ID);
            
            if(data != null && data is int)
            {
                int value = (int)data; 
                StoreController.Section section = (StoreController.Section)value;
                GoToSection(section);
            }

            NotificationsManager.Instance.RemoveAllNotifications(NotificationType.STORE);
        }

        private void Init()
        {
            _storeController = new StoreController(this);
            _storeController.GetStore();
        }

        private void RefreshStore()
        {
            // Every value of the Section enum is considered. ClearStore must run first because it
            // zeroes the container height that CreateSectionDisplays then grows; without that
            // reset, each refresh would stack below the previous layout.
            List<StoreController.Section> sections = Enum.GetValues(typeof(StoreController.Section)).Cast<StoreController.Section>().ToList();
            ClearStore(sections);
            CreateSectionDisplays(sections);
        }

        public void UpdateView()
        {
            RefreshStore();
        }

        private bool ValidList(List<StoreProduct> list)
        {
            return list != null && list.Count > 0;
        }

        /// <summary>
        /// Walks backward so that removing from sections skips no entries. A section with products
        /// is kept. A section without products loses its display, and is dropped from the list,
        /// only if a display existed. The container height is then zeroed for restacking.
        /// </summary>
        private void ClearStore(List<StoreController.Section> sections)
        {
            for (int i = sections.Count - 1; i >= 0; --i)
            {
                if (ValidList(_storeController.GetProductsForSection(sections[i])))
                {
                    continue;
                }

                if (_storeSections.ContainsKey(sections[i]))
                {
                    Destroy(_storeSections[sections[i]].gameObject);
                    _storeSections.Remove(sections[i]);
                    sections.Remove(sections[i]);
                }
            }

            RectTransform container = this.Container;

            if (container != null)
            {
                Vector2 size = container.sizeDelta;
                size.y = 0;
                container.sizeDelta = size;
            }
        }

        private void CreateSectionDisplays(List<StoreController.Section> sections)
        {
            // The prefab name ends in the lower-cased section name, unless the section info
            // supplies its own Prefab suffix.
            string prefabPath = "Hail/4.0_Store/SectionDisplays/pf_store_display_";

            RectTransform container = this.Container;
            {
                Vector2 size = container.sizeDelta;
                size.y += VerticalPadding.x;
                container.sizeDelta = size;
            }

            for (int i = 0; i < sections.Count; ++i)
            {
                // None is never displayed, and sections without products are skipped before any
                // prefab is loaded.
                if (sections[i] == StoreController.Section.None)
                {
                    continue;
                }

                StoreDisplayController.ViewConfig viewConfig = BuildViewConfigForSection(sections[i]);

                if (!ValidList(viewConfig.Products))
                {
                  continue;
                }

                // A display that already exists is reused. It is still re-parented, re-positioned
                // below the current stack and re-initialized on every refresh.
                if (!_storeSections.ContainsKey(sections[i]))
                {
                    string suffix = sections[i].ToString().ToLower();
                    if (!string.IsNullOrEmpty(viewConfig.Prefab))
                    {
                        suffix = viewConfig.Prefab;
                    }
                    StoreDisplayController displayController = UIPrefabsManager.Load<StoreDisplayController>(prefabPath + suffix);
                    _storeSections.Add(sections[i], displayController);
                }

                //StoreDisplayController contains the cells
                ParentDisplayGroup(_storeSections[sections[i]].RectTransform, container);
                _storeSections[sections[i]].Init(viewConfig);
            }

            {
                Vector2 size = container.sizeDelta;
                size.y += VerticalPadding.y;
                container.sizeDelta = size;
            }
        }

        /// <summary>
        /// Products always come from the store controller. Prefab, header, timer and info settings
        /// are copied only when section info exists; otherwise the ViewConfig defaults remain, with
        /// no timer and the info button hidden.
        /// </summary>
        private StoreDisplayController.ViewConfig BuildViewConfigForSection(StoreController.Section section)
        {
            StoreDisplayController.ViewConfig viewConfig = new StoreDisplayController.ViewConfig();
            viewConfig.Products = _storeController.GetProductsForSection(section);

            StoreController.SectionInfo info = _storeController.GetDisplayInfoSection(section);
            if (info != null)
            {
                viewConfig.Prefab = info.Prefab;
                viewConfig.HeaderTxt = info.Title;
                viewConfig.DescriptionTxt = info.Message;
                viewConfig.HeaderImagePath = info.HeaderImage;
                viewConfig.ExpireTimestamp = info.ExpireTimestamp;
                viewConfig.OnTimerExpired = info.OnTimerExpire;
                viewConfig.InfoTxt = info.Info;
            }
            return viewConfig;
        }

        /// <summary>
        /// Places the group at the current bottom of the stack, then grows the container by the
        /// group's height plus SectionSpacing. With VerticalPadding.x 20 and spacing 10, a first
        /// 400-high group sits at y -20 and leaves the container 430 high, so the next group sits
        /// at -430.
        /// </summary>
        private void ParentDisplayGroup(RectTransform group, RectTransform containerRect)
        {
            group.transform.SetParent(Container, false);
            group.anchoredPosition = new Vector2(0.0f, -containerRect.sizeDelta.y);

            Vector2 size = containerRect.sizeDelta;
            size.y += group.sizeDelta.y + SectionSpacing;
            containerRect.sizeDelta = size;
        }

        public void ShowFXForDrops(List<DropFXConfig> configs, Vector3 pos)
        {
            StartCoroutine(ShowFXForDropsRoutine(configs, pos));
        }

        /// <summary>
        /// Plays each config's fly sequence in turn, yielding frames until its completion callback
        /// clears wait before starting the next one; an empty list finishes at once. Soft and hard
        /// currency text uses the matching currency colour, and any other type uses white.
        /// </summary>
        private IEnumerator ShowFXForDropsRoutine(List<DropFXConfig> configs, Vector3 pos)
        {
            bool wait = false;

            for (int i = 0; i < configs.Count; ++i)
            {
                wait = true;

                GlobalTopBarController.FXStatType fxType = configs[i].FxType;
                Color txtColor = Color.white;

                if (fxType == GlobalTopBarController.FXStatType.SoftCurrency)
                {
                    txtColor = global::UI.UIColorsHelper.GetCurrencyColor(Types.SoftCurrency, Color.white);
                }
                else if (fxType == GlobalTopBarController.FXStatType.HardCurrency)
                {
                    txtColor = global::UI.UIColorsHelper.GetCurrencyColor(Types.HardCurrency, Color.white);
                }

                GlobalTopBarController.PlayCurrencyFlySequence(configs[i].Amount, txtColor, pos, fxType, () => 
                {
                    wait = false;
                });

                while (wait)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// The target scroll offset is the section's distance from the top minus the top bar
        /// height, clamped to the scrollable range. Example: a section at y -1200 with a 150-high
        /// top bar gives 1050; content 3000 high in a 1600 viewport allows 0..1400, so 1050 is
        /// used. Sections without a display are ignored.
        /// </summary>
        public void GoToSection(StoreController.Section section)
        {
            if (_storeSections.ContainsKey(section))
            {
                StoreDisplayController display = _storeSections[section];

                float posAnchor = Mathf.Abs(display.RectTransform.anchoredPosition.y) - GlobalTopBarController.GetSize().y;
                float maxScroll = this.ScrollRect.content.sizeDelta.y - this.ScrollRect.viewport.rect.size.y;
                posAnchor = Mathf.Clamp(posAnchor, 0, maxScroll);

                // The ScrollRect is disabled while the tween runs, so its own dragging and inertia
                // cannot move the content at the same time. It is re-enabled when the tween
                // completes.
                LeanTween.value(this.gameObject, UpdateScrollContentPos, 
                    this.ScrollRect.content.anchoredPosition.y, 
                    posAnchor, ScrollAnimTime)
                    .setEaseOutBack()
                    .setOnStart(() => 
                {
                    this.ScrollRect.enabled = false;
                })
                    .setOnComplete(()=> 
                {
                    this.ScrollRect.enabled = true;
                });
            }
        }

        private void UpdateScrollContentPos(float newPos)
        {
            Vector2 contentPos = this.ScrollRect.content.anchoredPosition;
            contentPos.y = newPos;
            this.ScrollRect.content.anchoredPosition = contentPos;
            // A disabled ScrollRect raises no onValueChanged itself, so the event is invoked here
            // to keep listeners in step with the tweened position.
            this.ScrollRect.onValueChanged.Invoke(this.ScrollRect.normalizedPosition);
        }

        /// <summary>
        /// Lets the store controller release its references, then drops the controller.
        /// </summary>
        void OnDestroy()
        {
            if (_storeController != null)
            {
                _storeController.CleanReferences();
                _storeController = null;
            }
        }
    }  
}
