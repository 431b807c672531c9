/*
 * Keeps a row of four PVP chest slots in the main hub in step with the chest configs held by
 * InventoryManager, and turns taps on a slot into server calls. Init or a REFRESH_CHEST_SLOTS
 * event rebuilds the slot views through SetUpChestSlots, and each slot gets OnOpenChest as its
 * open callback. OnOpenChest stores the tapped config in _currentChestConfig and picks a purchase,
 * a timer start or a gem upsell from the slot state. The server callbacks then clear or advance
 * that same stored config, save it, re-fetch the inventory and refresh the slots before running
 * the caller's completion. Newly arrived chests are shown empty until PlayChestReceivedAnimation
 * restores their real state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA;
using BELNEZA.Events;
using BELNEZA.FTE;
using BELNEZA.Client;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class ChestGroupController : MonoBehaviour
	{
		public const string CHEST_CONFIGS_SUFFIX = "_CHEST_CONFIGS_PREFS_KEY";

		/// <summary>
		/// Parent transform the slot prefabs are created under; when it is unassigned no slots are
		/// built.
		/// </summary>
		[SerializeField]
		Transform _ChestGroup;

        const int SLOT_COUNT = 4;
        List<ChestSlotController> _chestSlots = new List<ChestSlotController>();
        HailMenuMode.Config _config;
		bool _hasChestInProgress;
		bool _usedDrops;

		/// <summary>
		/// Slot holding a chest flagged NewChest, drawn as EMPTY until PlayChestReceivedAnimation
		/// runs; when several chests are new, only the last one in slot order is kept.
		/// </summary>
		ChestSlotController _newChestSlot;
		/// <summary>
		/// Real state of that new chest, put back by PlayChestReceivedAnimation.
		/// </summary>
		ChestSlotController.SlotState _newChestState;

		/// <summary>
		/// Config of the slot last passed to OnOpenChest; the server callbacks write their result
		/// into this object, so it must still be the tapped slot's config when the response
		/// arrives.
		/// </summary>
		ChestSlotController.Config _currentChestConfig;

        /// <summary>
        /// Premium-currency price to open a chest now. With a running countdown, which is an
        /// absolute UTC time in seconds because the current UTC time is subtracted from it, Price
        /// is scaled by the share of the unlock time left and rounded up: TokenRefresh 3 hours
        /// gives 10800 s, and with Price 30 and 5400 s left the cost is ceil(30*5400/10800) = 15.
        /// The result is clamped to 0..Price, so an expired countdown costs 0. No countdown means
        /// full price, and no product means 0.
        /// </summary>
        public static int GetScalingEmeraldCost(ChestSlotController.Config chest)
        {
            if (chest.Product == null)
            {
                return 0;
            }

            if (chest.Countdown > 0)
            {
                int baseUnlockTime = (int)((chest.Product.TokenRefresh) * Constants.TimeConstants.SECONDS_IN_HOUR);
                TimeSpan timeLeft = TimeSpan.FromSeconds(chest.Countdown - ClientManager.Instance.GetUTCTime());
                float t = (float)timeLeft.TotalSeconds;

                int emeraldCost = Mathf.CeilToInt(chest.Product.Price * t / baseUnlockTime);
                emeraldCost = Mathf.Clamp(emeraldCost, 0, (int)chest.Product.Price);

                return emeraldCost;
            }
            else
            {
                return (int)chest.Product.Price;
            }
        }

        /// <summary>
        /// Listens for the event the info popup broadcasts after an ad reward; OnDisable removes
        /// the listener, so a disabled group ignores the event.
        /// </summary>
        void OnEnable()
		{
			GameEventsManager.Instance.RegisterListener("REFRESH_CHEST_SLOTS", Refresh);
		}

		void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("REFRESH_CHEST_SLOTS", Refresh);
		}

        /// <summary>
        /// Stores the menu config and fills the slots straight away.
        /// </summary>
        public void Init(HailMenuMode.Config config)
        {
			_config = config;
            Refresh();
        }

        public void Refresh()
        {
            SetUpChestSlots();
        }

        /// <summary>
        /// Removes every child of _ChestGroup and creates SLOT_COUNT new slot prefabs in order, so
        /// entry i of _chestSlots is the slot at child position i.
        /// </summary>
        void CreateSlots()
        {
            if (_ChestGroup != null)
            {
                for (int i = _ChestGroup.childCount - 1; i >= 0; i--)
                {
                    GameObject.Destroy(_ChestGroup.GetChild(i).gameObject);
                }

                _chestSlots.Clear();
                for (int i = 0; i < SLOT_COUNT; i++)
                {
                    ChestSlotController chest = UIPrefabsManager.Load<ChestSlotController>("Hail/2.0_MainHub/ChestSlot");
                    chest.transform.SetParent(_ChestGroup, false);
                    _chestSlots.Add(chest);

                    FtueComponent ftue = chest.GetComponent<FtueComponent>();
                    if (ftue != null)
                    {
                        // The slot index is combined with the prefab's id so tutorial steps can
                        // address each slot separately.
                        ftue.SetId(ftue.Id + i);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the slots only on first use, then feeds slot i with chest config i.
        /// </summary>
        void SetUpChestSlots()
        {
            if (_chestSlots == null || _chestSlots.Count <= 0)
            {
                CreateSlots();
            }

            var chestConfig = InventoryManager.Instance.GetPVPChestsConfig();
            if (chestConfig == null)
            {
                // Without a chest config the slots keep whatever they showed before.
                return;
            }

            List<ChestSlotController.Config> config = chestConfig.ChestConfigs;
            // Stays true only when no config entry that reaches a slot is EMPTY.
            bool completedAllChestsOnce = true;
            for (int i = 0; i < _chestSlots.Count; i++)
            {
                // A config shorter than the slot list ends the method here, which also skips the
                // tutorial check below.
                if (i >= config.Count)
                {
                    return;
                }

                ChestSlotController.Config chest = config[i];
                if (chest.State == ChestSlotController.SlotState.EMPTY)
                {
                    completedAllChestsOnce = false;
                }

                // A new chest is drawn as EMPTY so its arrival can be played later; its true state
                // is kept in _newChestState.
                if (chest.NewChest)
                {
                    _newChestState = chest.State;
                    chest.State = ChestSlotController.SlotState.EMPTY;
                    _newChestSlot = _chestSlots[i];
                }

                _chestSlots[i].Init(chest, OnOpenChest);
            }

            // With every slot filled, the push-notification tutorial sequence starts unless
            // fte_hub_05 is already recorded as completed.
            if (completedAllChestsOnce)
            {
                List<string> ids = SettingsManager.Instance.GetCompletedFteIds();
                if (!ids.Contains("fte_hub_05"))
                {
                    string sequenceId = GamedataManager.Instance.Gamedata.Constants.GetStringConstant("fte_push_notifications_sequence");
                    FtueManager.CheckAndStartSequence(sequenceId);
                }
            }
        }

        /// <summary>
        /// Puts the stored state back on the new chest's config, re-initialises the slot with it,
        /// clears NewChest and saves the config through InventoryManager so the chest is not
        /// treated as new on the next refresh. Does nothing when no new chest was found.
        /// </summary>
        public void PlayChestReceivedAnimation()
        {
            if (_newChestSlot != null)
            {
                ChestSlotController.Config config = _newChestSlot.SlotConfig;
                config.State = _newChestState;
                _newChestSlot.Init(config, OnOpenChest);
                _newChestSlot = null;
                config.NewChest = false;
                InventoryManager.Instance.SetChestSlotInfo(config);
            }
        }

        /// <summary>
        /// Dispatches a slot tap by state: READY opens with tokens, OPENING and LOCKED pay the
        /// scaled gem cost, IDLE starts the unlock timer, and any other state just runs onComplete.
        /// </summary>
        void OnOpenChest(ChestSlotController.Config config, Action onComplete)
        {
            _currentChestConfig = config;
            switch (config.State)
            {
                case ChestSlotController.SlotState.READY:
                {
                    CallBuyProduct(config.Product, true, onComplete);
                }
                break;
                case ChestSlotController.SlotState.OPENING:
                {
                    BuyChestProduct(config, GetScalingEmeraldCost(config), onComplete);
                }
                break;
                case ChestSlotController.SlotState.IDLE:
                {
                    StartChestTimer(config.Product, onComplete);
                }
                break;
                case ChestSlotController.SlotState.LOCKED:
                {
                    BuyChestProduct(config, GetScalingEmeraldCost(config), onComplete);
                }
                break;
                default:
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// When the premium balance covers price, a chest with a countdown goes through the timer
        /// purchase and one without through a plain purchase that does not use tokens. Otherwise
        /// the hard-currency upsell popup opens with the price, and onComplete runs when the popup
        /// calls back.
        /// </summary>
        void BuyChestProduct(ChestSlotController.Config chestConfig, int price, Action onComplete)
        {
            if (ClientManager.Instance.UserStat.TotalPremiumCurrency >= price)
            {
                if (chestConfig.Countdown > 0)
                {
                    BuyChestWithTimer(chestConfig.Product, onComplete);
                }
                else
                {
                    CallBuyProduct(chestConfig.Product, false, onComplete);
                }
            }
            else
            {
                // open buy gems
                UpsellPopupController w = WindowsManager.Open<UpsellPopupController>("Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
                w.Init(UpsellPopupController.UpsellState.BuyHardCurrency, false, price, () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            }
        }

        /// <summary>
        /// Card ids are stored before the purchase so the drops can be compared with the previous
        /// collection. On success OnProductResponse starts an inventory reload first, then the
        /// drops are revealed and the slot is emptied, stripped of its product and saved.
        /// </summary>
        private void CallBuyProduct(Product product, bool useTokens, Action onComplete)
        {
            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            CardManager.Instance.StorePreviousCardIds();
            ProductsManager.Instance.CallBuyProduct(product, useTokens, null, (ResponseError err, ProductDropWrapper drop) =>
            {
                OnProductResponse(err, onComplete);

                if (err == null)
                {
                    OnDropsReceived(product.ID, drop);

                    _currentChestConfig.State = ChestSlotController.SlotState.EMPTY;
                    _currentChestConfig.Product = null;
                    InventoryManager.Instance.SetChestSlotInfo(_currentChestConfig);
                }
            });
        }

        /// <summary>
        /// Same flow as CallBuyProduct, but through the endpoint for chests whose timer is still
        /// running.
        /// </summary>
        void BuyChestWithTimer(Product product, Action onComplete)
        {
            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            CardManager.Instance.StorePreviousCardIds();
            ProductsManager.Instance.BuyPVPChestWithTimer(product, (ResponseError err, ProductDropWrapper response) =>
            {
                OnProductResponse(err, onComplete);

                if (err == null)
                {
                    OnDropsReceived(product.ID, response);

                    _currentChestConfig.State = ChestSlotController.SlotState.EMPTY;
                    _currentChestConfig.Product = null;
                    InventoryManager.Instance.SetChestSlotInfo(_currentChestConfig);
                }
            });
        }

        /// <summary>
        /// Asks the server to start the unlock timer; no card ids are stored because this call
        /// returns no drops.
        /// </summary>
        void StartChestTimer(Product product, Action onComplete)
        {
            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            ProductsManager.Instance.StartPVPChestTimer(product.RecipeName, product.ID, (err) =>
            {
                OnProductResponse(err, onComplete);

                // The slot is set to OPENING only when the server started the timer.
                if (err == null)
                {
                    _currentChestConfig.State = ChestSlotController.SlotState.OPENING;
                    InventoryManager.Instance.SetChestSlotInfo(_currentChestConfig);
                }
            });
        }

        /// <summary>
        /// Hides the server spinner; on error it stops there and onComplete is never called. On
        /// success it shows the spinner again, reloads the inventory, then refreshes the slots and
        /// runs onComplete, whatever the inventory call returned.
        /// </summary>
        void OnProductResponse(ResponseError error, Action onComplete)
        {
            WindowsManager.HideLoading(LoadingViewType.SERVER);
            if (error != null)
            {
                return;
            }

            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            InventoryManager.Instance.GetInventory((err, inventory) =>
            {
                WindowsManager.HideLoading(LoadingViewType.SERVER);
                Refresh();
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Announces the drops, wraps each drop in a TreasureConfig and opens the chest opening
        /// popup with sorting on; the popup's completion broadcasts hub_chest_reveal_complete.
        /// </summary>
        private void OnDropsReceived(string chestId, ProductDropWrapper response)
        {
			GameEventsManager.Instance.BroadcastMessage("hub_chest_drops_received");

            List<TreasureRevealController.TreasureConfig> treasures = new List<TreasureRevealController.TreasureConfig>();
            for (int j = 0; j < response.Drops.Count; j++)
            {
                TreasureRevealController.TreasureConfig t = new TreasureRevealController.TreasureConfig(response.Drops[j]);
                treasures.Add(t);
            }

            TreasureRevealController.TreasureRevealConfig config = new TreasureRevealController.TreasureRevealConfig();
            config.Treasures = treasures;
            config.SortTreasures = true;
            config.ChestId = chestId;
            config.OnComplete = delegate ()
            {
				GameEventsManager.Instance.BroadcastMessage("hub_chest_reveal_complete");
            };
            TreasureRevealController w = WindowsManager.Open<TreasureRevealController>("Hail/2.0_MainHub/2.2.2_ChestOpening", UILayer.POPUP);
            w.Init(config);
        }
    }
}
