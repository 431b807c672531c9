/*
 * Drives one hub chest slot. Init stores the config, sets the icon and only flags the wanted
 * state; LateUpdate then applies it through SetState to show the empty, locked, unlocking or ready
 * view. While the chest unlocks, a timer widget counts down and a coroutine refreshes the progress
 * bar and skip price each second. When the timer ends, the slot is set to READY and the config is
 * saved through the inventory manager. A click shows a callout for an empty slot, passes a ready
 * chest to the open callback, and opens an info popup otherwise.
 */
using System;
using System.Collections;
using System.Linq;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class ChestSlotController : UIMonoBehaviour
	{
		private const string ANIM_CHEST_SLOT_EMPTY = "ChestSlotEmptySlot";
		private const string ANIM_CHEST_SLOT_LOCKED = "ChestSlotLocked";
		private const string ANIM_CHEST_SLOT_LOCKED_INTRO = "ChestSlotLockedIntro";
		private const string ANIM_CHEST_SLOT_UNLOCKING = "ChestSlotCooking";
		private const string ANIM_CHEST_SLOT_UNLOCKING_INTRO = "ChestSlotCookingIntro";
		private const string ANIM_CHEST_SLOT_OPEN = "ChestSlotOpen";
		private const string ANIM_CHEST_SLOT_OPEN_INTRO = "ChestSlotOpenIntro";

		public enum SlotState
		{
			/// <summary>
			/// NONE means no state has been shown yet; it is the starting value of the
			/// previous-state field.
			/// </summary>
			NONE = -1,
			EMPTY,
			IDLE,
			OPENING,
			LOCKED,
			READY,
			// Slot info whose state is not known; it is last so the other values keep their numbers.
			UNKNOWN
		}

		public class Config
		{
			public string Name = "Silver Chest";
			public SlotState State;
			public int Rank;
			public int Countdown;
			public Product Product;
			public int Slot;
			public bool NewChest = false;
		}

		private SlotState _previousState = SlotState.NONE;
		private WaitForSeconds _refreshRate = new WaitForSeconds(1);
		private Config _config;
		private Action<Config, Action> _onOpenChest;

		public Animation StateAnimation;
		public Image ChestIcon;
		public TextMeshProUGUI ChestDesc;
		[SerializeField]
		private LockedState LockedState;
		[SerializeField]
		private UnlockingState UnlockingState;
		public SlotState StateToSet;
		
		private bool _shouldSetState = false;

		public SlotState State
		{
			get
			{
				if (_config != null)
				{
					return _config.State;
				}

				return SlotState.EMPTY;
			}
		}

		public Config SlotConfig
		{
			get
			{
				return _config;
			}
		}
		
		public void Init(Config config, Action<Config, Action> onOpenChest = null)
		{
			_config = config;
			_onOpenChest = onOpenChest;

			StateAnimation.Stop();
			StateToSet = config.State;
			// The state is applied later in LateUpdate, after the frame's other updates, not here.
			_shouldSetState = true;

			if (ChestIcon != null && config.Product != null)
			{
				string iconName = string.Empty;
				var productAssets = new StoreProductView(config.Product);
				if (productAssets != null && !string.IsNullOrEmpty(productAssets.Image))
				{
					iconName = productAssets.Image;
				}

				Sprite chestIcon = HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", iconName);
				// With no atlas sprite, the icon path uses the product id up to its last
				// underscore; e.g. an id a_b_c gives pf_icon_a_b.
				if (chestIcon == null)
				{
					string chestId = config.Product.ID;
					int lastIndex = chestId.LastIndexOf('_');
					string chestName = chestId.Substring(0, lastIndex);

					chestIcon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_" + chestName);
				}

				ChestIcon.sprite = chestIcon;
			}
		}

		private void SetState(SlotState state)
		{
			// Playing and sampling the empty clip first resets the animated properties before the
			// new state's clip starts.
			StateAnimation.Play(ANIM_CHEST_SLOT_EMPTY);
			StateAnimation.Sample();
			_config.State = state;
			switch (state)
			{
				case SlotState.EMPTY:
					StateAnimation.Play(ANIM_CHEST_SLOT_EMPTY);
					break;
				case SlotState.IDLE:
				case SlotState.LOCKED:
					// The intro clip plays only when the slot was empty just before; otherwise the
					// locked loop plays directly.
					if (_previousState == SlotState.EMPTY)
					{
						AudioManager.Instance.PlayFromAudioBank("ui_toaster_drop");
						StateAnimation.Play(ANIM_CHEST_SLOT_LOCKED_INTRO);
						StateAnimation.PlayQueued(ANIM_CHEST_SLOT_LOCKED);
					}
					else
					{
						StateAnimation.Play(ANIM_CHEST_SLOT_LOCKED);
					}
					
					var name = _config.Product.RecipeName;
					// Tutorial recipes get a fixed label. Others are named by the part after the
					// last underscore of the recipe name; e.g. a_b_gold gives gold.
					if (name.Contains("tutorial"))
					{
						LockedState.ArenaText.text = LocalizationProvider.Localize("ID_CHEST_TUTORIAL_LEAGUE");
					}
					else
					{
						int lastIndex = name.LastIndexOf('_');
						string chestName = name.Substring(lastIndex + 1);
						LockedState.ArenaText.text = string.Format(
						LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), chestName);
					}

					// TokenRefresh is in hours and is turned into seconds for the full unlock time
					// shown.
					TimeSpan span = TimeSpan.FromSeconds(_config.Product.TokenRefresh * Constants.TimeConstants.SECONDS_IN_HOUR);
					LockedState.TimeText.text = span.GetFormattedTime(2);
					break;
				case SlotState.OPENING:
					StateAnimation.Play(ANIM_CHEST_SLOT_UNLOCKING);
					// The timer and refresh loop start only when time is left; a zero countdown
					// shows only the unlocking clip.
					if (_config.Countdown > 0)
					{
						SetUnlockingView(true);
						StartCoroutine(AutoRefresh());
					}
					break;
				case SlotState.READY:
					StateAnimation.Play(ANIM_CHEST_SLOT_OPEN);
					break;
				default:
					Debug.LogError("Unhandled chest state: " + _config.State);
					break;
			}
			_previousState = state;
		}

		private void LateUpdate()
		{
			if (_shouldSetState)
			{
				SetState(StateToSet);
				_shouldSetState = false;
			}
		}

		private void SetUnlockingView(bool startTimer = false)
		{
			if (_config == null || _config.Product == null)
			{
				StopCoroutine(AutoRefresh());
				if (UnlockingState != null && UnlockingState.TimeWidget != null)
				{
					UnlockingState.TimeWidget.StopAllCoroutines();
				}
				return;
			}

			if (startTimer)
			{

				UnlockingState.TimeWidget.Init(_config.Countdown, () =>
				{
					// When the timer ends, the slot switches to READY at once, without waiting for
					// LateUpdate, and the new state is stored through the inventory manager.
					StateToSet = SlotState.READY;
					SetState(StateToSet);
					InventoryManager.Instance.SetChestSlotInfo(_config);
				});
			}

			int duration = (int)(_config.Product.TokenRefresh * Constants.TimeConstants.SECONDS_IN_HOUR);
			int timeLeft = (int)UnlockingState.TimeWidget.TimeLeft.TotalSeconds;

			// Progress is the elapsed share of the unlock time; e.g. 2 hours total with 1800
			// seconds left gives 1 - 1800/7200 = 0.75.
			UnlockingState.ProgressBar.Set(1 - (timeLeft / (float)duration));

			int price = ChestGroupController.GetScalingEmeraldCost(_config);
			UnlockingState.PriceText.text = string.Format("<sprite=\"currency\" index={0}>", 2) + price;
			UnlockingState.PriceText.color = GetPriceColor(price);
		}

		private IEnumerator AutoRefresh()
		{
			// The state is checked before each wait, so one more refresh may run after the slot
			// leaves OPENING.
			while (State == SlotState.OPENING)
			{
				yield return _refreshRate;
				SetUnlockingView();
			}
		}

		private Color GetPriceColor(int amount)
		{
			Color color = Color.white;
			// Uses the low-currency color when the player's premium balance is below the price;
			// e.g. a balance of 5 against a price of 8.
			if (ServiceLocator.Get<IUserStatProvider>().UserStat.TotalPremiumCurrency < amount)
			{
				color = UIColorsHelper.GetLowCurrencyPriceColor();
			}
			else
			{
				color = UIColorsHelper.GetDefaultPriceColor();
			}
			return color;
		}

		private void OpenPopup()
		{
			var popup = WindowsManager.Open<ChestInfoPopupController>(
				"Hail/2.0_MainHub/2.2.1_ChestInfo", UILayer.POPUP);
			popup.Init(_config, _onOpenChest);
		}

		public void OnClickChest()
		{
			// A slot without a config is treated as empty.
			var state = SlotState.EMPTY;
			if (_config != null)
			{
				state = _config.State;
			}
			switch (state)
			{
				case SlotState.EMPTY:
					GlobalCalloutsController.ShowCallout(LocalizationManager.Instance.Localize("ID_2_2_EMPTY_SLOT_CALLOUT"),
						GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.BOTTOM),
						"Hail/0.0_Global/HudTextCallout");
					break;
				case SlotState.READY:
					// Ready chests go straight to the open callback with an empty completion
					// action, so the callback must be set for this state.
					_onOpenChest(_config, () =>
					{
					});
					break;
				case SlotState.IDLE:
				case SlotState.OPENING:
				case SlotState.LOCKED:
					OpenPopup();
					break;
				default:
					break;
			}

			// The click event is broadcast for every state, including states that take no action.
			BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("hub_chest_slot_clicked");
		}
	}
}
