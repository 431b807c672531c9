/*
 * Turns the store provider's product list and card shop into per-section product lists, section
 * headers and views by id, then handles buying from them. GetStore decides whether to refetch from
 * the server: when nothing is loaded yet, when the saved earliest expiry has passed, or when the
 * player's league changed. It then rebuilds every dictionary and asks the tab view to redraw. Each
 * StoreProduct carries a buy delegate that opens a checkout popup; confirmed purchases run through
 * BuyProduct, which locks the top bar, shows drops or a chest reveal, and refetches the store. The
 * constructor registers this instance with the ServiceLocator, and CleanReferences removes it
 * again.
 */
#region Using

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using static BELNEZA.Client.Consumables;

#endregion

namespace Hail.UI
{
    /// <summary>
    /// Acts as the IStoreProductViewsProvider for other code, so views registered during a rebuild
    /// can be looked up by id from outside.
    /// </summary>
    public class StoreController : IStoreProductViewsProvider
    {
        /// <summary>
        /// None is a real bucket: products whose category fails to parse, or maps to no listed
        /// case, are still collected under it.
        /// </summary>
        public enum Section
        {
            None = -1,
            Cards,
            Offer,
            Event,
            Guild,
            Chests,
            HardCurrency,
            SoftCurrency
        }

        #region Variables

        /// <summary>
        /// Redrawn after every rebuild, and asked to play currency FX after purchases.
        /// </summary>
        private StoreTabController _storeView;

		public IUserStatProvider UserStatProvider;

		public IStoreProvider StoreProvider;

		//extract headers and other stuff that work as guideliens to display the store

		private Dictionary<Section, SectionInfo> _displayInfoBySection = new Dictionary<Section, SectionInfo>();
		/// <summary>
		/// Rebuilt from scratch on every update with all eight section keys, so lookups only miss
		/// before the first rebuild.
		/// </summary>
		private Dictionary<Section, List<StoreProduct>> _productsBySection = new Dictionary<Section, List<StoreProduct>>();
		/// <summary>
		/// Keyed by view id; the first view added for an id wins, because AddViewForProduct ignores
		/// duplicates.
		/// </summary>
		private Dictionary<string, StoreProductView> _viewById = new Dictionary<string, StoreProductView>();

		/// <summary>
		/// Prefixed with the user id when saved, so each account on the device keeps its own
		/// expiry.
		/// </summary>
		private const string PREFS_STORE_CLOSEST_EXPIRE_TIME_KEY = "store_closest_expire_time";
		/// <summary>
		/// Earliest expiry known among sections, in the same unit as product ExpiresAt and the
		/// client UTC time it is compared to; StoreClosestExpireTime only ever lowers it.
		/// </summary>
		private double _closestExpireTime;

		/// <summary>
		/// Matches a product's JSON payload, of which only the "display" object is read.
		/// </summary>
		public class SectionInfoWrapper
		{
			[JsonProperty("display")]
			public SectionInfo SectionInfo;
		}

		public class SectionInfo
		{
			/// <summary>
			/// Not read from JSON; filled from the product's ExpiresAt only when that is positive,
			/// together with OnTimerExpire.
			/// </summary>
			[JsonIgnore]
			public double ExpireTimestamp;

			[JsonIgnore]
			public Action OnTimerExpire;

			[JsonProperty("title")]
			public string Title = string.Empty;

			[JsonProperty("msg")]
			public string Message = string.Empty;

			[JsonProperty("img")]
			public string HeaderImage = string.Empty;

			[JsonProperty("info_txt")]
			public string Info = string.Empty;

			[JsonProperty("pf")]
			public string Prefab = string.Empty;
		}

		/// <summary>
		/// Overwritten by each buy entry point; the currency FX that follows a purchase uses
		/// whatever value is current when the drops arrive.
		/// </summary>
		private Vector3 _lastPurchasedWidgetPos;


		#endregion

		#region Class Implementation

		/// <summary>
		/// Both providers are fetched once here. ShouldUpdateStore still asks the ServiceLocator
		/// for the user stat provider on each call.
		/// </summary>
		public StoreController(StoreTabController storeView)
		{
			_storeView = storeView;

			ServiceLocator.Register<IStoreProductViewsProvider>(this);
			UserStatProvider = ServiceLocator.Get<IUserStatProvider>();
			StoreProvider = ServiceLocator.Get<IStoreProvider>();
		}

