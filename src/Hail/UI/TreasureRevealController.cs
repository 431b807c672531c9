/*
 * Runs the chest-opening reveal screen. Init merges and orders the dropped treasures, loads the
 * chest toaster and layout prefabs, preloads effects, and starts RevealRoutine at the end of the
 * frame. RevealRoutine waits for the chest intro. For each treasure it then builds a layout, tints
 * the rarity images, plays the layout's intro and reveal, and waits for taps. OnTapScreen only
 * raises the _screenTapped flag, which the routine polls each frame. _itemsReceivedById is filled
 * before the loop so that CreateLayout can work out how many the player had before the drop. When
 * the last treasure has been tapped through, OnComplete runs and the window closes.
 */
using UnityEngine;
using Hail.UI;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using static GameplayCommon;
using TMPro;
using UI;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Client;
using BELNEZA.Keystone.Services;
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Gamedata;
using System;
using static BELNEZA.AssetManager;
using BELNEZA.Keystone.UI;
using Melreno.UI;

namespace Hail.UI
{
	public class TreasureRevealController: WindowController
	{
		#region config

		/// <summary>
		/// Pairs a dropped consumable with the count to reveal. The constructor seeds Count from
		/// the consumable's quantity, and CollapseDropsOfSameType later overwrites both fields.
		/// </summary>
		public class TreasureConfig
		{
			public IConsumable Treasure;
			public int Count;

			public TreasureConfig(IConsumable consumable)
			{
				Treasure = consumable;
				Count = Treasure.GetQuantity();
			}
		}

		/// <summary>
		/// Input to Init. With SortTreasures set, non-card drops come first and cards follow in
		/// rising rarity. OnReveal is called as each treasure's reveal starts, with 0 as its second
		/// argument. ChestId picks the toaster prefab and its effects.
		/// </summary>
		public class TreasureRevealConfig
		{
			public List<TreasureConfig> Treasures;
			public bool SortTreasures = true;
			public System.Action<TreasureConfig, int> OnReveal;
			public System.Action OnComplete;
			public string ChestId = "bronze";
		}

		#endregion

		/// <summary>
		/// Seconds between starting the screen's card-info clip and starting the layout's intro
		/// animation in PlayRevealIntro.
		/// </summary>
		[SerializeField] private float _InfoRevealAnimationTimeOffset = 0.5f;
		[SerializeField] private float _IntervalTime = 0.5f;
		[SerializeField] private Animation _Animation;
		[SerializeField] private Transform _LayoutsContainer;
		[SerializeField] private Transform _ChestContainer;
		[SerializeField] private Image[] _RarityImages;
		[SerializeField] private UIFXController _CardFlyFX;

		/// <summary>
		/// Treasures in reveal order, after sorting and merging; RevealRoutine walks it by index.
		/// </summary>
		private List<TreasureConfig> _treasures = new List<TreasureConfig>();
		/// <summary>
		/// Per treasure id, the count still to be revealed; drops without an id use the currency
		/// prefix plus their type as the key. CreateLayout subtracts each entry's count as that
		/// entry is shown.
		/// </summary>
		private Dictionary<string, int> _itemsReceivedById = new Dictionary<string, int>();

		private TreasureRevealToasterController _chestController;
		private TreasureRevealConfig _config;

		private const string ANIM_SCREEN_CARD_INFO_IN = "Chest_CardInfo";
		private const string ANIM_SCREEN_SUMMARY_INTRO = "Chest_SummaryIntro";

		/// <summary>
		/// Handles to the running intro and reveal coroutines, kept so the skip methods can stop
		/// them.
		/// </summary>
		private IEnumerator _introRoutine;
		private IEnumerator _revealRoutine;

		private const string EC_PREFIX_CARD_FLY = "ec_ui_chest_card_fly_";
		private const string TREASURE_CURRENCY_PREFIX = "belneza_currency_";

		public TreasureRevealController()
		{
		}

