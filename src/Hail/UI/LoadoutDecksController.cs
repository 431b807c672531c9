/*
 * Builds and runs the deck editing cell of the loadout screen. Init creates one character slot for
 * each non-null equipped card, four to a row, pads both rows with empty placeholders, and adds one
 * tower slot and one ability slot, all read from CardManager. Picking a deck in the toggle group
 * is passed out through Config.OnActiveDeckChange, and Refresh or CheckDeck then rebind the slots
 * to the newly selected deck. Equipping takes two steps: OnStartEquip loads the incoming card into
 * a separate swap slot and sets _equipping, then a click on a deck card runs EquipCard, which
 * animates the swap and reports the result through Config.OnCardEquipped one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.FTE;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class LoadoutDecksController : ScrollViewCell, IButtonBaseToggleGroupDelegate, LoadoutSlotController.ISlotEventListener
	{
		/// <summary>
		/// Callbacks supplied by the owning scroll view; each is invoked only when it is non-null.
		/// </summary>
		public class Config : CardCollectionScrollViewController.CellConfig
		{
			/// <summary>
			/// Receives the toggle index of the deck the player picked, and only when it differs
			/// from the currently selected deck.
			/// </summary>
			public Action<int> OnActiveDeckChange							= null;
			/// <summary>
			/// Receives the slot index and card after a completed swap; OnInputAreaClicked sends -1
			/// and null instead.
			/// </summary>
			public Action<int, UserCard> OnCardEquipped						= null;
			
			public Config()
			{
				CellType = CellTypes.Decks;
			}
		}
		
		[SerializeField] private ButtonBaseToggleGroup _DeckToggleGroup		= null;
		[SerializeField] private Transform _TowerSlotsContainer				= null; // container for equipping tower cards for this deck
		[SerializeField] private Transform _TopRowContainer					= null; // container for character cards
		[SerializeField] private Transform _BotRowContainer					= null; // container for character cards
		[SerializeField] private TextMeshProUGUI _DeckCostText				= null; // average card cost of this deck
		[SerializeField] private float _SwapAnimDuration					= 0.5f;
		[SerializeField] private LeanTweenType _SwapTweenType				= LeanTweenType.easeInBack;
		[SerializeField] private Animation _SectionAnimation				= null;
		[SerializeField] private List<GameObject> _HideInFTEButtons			= null; // if in FTE, hide these buttons
		[SerializeField] private TextMeshProUGUI _DeckNameText				= null;

		[Header("Equipping")]
		[SerializeField] private GameObject _CardSwapGroup					= null; // container for `_CardToSwapContainer` and buttons relating to card swaps
		[SerializeField] private Transform _CardToSwapContainer				= null; // container to hold card for swap
		
		/// <summary>
		/// Receives slot clicks whenever the cell is not in equip mode.
		/// </summary>
		private LoadoutSlotController.ISlotEventListener _tabListener		= null;
		/// <summary>
		/// Makes Init build the slots only once; Refresh clears it to force a full rebuild.
		/// </summary>
		private bool _init													= false;
		private Config _deckConfig											= null;
		/// <summary>
		/// Set from OnStartEquip until the swap finishes or is cancelled; while set, deck toggles
		/// are rejected and slot clicks start a swap.
		/// </summary>
		private bool _equipping												= false;
		private List<TowerDeckSlotController> _deckTowers					= new List<TowerDeckSlotController>(); // towers that are equipp'd to this deck
		private List<TowerDeckSlotController> _deckAbilities				= new List<TowerDeckSlotController>(); // abilities that are equipped to this deck
		/// <summary>
		/// Holds one entry for each non-null equipped card, in equip order; null entries are
		/// skipped, so later indices shift.
		/// </summary>
		private List<LoadoutSlotController> _deckCards						= new List<LoadoutSlotController>();
		
		private const int MAX_CARDS_IN_DECK									= 8;
		private const int MAX_CARDS_IN_ROW									= 4;
		private int _currentDeck;
		/// <summary>
		/// Created on the first OnStartEquip; after a swap it holds the slot object that was
		/// swapped out, so slot objects are exchanged and not recreated.
		/// </summary>
		private LoadoutSlotController _cardToSwitch							= null;
		
		public bool EquipState
		{
			get { return _equipping; }
		}
		
		public void PlayIntro()
		{
			if (_SectionAnimation != null)
			{
				AudioManager.Instance.PlayFromAudioBank("ui_card_loadout_dropdown");
				_SectionAnimation.Play();
			}
		}
		
		private void Start()
		{
			// Deck IDs double as toggle indices, so the toggle matching the selected deck starts
			// out selected.
			_currentDeck = CardManager.Instance.SelectedDeck.ID;
			_DeckToggleGroup.Init(this, CardManager.Instance.SelectedDeck.ID);
			SetDeckName(CardManager.Instance.SelectedDeck.Name);
		}
		
		public void Init(Config deckConfig, LoadoutSlotController.ISlotEventListener listener)
		{
			// Runs on every call, even when already initialized, so this cell is drawn above its
			// siblings.
			transform.SetAsLastSibling();

			if (_init)
			{
				return;
			}

			ToggleFTEButtons(FtueManager.InFteBattles());

			_deckConfig = deckConfig;
			_tabListener = listener;
			
			//CHARACTER CARDS - INITIALIZE
			_deckCards.Clear();
			// Destroys and rebuilds every slot, because Refresh calls back into Init when the deck
			// may hold a different number of cards.
			_deckTowers.Clear();
			_deckAbilities.Clear();
			ClearChildren(_TopRowContainer);
			ClearChildren(_BotRowContainer);
			ClearChildren(_TowerSlotsContainer);
			
			List<UserCard> cards = CardManager.Instance.GetEquippedCards();
			for (int i = 0; i < cards.Count; ++i)
			{
				if (cards[i] != null)
				{
					LoadoutSlotController card = UIPrefabsManager.Load<LoadoutSlotController>("Hail/Cards/CharacterCardSlot", false, false);
					// Each card gets its own wrapper object so the row layout positions the
					// wrapper while the card stretches to fill it.
					GameObject cardContainer = new GameObject("Slot", typeof(RectTransform));

					// Indices 0 to 3 go to the top row and the rest to the bottom row; for
					// example, i = 5 lands in the bottom row.
					if (i < MAX_CARDS_IN_ROW)
					{
						cardContainer.transform.SetParent(_TopRowContainer, false);
					}
					else
					{
						cardContainer.transform.SetParent(_BotRowContainer, false);
					}
					ParentToSwapContainer(cardContainer.transform, card.GetComponent<RectTransform>());
					
					card.Init(cards[i], this);
					// Gives each card the CanvasGroup that PlayChangeDeckAnim fades.
					card.gameObject.AddComponent<CanvasGroup>();
					_deckCards.Add(card);
				}
			}

			// Pads each row to four; with six cards, the top row gets none and the bottom row gets
			// two placeholders.
			if (_TopRowContainer.childCount < MAX_CARDS_IN_ROW)
			{
				AddEmptySlots(_TopRowContainer, MAX_CARDS_IN_ROW - _TopRowContainer.childCount);
			}

			if (_BotRowContainer.childCount < MAX_CARDS_IN_ROW)
			{
				AddEmptySlots(_BotRowContainer, MAX_CARDS_IN_ROW - _BotRowContainer.childCount);
			}
			
			UpdateCardCost();
			
			//DECK TOWERS
			TowerDeckSlotController towerCard = UIPrefabsManager.Load<TowerDeckSlotController>("Hail/3.0_DeckManagement/TowerEquipSlot", false, false);
			towerCard.transform.SetParent(_TowerSlotsContainer, false);
			// Slot index 0 is passed back to OnEquipTowerCard, which uses it to index _deckTowers.
			towerCard.Init(0, CardManager.Instance.GetEquippedArenaTower(), OnEquipTowerCard, GameplayCommon.CardTypes.TOWER);
			_deckTowers.Add(towerCard);

			//DECK ABILITIES
			UserCard ability = CardManager.Instance.GetEquippedAbilityCard();
			TowerDeckSlotController abilityCard = UIPrefabsManager.Load<TowerDeckSlotController>("Hail/3.0_DeckManagement/TowerEquipSlot", false, false);
			abilityCard.transform.SetParent(_TowerSlotsContainer, false);
			abilityCard.Init(0, ability, OnEquipAbilityCard, GameplayCommon.CardTypes.SPECIAL);
			_deckAbilities.Add(abilityCard);
			
			//MISC
			_init = true;
		}


		/// <summary>
		/// Adds nothing when amount is zero or negative.
		/// </summary>
		private void AddEmptySlots(Transform container, int amount)
		{
			for (int i = 0; i < amount; ++i)
			{
				GameObject emptySlot = UIPrefabsManager.Load<GameObject>("Hail/Cards/CharacterCardSlotEmpty", false, false);
				emptySlot.transform.SetParent(container, false);
			}
		}

		/// <summary>
		/// Stretches the child to fill the parent exactly, using full anchors, zero size delta and
		/// zero offset.
		/// </summary>
		private void ParentToSwapContainer(Transform parent, RectTransform childRt)
		{
			childRt.transform.SetParent(parent, false);
			childRt.anchorMin = Vector2.zero;
			childRt.anchorMax = Vector2.one;
			childRt.sizeDelta = Vector2.zero;
			childRt.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Destroy only takes effect at the end of the frame, so DetachChildren is what makes
		/// childCount read zero at once; the row padding check in Init relies on this.
		/// </summary>
		private void ClearChildren(Transform t)
		{
			for (int i = t.childCount - 1; i >= 0; --i)
			{
				Destroy(t.GetChild(i).gameObject);
			}
			t.DetachChildren();
		}
		
		/// <summary>
		/// Rebuilds only when the selected deck differs from the one on display.
		/// </summary>
		public void CheckDeck()
		{
			if (_currentDeck != CardManager.Instance.SelectedDeck.ID)
			{
				Refresh();
			}
		}
		
		public void Refresh()
		{
			_currentDeck = CardManager.Instance.SelectedDeck.ID;
			_DeckToggleGroup.SelectButton(CardManager.Instance.SelectedDeck.ID);
			// Leaves the toggle group's button states matching the deck being shown.
			_DeckToggleGroup.ResetStates();
			SetDeckName(CardManager.Instance.GetDeckById(_currentDeck).Name);

			// Rebinds the tower and ability slots to the selected deck when Init has created them.
			if (_deckTowers != null && _deckTowers.Count > 0 && _deckTowers[0] != null)
			{
				_deckTowers[0].Init(0, CardManager.Instance.GetEquippedArenaTower(), OnEquipTowerCard, GameplayCommon.CardTypes.TOWER);
			}
			
			if (_deckAbilities != null && _deckAbilities.Count > 0 && _deckAbilities[0] != null)
			{
				_deckAbilities[0].Init(0, CardManager.Instance.GetEquippedAbilityCard(), OnEquipAbilityCard, GameplayCommon.CardTypes.SPECIAL);
			}

			// With fewer than eight card slots, the slot count may change, so everything is
			// rebuilt through Init.
			if (_deckCards.Count < MAX_CARDS_IN_DECK) // this means there are locked cards
			{
				// re-init, but reset the gameobjects first
				_init = false;
				Init(_deckConfig, _tabListener);
				return;
			}

			// With a full set of slots, the existing slots are rebound in place by index.
			List<UserCard> cards = CardManager.Instance.GetEquippedCards();
			for (int i = 0; i < _deckCards.Count; ++i)
			{
				if (i < cards.Count)
				{
					_deckCards[i].Init(cards[i], this);
				}
			}
			UpdateCardCost();
		}
		
		/// <summary>
		/// Averages Model.Cost over the cards that have a model and rounds it to one decimal; costs
		/// 3, 4 and 4 give 11 / 3 = 3.67, shown as 3.7.
		/// </summary>
		private void UpdateCardCost()
		{
			int count = 0;
			int cost = 0;
			for (int i = 0; i < _deckCards.Count; ++i)
			{
				if (_deckCards[i].Card != null && _deckCards[i].Card.Model != null)
				{
					count++;
					cost += _deckCards[i].Card.Model.Cost;
				}
			}
			
			if (_DeckCostText != null)
			{
				decimal costDecimal = (decimal)((float)cost / (float)count);
				costDecimal = decimal.Round(costDecimal, 1);
				// The localized format receives the currency sprite tag as {0} and the average as
				// {1}.
				_DeckCostText.text = string.Format(LocalizationManager.Instance.Localize("ID_CARD_MANAGEMENT_AVERAGECOST"), "<sprite=\"currency\" index=3>", costDecimal.ToString());
			}
		}
		
		private void ToggleCardsWiggle(bool enabled)
		{
			for (int i = 0; i < _deckCards.Count; ++i)
			{
				if (_deckCards[i] != null)
				{
					_deckCards[i].ToggleWiggle(enabled);
				}
			}
		}
		
		/// <summary>
		/// Leaves _cardToSwitch in place so the next OnStartEquip can reuse it.
		/// </summary>
		public void CancelEquipping()
		{
			if (_equipping == false)
			{
				return;
			}
			
			ToggleCardsWiggle(false);
			
			if (_CardSwapGroup != null)
			{
				_CardSwapGroup.SetActive(false);
			}
			
			_equipping = false;
		}
		
		//
		// UI Button Callbacks
		//
		
		public void OnInputAreaClicked()
		{
			// -1 with a null card signals a click outside any slot.
			if (_deckConfig != null && _deckConfig.OnCardEquipped != null)
			{
				_deckConfig.OnCardEquipped(-1, null);
			}
		}

		/// <summary>
		/// Asks for confirmation first. On OK it shows a loading view, requests a training match
		/// with the equipped towers and cards, hides the loading view on any reply, and on success
		/// loads the battle with the Loadout screen as the return screen.
		/// </summary>
		public void OnClickTraining() // go to a training battle
		{
			Alert.Show(new Alert.Config() { Title = LocalizationProvider.Localize("ID_TRAINING_HEADER"), Message = LocalizationProvider.Localize("ID_TRAINING_WARNING"), UILayer = UILayer.POPUP, ButtonInfo = new List<string>() { "OK" }, WindowActions = new List<Action> { () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER);
				
				ClientManager.Instance.HailPVPService.SendTrainingMatchRequest(
					(err, response) => 
					{
						WindowsManager.HideLoading(LoadingViewType.SERVER);
	
						if (err != null)
						{
							return;
						}
	
						HailMenuMode gameMode = GameModeManager.Instance.GameModeObject.GetComponent<HailMenuMode>();
						gameMode.LoadIntoHailGameMode(response, MainHubController.HubScreens.Loadout);
					}, CardManager.Instance.GetEquippedTowers(), CardManager.Instance.GetEquippedCards());
			}} });
		}
		
		public void PlayChangeDeckAnim()
		{
			for (int i = 0; i < _deckCards.Count; ++i)
			{
				CanvasGroup cg = _deckCards[i].GetComponent<CanvasGroup>();
				if (cg != null)
				{
					// Cancels any fade still running so that repeated deck changes restart from
					// transparent.
					LeanTween.cancel(cg.gameObject);
					cg.alpha = 0.0f;
					// The delay follows the column, so both rows fade in together with the bottom
					// row one step behind: i = 0 gives 0, i = 3 gives 0.3, i = 4 gives 0.1 and i =
					// 7 gives 0.4.
					float delay = i < MAX_CARDS_IN_ROW ? i * 0.1f : (i - MAX_CARDS_IN_ROW) * 0.1f + 0.1f;
					LeanTween.alphaCanvas(cg, 1.0f, 0.1f).setDelay(delay);
				}
			}
		}

		/// <summary>
		/// Also passed to the rename popup as its callback. An empty name falls back to a 1-based
		/// label, so deck 0 shows as "Deck 1".
		/// </summary>
		private void SetDeckName(string name)
		{
			if (_DeckNameText != null)
			{
				if (string.IsNullOrEmpty(name))
				{
					name = string.Format(LocalizationProvider.Localize("Deck {0}"), _currentDeck + 1);
				}
				_DeckNameText.text = name;
			}
		}

		public void OnClickChangeDeckName() // callback for the pencil icon
		{
			string currentName = CardManager.Instance.GetDeckById(_currentDeck).Name;
			if (string.IsNullOrEmpty(currentName))
			{
				currentName = string.Format(LocalizationProvider.Localize("Deck {0}"), _currentDeck + 1);
			}
			DeckEditNamePopupController deckPopup = WindowsManager.Open<DeckEditNamePopupController>("Hail/3.0_DeckManagement/3.0.4_NameDeck");
			deckPopup.Init(_currentDeck, currentName, SetDeckName);
		}
		
		
		#region IButtonBaseToggleGroupDelegate
		
		/// <summary>
		/// Deck switching is refused while a swap is pending.
		/// </summary>
		public bool ValidateSelection(int index, ButtonBaseController button)
		{
			return _equipping == false;
		}

		public void OnButtonSelected(int index, ButtonBaseController button)
		{
			if (CardManager.Instance.SelectedDeck.ID == index)
			{
				return;
			}
			
			if (_deckConfig != null && _deckConfig.OnActiveDeckChange != null)
			{
				_deckConfig.OnActiveDeckChange(index);
			}
		}
		
		#endregion
		
		#region ISlotEventListener
		
		public void OnStartEquip(UserCard cardToEquip)
		{
			// Rebuilds the swap slot only once, then rebinds it to each new card. Equip mode
			// starts only when _CardSwapGroup is assigned.
			transform.SetAsLastSibling();
			if (_cardToSwitch == null)
			{
				LoadoutSlotController card = UIPrefabsManager.Load<LoadoutSlotController>("Hail/Cards/CharacterCardSlot", false, false);
				_cardToSwitch = card;
				card.gameObject.AddComponent<CanvasGroup>();
				ParentToSwapContainer(_CardToSwapContainer, card.GetComponent<RectTransform>());
			}
			
			if (_CardSwapGroup != null)
			{
				_equipping = true;
				ToggleCardsWiggle(true);
				_cardToSwitch.Init(cardToEquip, this);
				_CardSwapGroup.SetActive(true);
			}
		}
		
		/// <summary>
		/// Shows an invisible loading view to block input during the swap animation.
		/// </summary>
		private void EquipCard(int slotIndex, UserCard cardEquipped)
		{
			LoadoutSlotController slot = _deckCards[slotIndex];
			WindowsManager.ShowLoading(LoadingViewType.INVISIBLE);
			ToggleCardsWiggle(false);
			SwapUtility.SwapAnimated(transform, _deckCards[slotIndex], _cardToSwitch, _SwapAnimDuration, () =>
			{
				// Swaps the two slot objects, so the deck now holds the incoming slot and
				// _cardToSwitch holds the outgoing one.
				_deckCards[slotIndex] = _cardToSwitch;
				_cardToSwitch = slot;
				// wait one frame so that the card action callbacks are executed
				StartCoroutine(RefreshEquipNextFrame(slotIndex, cardEquipped));
			}, _SwapTweenType);
		}

		public IEnumerator RefreshEquipNextFrame(int slotIndex, UserCard cardEquipped)
		{
			// The wait lets the card action callbacks run before the equip is reported.
			yield return new WaitForEndOfFrame();
			if (_deckConfig != null && _deckConfig.OnCardEquipped != null)
			{
				_deckConfig.OnCardEquipped(slotIndex, cardEquipped);
			}
			
			_CardSwapGroup.SetActive(false);
			_equipping = false;
			WindowsManager.HideLoading(LoadingViewType.INVISIBLE);
		}

		/// <summary>
		/// Clicks on the swap card itself are ignored. Otherwise the clicked slot is matched to a
		/// deck slot by card ID, falling back to slot 0 when nothing matches.
		/// </summary>
		public void OnClickSlot(LoadoutSlotController slot)
		{
			if (slot == null)
			{
				return;
			}
			
			// forward input event to parent
			if (_equipping == false)
			{
				_tabListener.OnClickSlot(slot);
			}
			else
			{
				if (slot == _cardToSwitch)
				{
					return;
				}

				int index = 0;
				for (int i = 0; i < _deckCards.Count; ++i)
				{
					if (slot.Card.ID.Equals(_deckCards[i].Card.ID))
					{
						index = i;
						break;
					}
				}
				EquipCard(index, _cardToSwitch.Card);
			}
		}

		// callback when a tower card is equipped
		private void OnEquipTowerCard(int slot, UserCard card)
		{
			// Saves the tower to the selected deck in CardManager, then rebinds the slot so it
			// shows the new card.
			CardManager.Instance.EquipArenaTowerInBothSlots(CardManager.Instance.SelectedDeck.ID, card.ID);
			_deckTowers[slot].Init(slot, card, OnEquipTowerCard, GameplayCommon.CardTypes.TOWER);
		}

		// callback when an ability card is equipped
		private void OnEquipAbilityCard(int slot, UserCard card)
		{
			// The ability is always written to ability index 0 of the selected deck.
			CardManager.Instance.EquipAbilityInDeck(CardManager.Instance.SelectedDeck.ID, 0, card.ID);
			_deckAbilities[slot].Init(slot, card, OnEquipAbilityCard, GameplayCommon.CardTypes.SPECIAL);
		}
		
		#endregion

		/// <summary>
		/// Hides the listed buttons while in FTE battles and shows them otherwise.
		/// </summary>
		public void ToggleFTEButtons(bool inFTE)
		{
			for (int i = 0; i < _HideInFTEButtons.Count; i++)
			{
				_HideInFTEButtons[i].SetActive(!inFTE);
			}
		}
	}
}