		/// <summary>
		/// Must be called when the view goes away, or the ServiceLocator keeps handing out this
		/// instance.
		/// </summary>
		public void CleanReferences()
		{
			ServiceLocator.Unregister<IStoreProductViewsProvider>(this);
		}
		#endregion

		#region API

		/// <summary>
		/// On a refetch, the rebuild runs only when the provider reports no error; on failure the
		/// previous lists and view stay as they were. Otherwise the rebuild uses the provider's
		/// cached data.
		/// </summary>
		public void GetStore(bool forceUpdate = false)
		{
			if (ShouldUpdateStore() || forceUpdate)
			{
				StoreProvider.GetStore((err) =>
					{
						if (err == null)
						{
							InternalUpdateStore();
						}
					});
			}
			else
			{
				InternalUpdateStore();
			}
		}

		/// <summary>
		/// Hooked into each timed SectionInfo, so an expiring section forces a server refetch,
		/// bypassing ShouldUpdateStore.
		/// </summary>
		private void OnStoreTimerExpired()
		{
			GetStore(true);
		}

		/// <summary>
		/// Besides deciding, this reloads _closestExpireTime from prefs, but only once products
		/// exist, and StoreClosestExpireTime compares against that value.
		/// </summary>
		private bool ShouldUpdateStore()
		{
			if (StoreProvider.Products == null)
			{
				//This can only happen when first going into the store
				return true;
			}

			_closestExpireTime = GetClosestExpireTime();
			double current = ClientManager.Instance.GetUTCTime();
			// Example: a saved expiry of 1000 and a current time of 1005 give true.
			if (_closestExpireTime < current)
			{
				return true;
			}

			int currentLeague = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.League;

			//Check if league has changes since last time store was updated
			BELNEZA.Client.Model.UserStat previousStat = ServiceLocator.Get<IUserStatProvider>().PreviousUserStat;
			// With no previous stat the league counts as unchanged.
			int previousLeague = (previousStat == null) ? currentLeague : (int)previousStat.League;
			if (previousLeague != currentLeague)
			{
				return true;
			}

			return false;
		}

		private void InternalUpdateStore()
		{
			UpdateProductDictionary(StoreProvider.Products, StoreProvider.PrismShop);
			OnProductsUpdated();
		}

		/// <summary>
		/// Falls back to DateTime.MaxValue as epoch seconds (about 2.5e11), which means nothing
		/// expires. The fallback applies when there is no user id, no saved key, or a saved value
		/// that is zero or negative.
		/// </summary>
		private double GetClosestExpireTime()
		{
			TimeSpan epochTime;
			DateTime tmp = DateTime.MaxValue;
			epochTime = tmp.ToUniversalTime() - new DateTime (1970, 1, 1, 0, 0, 0);

			double lastExpired = epochTime.TotalSeconds;
			string userId = GetUserId();

			if (!string.IsNullOrEmpty (userId)) {
				string key = userId + PREFS_STORE_CLOSEST_EXPIRE_TIME_KEY;
				if (PlayerPrefs.HasKey (key)) {
					// PlayerPrefs stores a 32-bit float, so epoch-second values of around 1e9 come
					// back rounded to steps of tens of seconds.
					lastExpired = PlayerPrefs.GetFloat (key);
				}

				if (lastExpired <= 0) {
					lastExpired = epochTime.TotalSeconds;
				}
			}

			return lastExpired;
		}

		private string GetUserId()
		{
			IUserProvider userProvider = ServiceLocator.Get<IUserProvider> ();
			if (userProvider != null && userProvider.User != null) {
				return userProvider.User.Id;
			}
			return string.Empty;
		}

