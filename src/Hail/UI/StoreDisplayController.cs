/*
 * Renders one store section: header text, description, header image, an optional countdown, an
 * info tooltip button and one cell per product. Init applies the ViewConfig at once through
 * SetView. It then starts a coroutine that waits a frame, clears the old cells and spawns new
 * ones, so calling Init again on the same display replaces its cells. The config is kept in
 * _config, which the timer, tooltip and info handlers read later. Subclasses can change how cells
 * are built through InternalInit and their order through SortProducts.
 */
namespace Hail.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using BELNEZA.Keystone;
    using BELNEZA.Keystone.UI;
    using BELNEZA.Keystone.Services;
    using TMPro;
    using BELNEZA.Client.Model;

    public class StoreDisplayController : UIMonoBehaviour
    {
        /// <summary>
        /// Per-section settings passed to Init. A string left empty skips the matching SetView
        /// step, and an ExpireTimestamp of zero or less starts no timer.
        /// </summary>
        public class ViewConfig
        {
            public string Prefab = string.Empty;
            public string HeaderTxt = string.Empty;
            public string DescriptionTxt = string.Empty;
            public string HeaderImagePath = string.Empty;
            public string BackgroundImagePath = string.Empty;  
            public double ExpireTimestamp = -1;
            public Action OnTimerExpired = null;
            /// <summary>
            /// When null or empty, InternalInit builds no cells.
            /// </summary>
            public List<StoreProduct> Products = null;
            public string InfoTxt = string.Empty;
        }

        [SerializeField]
        private Animation _DisplayAnimation = null;

        [SerializeField]
        private UIImage _HeaderImage = null;
        [SerializeField]
        private TextMeshProUGUI _HeaderText = null;
        [SerializeField]
        private TextMeshProUGUI _DescriptionText = null;
        [SerializeField]
        private UIImage _BackgroundImage = null;

        [SerializeField]
        protected Transform _CellContainer = null;

        [SerializeField]
        private ButtonBaseController _InfoButton;

        [SerializeField]
        private global::UI.TimerWidgetController _Timer = null;

        private RectTransform _rectTransform = null;
        /// <summary>
        /// Looks up the RectTransform on first read and caches it; StoreTabController uses it to
        /// stack sections and to scroll to them.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = this.GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        private ViewConfig _config;
        public void Init(ViewConfig config)
        {
            _config = config;
            SetView();
            StartCoroutine(InternalInit(config));   
        }

        /// <summary>
        /// Yields one frame, then destroys every existing cell in reverse index order. The products
        /// are sorted in place, so config.Products itself ends up reordered, and a subclass reading
        /// it afterwards sees the sorted order. Two or more products get one standard cell each,
        /// with a frame between spawns. A single product gets the large cell layout instead.
        /// </summary>
        protected virtual IEnumerator InternalInit(ViewConfig config)
        {
            yield return null;

            if(_CellContainer.childCount > 0)
            {
                for (int i =_CellContainer.childCount - 1; i >= 0; --i)
                {
                    Destroy(_CellContainer.GetChild(i).gameObject);
                }
            }

            // Returning here still leaves the container cleared, so an init with no products
            // removes the previous cells.
            if(config == null || config.Products == null || config.Products.Count <= 0)
            {
                yield break;
            }

            List<StoreProduct> products = config.Products;
            SortProducts(products);
            if (products.Count > 1)
            {
                for(int i = 0; i < products.Count; ++i)
                {
                    string cellPath = "Hail/4.0_Store/StoreCellWidget";
                    var storeCell = UIPrefabsManager.Load<StoreBaseCellController>(cellPath);
                    storeCell.transform.SetParent(_CellContainer, false);
                    storeCell.Init(products[i]);
                    yield return null;
                }
            }
            else
            {
                var largeCell = UIPrefabsManager.Load<StoreBaseCellController>("Hail/4.0_Store/StoreLargeCellWidget");
                largeCell.transform.SetParent(_CellContainer, false);
                largeCell.Init(products[0]);
            }
        }

        /// <summary>
        /// Text and image fields are written only when the config value is non-empty. A display
        /// reused across Init calls otherwise keeps its previous header, description or image.
        /// </summary>
        private void SetView()
        {
            if(_HeaderText != null && !string.IsNullOrEmpty(_config.HeaderTxt))
            {
                _HeaderText.text = LocalizationProvider.Localize(_config.HeaderTxt);
            }

            if(_DescriptionText != null && !string.IsNullOrEmpty(_config.DescriptionTxt))
            {
                _DescriptionText.text = LocalizationProvider.Localize(_config.DescriptionTxt);
            }

            if(_HeaderImage != null && !string.IsNullOrEmpty(_config.HeaderImagePath))
            {
                _HeaderImage.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/"+_config.HeaderImagePath);
            }

            // The ViewConfig default of -1, for example, leaves the timer widget untouched.
            if (_Timer != null && _config.ExpireTimestamp > 0)
            {
                _Timer.Init(_config.ExpireTimestamp, ()=>
                {
                    StartCoroutine(TimerCallback());
                });
            }

            if(_InfoButton != null)
            {
                // The button is hidden when InfoTxt is empty. Listeners are removed before adding,
                // so repeated Init calls leave a single OnClickInfo handler.
                _InfoButton.gameObject.SetActive(!string.IsNullOrEmpty(_config.InfoTxt));
                _InfoButton.onClick.RemoveAllListeners();
                _InfoButton.onClick.AddListener(OnClickInfo);
            }
        }

        public void OnClickInfo()
        {
            StartCoroutine(OpenTooltipRoutine());
        }

        /// <summary>
        /// Loads a tooltip prefab, fills it with the localized InfoTxt and waits one frame. It then
        /// shows the tooltip at the info button, or at this display when there is no button. If
        /// loading returns null, nothing is shown.
        /// </summary>
        private IEnumerator OpenTooltipRoutine()
        {
            GlobalTooltipController toolTip = UIPrefabsManager.Load<GlobalTooltipController>("Hail/Tooltips/GlobalTooltip");
            if(toolTip != null)
            {
                toolTip.YOffset = 10;
                toolTip.Init(LocalizationProvider.Localize(_config.InfoTxt));
                yield return null;
                GlobalTooltipController.ShowStatsTooltip(toolTip, _InfoButton == null ? this.transform.position : _InfoButton.transform.position);
            }
        }

        /// <summary>
        /// Sorts ascending by Price: prices 4.99, 0.99 and 1.99 become 0.99, 1.99 and 4.99. The
        /// cheapest product is therefore the first cell, and in guild displays Products[0] is the
        /// cheapest.
        /// </summary>
        protected virtual void SortProducts(List<StoreProduct> products)
        {
            products.Sort((StoreProduct a, StoreProduct b) => a.Price.CompareTo(b.Price));
        }

        /// <summary>
        /// The store tab calls this only on its first activation.
        /// </summary>
        public virtual void OnIntroToStore()
        {
            if (_DisplayAnimation != null)
            {
                _DisplayAnimation.Play();
            }
        }

        /// <summary>
        /// Runs when the timer widget reports expiry, waits one second, then invokes the config's
        /// OnTimerExpired if one was given.
        /// </summary>
        private IEnumerator TimerCallback()
        {
            yield return new WaitForSeconds(1);
            if(_config.OnTimerExpired != null)
            {
                _config.OnTimerExpired();
            }
        }

        public void OnReturnToStore()
        {
            
        }

    }
}