		/// <summary>
		/// A null config clears the lists and returns before any prefab is loaded or the reveal
		/// starts. Order matters below: merging must come before CheckTreasureAmountsReceived so
		/// the totals match the single merged entry for each id. The toaster must also be loaded
		/// before SetView hands it the drop count.
		/// </summary>
		public void Init(TreasureRevealConfig config)
		{
			_treasures.Clear();
			_itemsReceivedById.Clear();
			if(config == null){
				return;
			}
			_config = config;
			if (_config.SortTreasures) {
				SortTreasures (_config.Treasures);
			} else {
				// Unsorted input is copied into a new list, so merging removes nothing from the
				// config's list, though the shared TreasureConfig objects are still updated.
				_treasures = new List<TreasureConfig> ();
				_treasures.AddRange (_config.Treasures);
			}
			_itemsReceivedById = new Dictionary<string, int>();

			// The toaster number chosen for the chest id names both the toaster prefab and its
			// idle, intro and pop effects.
			int toasterNb = TreasureRevealToasterController.GetToasterNumber(config.ChestId);
			string path = "Hail/2.0_MainHub/ChestPrefabs/pf_reveal_toaster_" + toasterNb;
			_chestController = UIPrefabsManager.Load<TreasureRevealToasterController>(path);
			if(_chestController != null)
			{
				ExpandToParent(_ChestContainer, _chestController.GetComponent<RectTransform>());
				_chestController.Init(config.ChestId);
			}

			path = "hail/2.0_mainhub/chestopeninglayouts/chestopeningitemlayout";
			UIPrefabsManager.Load(path);
			path = "hail/cards/itemcard";
			UIPrefabsManager.Load(path);

			// Fly effects with suffixes 0 to 5 are preloaded because SetFxType picks one by the
			// layout's fx id, which for cards is the card rarity.
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"0", AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"1", AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"2", AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"3", AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"4", AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX(EC_PREFIX_CARD_FLY+"5", AssetStorage.TEMPORARY);

			FXManager.Instance.PreloadFX("ec_ui_chest_idle_toaster_"+toasterNb, AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX("ec_ui_chest_intro_toaster_"+toasterNb, AssetStorage.TEMPORARY);
			FXManager.Instance.PreloadFX("ec_ui_chest_pop_toaster_"+toasterNb, AssetStorage.TEMPORARY);

			CollapseDropsOfSameType();
			CheckTreasureAmountsReceived();

			// Shows the total number of drops on the toaster without animation; RevealRoutine then
			// counts it down.
			SetView();

			// The reveal is deferred to the end of the frame, so Init returns before the toaster's
			// intro animation is requested.
			StartCoroutine(PreloadTime());
		}

		private void SetView()
		{
			UpdateDropCount(_treasures.Count, false);
		}

		private IEnumerator PreloadTime()
		{
			yield return new WaitForEndOfFrame();
			PlayReveal();
		}

		private void PlayReveal()
		{
			StartCoroutine(RevealRoutine(_config.OnReveal, delegate(){
				if(_config.OnComplete != null)
				{
					_config.OnComplete();
				}
			}));
		}

		/// <summary>
		/// Steps per treasure: the intro, where a tap skips to the revealed state; then OnReveal;
		/// then the reveal, where a tap jumps to its end; then a wait for one more tap before the
		/// outro starts. The outro is not awaited, so the next layout is built while the previous
		/// one animates out and destroys itself.
		/// </summary>
		private IEnumerator RevealRoutine(System.Action<TreasureConfig, int> onReveal, System.Action onComplete)
		{
			bool waitForAnim = true;
			_chestController.PlayIntroAnimation(delegate() {
				waitForAnim = false;
			});
			while(waitForAnim){
				yield return null;
			}
			for(int i=0;i<_treasures.Count;i++)
			{
				// Clears taps made between treasures so a stray tap does not skip the next intro.
				_screenTapped = false;
				TreasureConfig treasure = _treasures[i];
				TreasureRevealLayoutBase layout = CreateLayout(treasure);

				SetFxType(layout.GetFxId());

				for (int j = 0; j < _RarityImages.Length; ++j) {
					if (_RarityImages [j] != null) {
						// Non-card drops, and cards not found among the player's cards, get the
						// common rarity colour.
						_RarityImages [j].color = UIColorsHelper.GetRarityColor (this.GetRarityType(treasure.Treasure)).ImageColor;
					}
				}

				waitForAnim = true;
				// The remaining count excludes the current treasure. Example: with 4 treasures, at
				// i = 0 the toaster shows 3.
				_introRoutine = PlayRevealIntro(layout, (_treasures.Count-(i+1)), delegate () {
					waitForAnim = false;
				});
				StartCoroutine(_introRoutine);
				UpdateDropCount((_treasures.Count-(i+1)), true);

				// the method to skip to the reveal animation while in the list checking state
				while(waitForAnim){
					if(_screenTapped){
						SkipToReveal(layout);
						_screenTapped = false;
						waitForAnim = false;
					}
					yield return null;
				}

				if(onReveal != null)
				{
					onReveal(treasure, 0);
				}

				waitForAnim = true;
				_revealRoutine = PlayCardReveal(layout, delegate() {
					waitForAnim = false;
				});
				StartCoroutine(_revealRoutine);

				// the method to skip to the end of the reveal animation while in the reveal state
				while(waitForAnim)
				{
					if(_screenTapped){
						SkipToEnd(layout);
						_screenTapped = false;
						waitForAnim = false;
					}
					yield return null;
				}
				// Reset so the tap that skipped the reveal is not also taken as the tap that
				// dismisses the card.
				_screenTapped = false;
				while(!_screenTapped)
				{
					yield return null;
				}

				StartCoroutine(PlayRevealOutro(layout, delegate() {
					GameObject.Destroy(layout.gameObject);
				}));
				_screenTapped = false;
				waitForAnim = false;


			}
			if(onComplete != null)
			{
				onComplete();
			}
			Close();
		}

		/// <summary>
		/// Stops the intro coroutine, jumps the screen's card-info clip to its last frame, and has
		/// the layout show its revealed state at once. No callback is passed because RevealRoutine
		/// clears its own wait flag.
		/// </summary>
		private void SkipToReveal(TreasureRevealLayoutBase layout){
			if (_introRoutine != null) {
				StopCoroutine(_introRoutine);
				_introRoutine = null;
			}
			var clip = _Animation [ANIM_SCREEN_CARD_INFO_IN];
			if (clip != null) {
				clip.normalizedTime = 1;
			}
			layout.SkipIntro (null);
		}

		/// <summary>
		/// Stops the reveal coroutine and has the layout jump to its final state. As with
		/// SkipToReveal, no callback is passed because RevealRoutine clears its own wait flag.
		/// </summary>
		private void SkipToEnd(TreasureRevealLayoutBase layout){
			if (_revealRoutine != null) {
				StopCoroutine(_revealRoutine);
				_introRoutine = null;
			}
			layout.SkipReveal (null);
		}

		/// <summary>
		/// Fires the toaster's reveal animation without waiting for it and starts the screen's
		/// card-info clip. It then waits _InfoRevealAnimationTimeOffset seconds, starts the
		/// layout's intro and waits for it to finish before calling onComplete.
		/// </summary>
		private IEnumerator PlayRevealIntro(TreasureRevealLayoutBase layout, int dropsLeft, System.Action onComplete)
		{
			bool waitForAnim = false;
			_chestController.PlayRevealAnimation(null);

			waitForAnim = true;
			PlayAnimationWithOptions(_Animation, ANIM_SCREEN_CARD_INFO_IN, false, delegate() {
				waitForAnim = false;
			});
			yield return new WaitForSeconds(_InfoRevealAnimationTimeOffset);
			waitForAnim = true;
			layout.AnimateIn(delegate() {
				waitForAnim = false;
			});
			while(waitForAnim)
			{
				yield return null;
			}

			if(onComplete != null)
			{
				onComplete();
			}
		}

		private IEnumerator PlayCardReveal(TreasureRevealLayoutBase layout, System.Action onComplete)
		{
			bool waitForAnim = true;
			layout.AnimateReveal(delegate() {
				waitForAnim = false;
			});
			while(waitForAnim)
			{
				yield return null;
			}

			if(onComplete != null)
			{
				onComplete();
			}
		}

		private IEnumerator PlayRevealOutro(TreasureRevealLayoutBase layout, System.Action onComplete)
		{
			bool waitForAnim = true;
			layout.AnimateOut(delegate() {
				waitForAnim = false;
			});
			while(waitForAnim)
			{
				yield return null;
			}

			if(onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Example: id 3 selects the fly effect with suffix 3, and an id without a matching effect
		/// falls back to suffix 0. Nothing changes when no fly effect controller is assigned.
		/// </summary>
		private void SetFxType(int id)
		{
			string fxType = EC_PREFIX_CARD_FLY + id.ToString();
			if(_CardFlyFX != null)
			{
				if (UIFXController.ECExists (fxType)) {
					_CardFlyFX.ECString = fxType;
				} else {
					_CardFlyFX.ECString = EC_PREFIX_CARD_FLY + "0";
				}
			}
		}

		private void UpdateDropCount(int count, bool animate)
		{
			if(_chestController != null){
				_chestController.SetDropAmount(count, animate);
			}
		}

		/// <summary>
		/// Plays the animation with options.
		/// 
		/// If there is no animator, the callback is called right away.
		/// If there is a callback, the animation is played and the callback is passed on to PlayWithCallback.
		/// 
		/// Else, if the animation is queued and the animator is playing, it is queued. If not, it will play instantly
		/// </summary>
		/// <param name="animator">Animator.</param>
		/// <param name="animName">Animation name.</param>
		/// <param name="queued">If set to <c>true</c> queued.</param>
		/// <param name="callback">Callback.</param>
		private void PlayAnimationWithOptions(Animation animator, string animName, bool queued, System.Action callback)
		{
			if (animator == null) {
				if (callback != null) {
					callback ();
				}
				return;
			}

			if (callback != null) {
				StartCoroutine (animator.PlayWithCallback (animName, new System.Action (delegate() {
					callback ();
				})));
			} else {
				if (animator.isPlaying && queued) {
					animator.PlayQueued (animName);
				} else {
					animator.Play (animName);
				}

			}
		}

		/// <summary>
		/// StartCount is how many of the item the player had before this drop: the current total
		/// from GetQuantityForItem minus the count still to be revealed for that id. Example: a
		/// card with 12 accumulated and 3 received gives StartCount 9 and EndCount 12, and the
		/// remaining count for that id drops to 0. Cards get the card layout; every other type gets
		/// the item layout.
		/// </summary>
		private TreasureRevealLayoutBase CreateLayout(TreasureConfig treasure)
		{
			string prefabPath = string.Empty;

			IConsumable consumable = treasure.Treasure;

			TreasureRevealLayoutBase.Config config = new TreasureRevealLayoutBase.Config();
			config.Treasure = treasure.Treasure;

			int revealIndex = 0;
			string id = consumable.GetID();
			if(string.IsNullOrEmpty(id)){
				id = TREASURE_CURRENCY_PREFIX + consumable.ConsumableType().ToString();
			}
			if(_itemsReceivedById.ContainsKey(id))
			{
				revealIndex = GetQuantityForItem(consumable) - _itemsReceivedById[id];
				_itemsReceivedById[id] -= treasure.Count;
			}
			config.StartCount = revealIndex;
			config.EndCount = revealIndex + treasure.Count;

			switch(treasure.Treasure.ConsumableType())
			{
			case Consumables.Types.Card:
				prefabPath = "Hail/2.0_MainHub/ChestOpeningLayouts/ChestOpeningCardLayout";
				break;
			default:
				prefabPath = "Hail/2.0_MainHub/ChestOpeningLayouts/ChestOpeningItemLayout";
				break;
			}

			TreasureRevealLayoutBase layout = UIPrefabsManager.Load<TreasureRevealLayoutBase>(prefabPath);
			((Component)layout).transform.SetParent(_LayoutsContainer, false);
			layout.Init(config);

			return layout;
		}

		/// <summary>
		/// Set by OnTapScreen and polled each frame by RevealRoutine, which clears it after acting
		/// on it.
		/// </summary>
		private bool _screenTapped;
		public void OnTapScreen()
		{
			_screenTapped = true;
		}

		/// <summary>
		/// Anchors the child to the parent's corners with zero size delta and offset, so it fills
		/// the parent rect exactly.
		/// </summary>
		private void ExpandToParent(Transform parent, RectTransform childRt)
		{
			childRt.transform.SetParent(parent, false);
			childRt.anchorMin = Vector2.zero;
			childRt.anchorMax = Vector2.one;
			childRt.sizeDelta = Vector2.zero;
			childRt.anchoredPosition = Vector2.zero;
		}

		#region treasure methods

		/// <summary>
		/// Null entries, and entries without a consumable, are logged and dropped. Non-card drops
		/// keep their input order ahead of the cards. Cards are sorted by the rarity in their game
		/// data model, lowest first. List.Sort is not stable, so cards of equal rarity may change
		/// order.
		/// </summary>
		private void SortTreasures(List<TreasureConfig> treasures)
		{
			_treasures = new List<TreasureConfig>();
			List<TreasureConfig> cardTreasures = new List<TreasureConfig>();
			List<TreasureConfig> nonCardTreasures = new List<TreasureConfig>();
			for(int i=0; i<treasures.Count; i++)
			{
				if (treasures [i] == null || treasures [i].Treasure == null) {
					Debug.LogError ("Invalid treasure " + i);
					continue;
				}
				if(treasures[i].Treasure.ConsumableType() == Consumables.Types.Card)
				{
					cardTreasures.Add(treasures[i]);
				} else {
					nonCardTreasures.Add(treasures[i]);
				}
			}
			_treasures.AddRange(nonCardTreasures);
			cardTreasures.Sort(delegate(TreasureConfig a, TreasureConfig b) {
				string idA = a.Treasure.GetID();
				string idB = b.Treasure.GetID();
				CardModel modelA = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(idA);
				CardModel modelB = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(idB);
				return modelA.Rarity.CompareTo(modelB.Rarity);
			});
			_treasures.AddRange(cardTreasures);
		}

		/// <summary>
		/// Sums counts per id into _itemsReceivedById. Because it runs after merging, each id gets
		/// one entry equal to its merged count.
		/// </summary>
		private void CheckTreasureAmountsReceived()
		{
			for(int i=0; i < _treasures.Count; i++)
			{
				var treasure = _treasures [i];
				string id = treasure.Treasure.GetID ();
				if(string.IsNullOrEmpty(id))
				{
					id = TREASURE_CURRENCY_PREFIX + treasure.Treasure.ConsumableType().ToString();
				}
				if(_itemsReceivedById.ContainsKey(id))
				{
					_itemsReceivedById[id] += treasure.Count;
				}
				else
				{
					_itemsReceivedById.Add(id, treasure.Count);
				}
			}
		}

		/// <summary>
		/// Merges every later entry with the same id into the first one, summing counts; scanning j
		/// backwards keeps the indices valid while entries are removed. Example: gold 100, card A
		/// 3, gold 50 becomes gold 150, card A 3. Each kept entry's consumable is then replaced by
		/// a ProductDrop whose key, type and quantity are copied from it.
		/// </summary>
		private void CollapseDropsOfSameType()
		{
			for(int i=0; i < _treasures.Count; i++)
			{
				var treasure = _treasures [i];
				string id = GetTreasureId (treasure);
				int amount = _treasures[i].Count;
				for(int j=_treasures.Count-1; j > i; j--)
				{
					if (GetTreasureId (_treasures [j]).Equals (id)) {
						amount += _treasures[j].Count;
						_treasures.RemoveAt (j);
					}
				}

				ProductDrop treasureDrop = new ProductDrop ();
				treasureDrop.Key = _treasures[i].Treasure.GetID();
				treasureDrop.Type = (int)_treasures[i].Treasure.ConsumableType();
				treasureDrop.Quantity = _treasures[i].Count;
				_treasures[i].Treasure = treasureDrop;
				_treasures[i].Count = amount;
			}
		}

		/// <summary>
		/// Uses the same key rule as CreateLayout and CheckTreasureAmountsReceived: drops without
		/// an id are keyed by the currency prefix plus the consumable type, so all drops of one
		/// currency share a key.
		/// </summary>
		private string GetTreasureId(TreasureConfig treasure)
		{
			string id = treasure.Treasure.GetID();
			if(string.IsNullOrEmpty(id)){
				id = TREASURE_CURRENCY_PREFIX + treasure.Treasure.ConsumableType();
			}
			return id;
		}

		#endregion

		#region model manipulation

		/// <summary>
		/// Returns common when client data is not available, for every non-card type, and for cards
		/// not found among the player's cards.
		/// </summary>
		public RarityTypes GetRarityType(IConsumable consumable)
		{
			if(ClientManager.Instance == null || ClientManager.Instance.UserStat == null){
				return RarityTypes.Common;
			}
			RarityTypes rarity = RarityTypes.Common;
			switch (consumable.ConsumableType()) {
			case Consumables.Types.Card:
				UserCard userCard = CardManager.Instance.GetUserCardById (consumable.GetID ());
				if (userCard != null) {
					rarity = userCard.Model.RarityType;
				}
				break;
			default:
				rarity = RarityTypes.Common;
				break;
			}
			return rarity;
		}

		/// <summary>
		/// The player's current total for the item: the card's accumulated count, the soft
		/// currency, or the total premium currency; other types give 0. Without client data it
		/// falls back to the drop's own quantity.
		/// </summary>
		public int GetQuantityForItem(IConsumable consumable)
		{
			if(ClientManager.Instance == null || ClientManager.Instance.UserStat == null){
				return consumable.GetQuantity ();
			}
			int amount = 0;
			switch(consumable.ConsumableType())
			{
			case Consumables.Types.Card:
				UserCard userCard = CardManager.Instance.GetUserCardById(consumable.GetID());
				if(userCard != null)
				{
					amount = userCard.Accumulated;
				}
				break;
			case Consumables.Types.SoftCurrency:
				amount = (int)ClientManager.Instance.UserStat.SoftCurrency;
				break;
			case Consumables.Types.HardCurrency:
				amount = ClientManager.Instance.UserStat.TotalPremiumCurrency;
				break;
			}
			return amount;
		}
		#endregion

	}
}