		/// <summary>
		/// Keeps the minimum only: with 500 saved, an expiry of 300 is saved and 700 is ignored, as
		/// are values of zero or less.
		/// </summary>
		private void StoreClosestExpireTime(double expireTime)
		{
			if (expireTime <= 0 || _closestExpireTime < expireTime) {
				return;
			}

			string userId = string.Empty;
			if (ServiceLocator.Get<IUserProvider> () != null && ServiceLocator.Get<IUserProvider> ().User != null) {
				userId = ServiceLocator.Get<IUserProvider> ().User.Id;
			}

			string key = userId + PREFS_STORE_CLOSEST_EXPIRE_TIME_KEY;
			PlayerPrefs.SetFloat (key, (float)expireTime);
			PlayerPrefs.Save ();

			_closestExpireTime = expireTime;
		}
		/// <summary>
		/// Rebuilds everything from the provider data. Each product gets a StoreProduct with a buy
		/// delegate, a section chosen from its category, and a registered view. Each section takes
		/// its header from the first product in it that carries a display payload. Card shop items
		/// are appended afterwards, all under Cards.
		/// </summary>
		private void UpdateProductDictionary(List<Product> productList, PrismShop prismShop)
		{
			_displayInfoBySection.Clear();
			_productsBySection.Clear();
			_viewById.Clear();

			_productsBySection.Add (Section.Cards, new List<StoreProduct> ());
			_productsBySection.Add (Section.Offer, new List<StoreProduct> ());
			_productsBySection.Add (Section.Event, new List<StoreProduct> ());
			_productsBySection.Add (Section.Guild, new List<StoreProduct> ());
			_productsBySection.Add (Section.Chests, new List<StoreProduct> ());
			_productsBySection.Add (Section.HardCurrency, new List<StoreProduct> ());
			_productsBySection.Add (Section.SoftCurrency, new List<StoreProduct> ());
			_productsBySection.Add (Section.None, new List<StoreProduct> ());

			for(int i = 0; i < productList.Count; i++)
			{
				StoreProduct storeProduct = new StoreProduct(productList[i]);
				// Default buy path; the Chests case replaces it with BuyChest.
				storeProduct.BuyAction = BuyStoreProduct;
				//setting categories
				ProductsManager.ProductCategory category = ProductsManager.ProductCategory.HIDDEN;
				// Parsing is case-insensitive. A null or unknown category throws, and the empty
				// catch leaves HIDDEN, which routes the product to None.
				try
				{
					category = (ProductsManager.ProductCategory)Enum.Parse(typeof(ProductsManager.ProductCategory), productList[i].Category, true);
				}
				catch
				{
				}

				//defaults to none
				Section storeSection = Section.None;
				// SPECIALS, ITEMS, HIDDEN and any unlisted category keep Section.None.
				switch(category)
				{
				case ProductsManager.ProductCategory.TARGETED_OFFER:
					storeSection = Section.Offer;
					break;

				case ProductsManager.ProductCategory.EVENT:
					storeSection = Section.Event;
					break;

				case ProductsManager.ProductCategory.GUILD_OFFER:
					storeSection = Section.Guild;
					break;

				case ProductsManager.ProductCategory.STORE_CHEST:
					storeSection = Section.Chests;
					storeProduct.BuyAction = BuyChest;
					break;

				case ProductsManager.ProductCategory.VAULT:
					storeSection = Section.HardCurrency;
					break;

				case ProductsManager.ProductCategory.ESSENCE:
					storeSection = Section.SoftCurrency;
					break;

				case ProductsManager.ProductCategory.SPECIALS:
					break;

				case ProductsManager.ProductCategory.ITEMS:
					break;
				}

				//now setting up views: 
				StoreProductView storeProductView = new StoreProductView(productList[i]);

				storeProduct.ViewId = storeProductView.ViewId;
				// The view is registered before the league filter below. Skipped chests stay
				// resolvable by id, which bundle contents need when GetGuaranteed*CurrInBundle
				// looks up nested views.
				AddViewForProduct(storeProductView);

				// Chests are listed only when their view's league matches the player's current
				// league.
				if (storeSection == Section.Chests && (SafeInt)storeProductView.League != (SafeInt)UserStatProvider.UserStat.League) {
					continue;
				}
				storeProduct.SectionType = storeSection;
				_productsBySection[storeSection].Add(storeProduct);

				// Runs after the product is listed; later products in a section that already has a
				// header do not change it.
				StoreDisplayInfoForDisplay(storeSection, productList[i]);
			}

			// The Cards header is created before the loop whenever Products is non-null, even if
			// that list is empty.
			if (prismShop != null && prismShop.Products != null) {
				StoreDisplayInfoForDisplay(Section.Cards, prismShop);

				for(int i = 0; i < prismShop.Products.Count; i++)
				{
					StoreProduct storeProduct = new StoreProduct(prismShop.Products[i]);
					StoreProductView storeProductView = new StoreProductView(prismShop.Products[i]);

					storeProduct.ViewId = storeProductView.ViewId;
					AddViewForProduct(storeProductView);

					storeProduct.BuyAction = BuyCardShopItem;
					storeProduct.SectionType = Section.Cards;

					_productsBySection[storeProduct.SectionType].Add(storeProduct);
				}
			}
		}

		/// <summary>
		/// A section gets a header only from a non-empty payload whose "display" object is present.
		/// If it is absent, the next product in that section gets a chance. Malformed JSON makes
		/// JsonConvert throw out of the rebuild.
		/// </summary>
		private void StoreDisplayInfoForDisplay(Section section, Product p)
		{
			if(!_displayInfoBySection.ContainsKey(section))
			{
					var payload = p.Payload == null ? string.Empty : p.Payload.ToString();
				if (!string.IsNullOrEmpty(payload))
				{
					SectionInfoWrapper wrapper = JsonConvert.DeserializeObject<SectionInfoWrapper>(payload);
					if (wrapper.SectionInfo != null) {
						double expireTime = p.ExpiresAt;
						if (expireTime > 0) {
							wrapper.SectionInfo.ExpireTimestamp = expireTime;
							wrapper.SectionInfo.OnTimerExpire = OnStoreTimerExpired;
							StoreClosestExpireTime (expireTime);
						}

						_displayInfoBySection.Add (section, wrapper.SectionInfo);	
					}
				}
			}
		}


		/// <summary>
		/// Cards always gets a header here, with empty strings; a timer is attached only when the
		/// shop has a positive expiry.
		/// </summary>
		private void StoreDisplayInfoForDisplay(Section section, PrismShop p)
		{
			if (!_displayInfoBySection.ContainsKey (section)) {
				SectionInfo sectionInfo = new SectionInfo ();

				if (p.ExpiresAt > 0) {
					sectionInfo.ExpireTimestamp = p.ExpiresAt;
					sectionInfo.OnTimerExpire = OnStoreTimerExpired;
					StoreClosestExpireTime (p.ExpiresAt);
				}

				_displayInfoBySection.Add (section, sectionInfo);
			}
		}


		private void OnProductsUpdated()
		{
			_storeView.UpdateView ();
		}

		/// <summary>
		/// Items without a PrismShopItem payload or with MaxQuantity of zero or less open nothing.
		/// Otherwise the popup offers a single buy and a buy-all.
		/// </summary>
		public void BuyCardShopItem(StoreProduct storeProduct, Vector3 widgetPos)
		{
			_lastPurchasedWidgetPos = widgetPos;

			PrismShopItem prismItem = storeProduct.ProductObj as PrismShopItem;
			if (prismItem == null || prismItem.MaxQuantity <= 0)
			{
				return;
			}

			// The id is captured because the rebuild after a purchase replaces every StoreProduct,
			// and the flows find the new one by this id.
			string id = storeProduct.Id;
			StoreCardCheckoutPopupController popup = WindowsManager.Open<StoreCardCheckoutPopupController>(
				"Hail/4.0_Store/4.2.2_CardCheckout", UILayer.POPUP, false);
			popup.Init(storeProduct, () =>
				{
					PurchaseCardFlow(id, prismItem, popup);
				}, () =>
				{
					PurchaseMultiCardFlow(id, prismItem, popup);
				});
		}

		/// <summary>
		/// Rebuilds from the provider's current data on both outcomes. On success it looks up the
		/// fresh StoreProduct with the same id and rebinds the popup to its updated item, so the
		/// next buy uses current quantities. If the id is no longer listed, the popup closes.
		/// </summary>
		private void PurchaseCardFlow(string id, PrismShopItem item, StoreCardCheckoutPopupController popup)
		{
			StoreUtilities.OnPurchasePrism(item, true, (success) =>
				{
					InternalUpdateStore();

					if (!success)
					{
						popup.Close();
					}
					else
					{
						popup.ShowSuccessCallout();
						StoreProduct updatedProduct = null;

						List<StoreProduct> list = _productsBySection[StoreController.Section.Cards];
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i].Id.Equals(id))
							{
								updatedProduct = list[i];
								break;
							}
						}

						if (updatedProduct != null)
						{
							PrismShopItem updatedItem = updatedProduct.ProductObj as PrismShopItem;
							popup.Refresh(updatedProduct, () =>
								{
									PurchaseCardFlow(id, updatedItem, popup);
								}, () =>
								{
									PurchaseMultiCardFlow(id, updatedItem, popup);
								});

							popup.PlayBuyOne();
						}
						else
						{
							popup.Close();
						}
					}
				});
		}

		/// <summary>
		/// Unlike the single buy, success does not rebind the popup; it only plays the buy-all
		/// animation with an empty completion.
		/// </summary>
		private void PurchaseMultiCardFlow(string id, PrismShopItem item, StoreCardCheckoutPopupController popup)
		{
			StoreUtilities.OnPurchaseMultiplePrism(item, true, (success) =>
				{
					InternalUpdateStore();
					if (!success)
					{
						popup.Close();
					}
					else
					{
						popup.PlayBuyAll(() =>
							{
							});
					}
				});
		}

		/// <summary>
		/// In-app purchases skip the balance check. Any other chest the player cannot afford closes
		/// the checkout and opens a hard-currency upsell for the chest's price.
		/// </summary>
		private void BuyChest(StoreProduct storeProduct, Vector3 widgetPos)
		{
			_lastPurchasedWidgetPos = widgetPos;

			StoreChestCheckoutPopupController popup = WindowsManager.Open<StoreChestCheckoutPopupController>(
				"Hail/4.0_Store/4.2.3_ChestCheckout", UILayer.POPUP, false);
			popup.Init(storeProduct, () =>
				{
					Product product = storeProduct.ProductObj as Product;

					if (product != null) {
						if (StoreUtilities.UserCanBuy (storeProduct) || (storeProduct.PriceType == Types.InAppPurchase)) {
							BuyProduct (product, storeProduct, () => {
								popup.Close ();
							});
						} else {
							popup.Close ();
							UpsellPopupController upsell = WindowsManager.Open<UpsellPopupController> (
								"Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
							upsell.Init (UpsellPopupController.UpsellState.BuyHardCurrency, true, (int)product.Price, () => {
							});
						}
					}
				});
		
		}

		/// <summary>
		/// Offer-section products always count as bundles; otherwise a bundle needs a registered
		/// view with at least one content entry, and a missing view means false.
		/// </summary>
		private bool IsBundle(StoreProduct product)
		{
			StoreProductView view = GetViewForStoreProduct(product.ViewId);
			if (view != null) {
				return (product.SectionType == Section.Offer) || (view.Contents != null && view.Contents.Count > 0);
			}
			return false;
		}

		/// <summary>
		/// In-app purchases buy immediately with no popup. Other prices pick a checkout prefab,
		/// with Guild checked before bundles and plain currency checkout as the fallback.
		/// Unaffordable soft-currency items open the UseOtherCurrency upsell, whose confirm calls
		/// back into this method once the player can pay, opening a fresh checkout. For an
		/// unaffordable price type other than hard or soft, confirming does nothing.
		/// </summary>
		public void BuyStoreProduct(StoreProduct storeProduct, Vector3 widgetPos)
		{
				_lastPurchasedWidgetPos = widgetPos;
				Product product = storeProduct.ProductObj as Product;
			if (product != null) {
				if (storeProduct.PriceType == Types.InAppPurchase) {
					BuyProduct (product, storeProduct);
				} else {
					string prefabPath = "Hail/4.0_Store/4.2.1_CurrencyCheckout";
					if (storeProduct.SectionType == Section.Guild) {
						prefabPath = "Hail/4.0_Store/4.2.4.1_GuildGiftCheckout";
					} else if (IsBundle (storeProduct)) {
						prefabPath = "Hail/4.0_Store/4.2.4_BundleCheckout";
					}

					StoreCheckoutPopupController popup = WindowsManager.Open<StoreCheckoutPopupController> ( prefabPath, UILayer.POPUP, false);
				
					popup.Init (storeProduct, () => {
						if (StoreUtilities.UserCanBuy (storeProduct)) {
							BuyProduct (product, storeProduct, () => {
								popup.Close ();
							});
						} else if (storeProduct.PriceType == Types.HardCurrency) {
							popup.Close ();
							UpsellPopupController upsell = WindowsManager.Open<UpsellPopupController> (
								"Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
							upsell.Init (UpsellPopupController.UpsellState.BuyHardCurrency, true, (int)product.Price, () => {
							});
						} else if (storeProduct.PriceType == Types.SoftCurrency) {
							popup.Close ();
							UpsellPopupController upsell = WindowsManager.Open<UpsellPopupController> (
								"Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
							upsell.Init (UpsellPopupController.UpsellState.UseOtherCurrency, true, (int)product.Price, () => {
								if (StoreUtilities.UserCanBuy (storeProduct)) {
									BuyStoreProduct (storeProduct, widgetPos);
								}
							});
						}
					});
						
				}
			}
		}

		/// <summary>
		/// The chest id is the view's own id when it contains "chest". Otherwise it is the last
		/// content key containing "chest", since the loop overwrites earlier matches. Guaranteed
		/// currency is counted only when a chest id was found, and that id switches the drops to
		/// the chest reveal.
		/// </summary>
		private void BuyProduct(Product product, StoreProduct storeProduct, Action callback = null)
		{
			StoreProductView storeProductView = GetViewForStoreProduct(product.ID);
			string chestID = string.Empty;
			if (storeProductView.ViewId.Contains("chest"))
			{
				chestID = storeProductView.ViewId;
			}
			else if (storeProductView.Contents != null)
			{
				for (int i = 0; i < storeProductView.Contents.Count; i++)
				{
					string viewId = storeProductView.Contents[i].Key;
					if (!string.IsNullOrEmpty(viewId) && viewId.Contains("chest"))
					{
						chestID = viewId;
					}
				}
			}

			int guaranteedSoft = 0;
			int guaranteedHard = 0;
			if (!string.IsNullOrEmpty(chestID))
			{
				guaranteedSoft = GetGuaranteedSoftCurrInBundle(storeProduct, storeProductView);
				guaranteedHard = GetGuaranteedHardCurrInBundle(storeProduct, storeProductView);
			}

			//LOCK UPDATES
			GlobalTopBarController.LockUpdates(true);
			// The top bar stays locked until ShowFXForDrops or the reveal's completion action
			// unlocks it.
			WindowsManager.ShowLoading(LoadingViewType.IAP, true);

			ProductsManager.Instance.BuyProduct(product, (err, drops) =>
				{
					WindowsManager.HideLoading(LoadingViewType.IAP);

					if (err != null)
					{
						StoreUtilities.ShowPurchaseError(err.message);
						if (callback != null)
						{
							callback.Invoke();
						}
					}
					else
					{
						// Because top-bar updates are locked, the price is deducted from the
						// displayed balance by hand.
						if (storeProduct.PriceType == Types.HardCurrency)
						{
							GlobalTopBarController.UpdateHardCurrency(false, -(int)storeProduct.Price, null);
						}
						else if (storeProduct.PriceType == Types.SoftCurrency)
						{
							GlobalTopBarController.UpdateSoftCurrency(false, -(int)storeProduct.Price, null);
						}

						if (!string.IsNullOrEmpty(chestID))
						{
							ShowDropsReceived(drops.Drops, chestID, guaranteedSoft, guaranteedHard);
						}
						else
						{
							ShowDropsReceived(drops.Drops);
						}

						WindowsManager.ShowLoading(LoadingViewType.UI, true);
						// The store is refetched after every successful purchase. The callback,
						// which closes the caller's popup, runs after the refetch whether or not
						// it succeeded.
						StoreProvider.GetStore((error) =>
							{
								if (error == null)
								{
									InternalUpdateStore();
								}

								if (callback != null)
								{
									callback.Invoke();
								}
								WindowsManager.HideLoading(LoadingViewType.UI);
							});
					}
				});
		}

		/// <summary>
		/// Null before the first rebuild, or for a section with no header.
		/// </summary>
		public SectionInfo GetDisplayInfoSection(Section section)
		{
			return (_displayInfoBySection.ContainsKey(section))
				? _displayInfoBySection[section]
				: null;
		}

		/// <summary>
		/// The returned list is the live one that the next rebuild clears and replaces.
		/// </summary>
		public List<StoreProduct> GetProductsForSection(Section section)
		{
			return (_productsBySection.ContainsKey(section))
				? _productsBySection[section]
				: null;
		}

		/// <summary>
		/// Views with an empty id are dropped, and a second view with an existing id is ignored.
		/// </summary>
		public void AddViewForProduct(StoreProductView view)
		{
			if (string.IsNullOrEmpty(view.ViewId))
			{
				return;
			}

			if (!_viewById.ContainsKey(view.ViewId))
			{
				_viewById.Add(view.ViewId, view);
			}
		}

		public StoreProductView GetViewForStoreProduct(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			if (_viewById != null && _viewById.ContainsKey(id))
			{
				return _viewById[id];
			}

			return null;
		}

		/// <summary>
		/// Only soft and hard currency drops become FX; other drop types are ignored here.
		/// ShowFXForDrops also releases the top-bar lock taken in BuyProduct.
		/// </summary>
		private void ShowDropsReceived(List<ProductDrop> drops)
		{
			List<StoreTabController.DropFXConfig> listFXConfigs = new List<StoreTabController.DropFXConfig>();
			for (int i = 0; i < drops.Count; i++)
			{
				if (drops[i].ConsumableType() == Types.SoftCurrency)
				{
					listFXConfigs.Add(new StoreTabController.DropFXConfig() { Amount = drops[i].GetQuantity(), FxType = GlobalTopBarController.FXStatType.SoftCurrency });
				}
				else if (drops[i].ConsumableType() == Types.HardCurrency)
				{
					listFXConfigs.Add(new StoreTabController.DropFXConfig() { Amount = drops[i].GetQuantity(), FxType = GlobalTopBarController.FXStatType.HardCurrency });
				}
			}
			ShowFXForDrops(listFXConfigs, _lastPurchasedWidgetPos);
		}

		/// <summary>
		/// Guaranteed bundle currency is taken out of the reveal and played as FX when the reveal
		/// completes. Example: guaranteedSoft 500 with drops [card, soft 500, soft 120] reveals the
		/// card and soft 120, then flies 500 soft. With nothing guaranteed, completion unlocks and
		/// refreshes the top bar instead.
		/// </summary>
		private void ShowDropsReceived(List<ProductDrop> drops, string chestId, int guaranteedSoft, int guaranteedHard)
		{
			Action onRevealComplete = null;
			if (guaranteedSoft > 0 || guaranteedHard > 0)
			{
				RemoveGuaranteedFromChestDrops(drops, guaranteedSoft, guaranteedHard);

				List<StoreTabController.DropFXConfig> fxList = CreateFxConfigsForCurrencyDrops(guaranteedSoft, guaranteedHard);

				onRevealComplete = () =>
					{
						ShowFXForDrops(fxList, _lastPurchasedWidgetPos);
					};
			}

			//UNLOCK UPDATES
			if (onRevealComplete == null)
			{
				
				onRevealComplete = () =>
					{
						GlobalTopBarController.LockUpdates(false);	
						GlobalTopBarController.UpdateValues();
					};
			}
				
			List<TreasureRevealController.TreasureConfig> configs = new List<TreasureRevealController.TreasureConfig>();
			for (int i = 0; i < drops.Count; i++)
			{
				TreasureRevealController.TreasureConfig config = new TreasureRevealController.TreasureConfig(drops[i]);
				configs.Add(config);
			}

			TreasureRevealController.TreasureRevealConfig revealConfig = new TreasureRevealController.TreasureRevealConfig();

			revealConfig.Treasures = configs;
			revealConfig.SortTreasures = true;
			revealConfig.ChestId = chestId;
			revealConfig.OnComplete = () =>
				{
					if (onRevealComplete != null)
					{
						onRevealComplete.Invoke();
					}
				};
			TreasureRevealController treasureReveal = WindowsManager.Open<TreasureRevealController>("Hail/2.0_MainHub/2.2.2_ChestOpening", UILayer.POPUP, false);
			treasureReveal.Init(revealConfig);
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries still to be visited. It removes at
		/// most one soft and one hard drop, and only one whose quantity equals the guaranteed
		/// amount exactly; a mismatch leaves the list unchanged.
		/// </summary>
		private void RemoveGuaranteedFromChestDrops(List<ProductDrop> drops, int guaranteedSoft, int guaranteedHard)
		{
			bool gotSoft = false;
			bool gotHard = false;

			for (int i = drops.Count - 1; i >= 0; i--)
			{
				if (!gotSoft && drops[i].ConsumableType() == Types.SoftCurrency)
				{
					if (drops[i].GetQuantity() == guaranteedSoft)
					{
						drops[i] = null;
						drops.RemoveAt(i);
						gotSoft = true;
					}
				}
				else if (!gotHard && drops[i].ConsumableType() == Types.HardCurrency)
				{
					if (drops[i].GetQuantity() == guaranteedHard)
					{
						drops[i] = null;
						drops.RemoveAt(i);
						gotHard = true;
					}
				}
			}
		}

		/// <summary>
		/// Soft comes before hard, and zero amounts are left out.
		/// </summary>
		private List<StoreTabController.DropFXConfig> CreateFxConfigsForCurrencyDrops(int guaranteedSoft, int guaranteedHard)
		{
			List<StoreTabController.DropFXConfig> fxList = new List<StoreTabController.DropFXConfig>();
			if (guaranteedSoft > 0)
			{
				fxList.Add(new StoreTabController.DropFXConfig() { Amount = guaranteedSoft, FxType = GlobalTopBarController.FXStatType.SoftCurrency });
			}
			if (guaranteedHard > 0)
			{
				fxList.Add(new StoreTabController.DropFXConfig() { Amount = guaranteedHard, FxType = GlobalTopBarController.FXStatType.HardCurrency });
			}
			return fxList;
		}

		/// <summary>
		/// Sums the quantities of nested entries whose referenced view is soft currency. Example:
		/// coins 300, coins 200 and gems 10 give 500.
		/// </summary>
		private int GetGuaranteedSoftCurrInBundle(StoreProduct prod, StoreProductView view)
		{
			int guaranteedSoft = 0;
			List<StoreProductView.NestedView> nestedViews = view.GetNestedViews(prod);

			if (nestedViews == null)
			{
				return guaranteedSoft;
			}

			for (int i = 0; i < nestedViews.Count; i++)
			{
				string viewId = nestedViews[i].ViewId;
				StoreProductView nestedView = GetViewForStoreProduct(viewId);

				if (nestedView.ConsumableType == Types.SoftCurrency)
				{
					guaranteedSoft += nestedViews[i].Quantity;
				}
			}

			return guaranteedSoft;
		}

		/// <summary>
		/// Same walk as the soft version, summing only nested entries whose view is hard currency.
		/// </summary>
		private int GetGuaranteedHardCurrInBundle(StoreProduct prod, StoreProductView view)
		{
			int guaranteedHard = 0;
			List<StoreProductView.NestedView> nestedViews = view.GetNestedViews(prod);

			if (nestedViews == null)
			{
				return guaranteedHard;
			}

			for (int i = 0; i < nestedViews.Count; i++)
			{
				string viewId = nestedViews[i].ViewId;
				StoreProductView nestedView = GetViewForStoreProduct(viewId);

				if (nestedView.ConsumableType == Types.HardCurrency)
				{
					guaranteedHard += nestedViews[i].Quantity;
				}
			}

			return guaranteedHard;
		}

		/// <summary>
		/// Releases the top-bar lock taken in BuyProduct, then hands the FX to the tab view at the
		/// given position.
		/// </summary>
		private void ShowFXForDrops(List<StoreTabController.DropFXConfig> configs, Vector3 pos)
		{
			GlobalTopBarController.LockUpdates(false);	
			_storeView.ShowFXForDrops(configs, pos);
		}
		#endregion
	}


}
