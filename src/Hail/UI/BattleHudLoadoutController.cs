/*
 * Drives the battle HUD card tray. Once the owning player exists and is ready, it builds one slot
 * view per loadout tray card, a next-card view and an optional special card, then keeps the slots
 * in step with later loadout updates. Pointer input from the slots and from the input area goes
 * through selection helpers. These keep a list of selected slots, fire the selection-change
 * callback, and hand placement, drag and release to the spawn controller. On release, the spawn
 * controller's answer either empties the slot or reselects it and restarts placement. A queue
 * feeds the next-card view one entry per finished cooldown, and a RESET_LOADOUT AI event clears
 * all selection.
 */
using System.Collections;
using System.Collections.Generic;
using BELNEZA.FTE;
using BELNEZA.Simulation;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hail.UI
{
    // Controls the cards and logic for switching cards
    public class BattleHudLoadoutController : MonoBehaviour, BattleHudLoadoutSlot.IBattleHudLoadoutSlotListener, InputLayerController.IInputLayerListener, IAIEventListener
    {
        /// <summary>
        /// A queued entry for the next-card view: the card to show and the cooldown to run before
        /// it turns active.
        /// </summary>
        public class NextCardConfig {
            public CardData Card;
            public float CooldownTime;
        }

        [SerializeField] private Transform _NextCardContainer;
        [SerializeField] private Transform _CardsContainer;
        [SerializeField] InputLayerController _InputArea;
        [SerializeField] private BattleHudLoadoutAbilitySlot _SpecialCard;

        private BattleHudLoadoutNextSlot _nextCard;
        private int _traySize;
        private BattleHudSpawnController _spawnController;
        private BattleHudLoadoutSlot _currentlySelectedSlot;
        private readonly List<BattleHudLoadoutSlot> _trayCards = new List<BattleHudLoadoutSlot>();
        private readonly List<BattleHudLoadoutSlot> _selectedSlots = new List<BattleHudLoadoutSlot>();
        private HailPlayer _player;
        private HailGame.PlayerTags _owner;
        private System.Action _onCardSelectionChange;
        private bool _init = false;

        /// <summary>
        /// Local copy of the loadout tray with room for eight cards. A null entry marks a slot
        /// whose card was spent through ProcessSlotResponse.
        /// </summary>
        private CardData[] _playerTray = new CardData[8];
        /// <summary>
        /// True from a slot's begin-drag until its end-drag. While it is set, OnPointerUp skips its
        /// release handling, so a drag release is handled only by OnSlotEndDrag.
        /// </summary>
        private bool _cardBeingDragged = false;

        private bool _userInput = true;
        private Queue<NextCardConfig> _nextCardQueue = new Queue<NextCardConfig>();

        /// <summary>
        /// Sum of the selected cards' costs, or -1 when nothing is selected. For example, two
        /// selected cards costing 3 and 4 give 7.
        /// </summary>
        public int CurrentManaCost { get { return GetSelectedManaCost(); } }
        public List<BattleHudLoadoutSlot> TrayCards { get { return _trayCards; } }
        public BattleHudLoadoutNextSlot NextCard { get { return _nextCard; } }
        public BattleHudLoadoutAbilitySlot AbilityCard { get { return _SpecialCard; } }

        /// <summary>
        /// Registering while enabled routes pointer events on the input area to OnPointerDown,
        /// OnPointerUp and OnBeginDrag.
        /// </summary>
        private void OnEnable()
        {
            if (_InputArea != null)
            {
                _InputArea.AddListener(this);
            }
        }

        private void OnDisable()
        {
            if (_InputArea != null)
            {
                _InputArea.RemoveListener(this);
            }
        }

        /// <summary>
        /// Setup is deferred: the coroutine waits for the player, and initComplete runs only after
        /// the slots exist. Callers should not rely on TrayCards, NextCard or _player before then.
        /// </summary>
        public void Init(HailGame.PlayerTags owner, BattleHudSpawnController spawnController, 
            int traySize, System.Action onCardSelectionChange, System.Action initComplete, bool userInput = true)
        {
            _owner = owner;
            _onCardSelectionChange = onCardSelectionChange;
            _spawnController = spawnController;
            _userInput = userInput;
            StartCoroutine(WaitForLoadoutManager(initComplete));
            // Registration lets RESET_LOADOUT clear the selection; OnDestroy undoes it.
            AIEventManager.Instance.RegisterForAllEvents(this);
        }

        private void OnDestroy()
        {
            if (AIEventManager.Instance != null)
            {
                AIEventManager.Instance.UnRegisterForAllEvents(this);
            }
        }

        /// <summary>
        /// Builds one slot per tray card from the prefab and parents it under the cards container
        /// with its index. It also fills _playerTray at the same index.
        /// </summary>
        private void InternalInit(System.Action initComplete)
        {
            _trayCards.Clear();
            CardData[] trayCards = _player.Loadout.Tray;

            for (int i = 0; i < trayCards.Length; i++)
            {
                var slot = UIPrefabsManager.Load<BattleHudLoadoutSlot>("Hail/Cards/LoadoutSlot");
                var fteComponent = slot.GetComponent<FtueComponent>();

                if (fteComponent != null)
                {
                    // Combines the prefab's FTUE id with the slot index so each slot gets its own
                    // id.
                    fteComponent.SetId(fteComponent.Id + i);
                }

                slot.transform.SetParent(_CardsContainer, false);
                slot.Init(trayCards[i], this, transform, i);
                slot.Interactable = _userInput;
                
                // With userInput false, the slots are still shown but cannot be interacted with.
                if(!_userInput )
                {
                    slot.DisableInputFunctionality();
                }

                _trayCards.Add(slot);
                _playerTray[i] = trayCards[i];
            }

            var nextCard = UIPrefabsManager.Load<BattleHudLoadoutNextSlot>("Hail/Cards/LoadoutNextSlot");
            _nextCard = nextCard;
            nextCard.transform.SetParent(_NextCardContainer, false);
            // A zero cooldown activates the next-card view at once and calls UpdateNextCard, which
            // starts draining anything already queued.
            nextCard.Init(_player.Loadout.NextCard, 0f, UpdateNextCard);

            if (_SpecialCard != null)
            {
                if (_player.Loadout.SpecialCard != null)
                {
                    // The special card's cooldown comes from its own model. Without a special card
                    // in the loadout, the view is hidden.
                    _SpecialCard.Init(_player.Loadout.SpecialCard, _player.Loadout.SpecialCard.Model.Cooldown, null, _owner);
                }
                else
                {
                    _SpecialCard.gameObject.SetActive(false);
                }
            }

            if (initComplete != null)
            {
                initComplete();
            }

            // _init is set only after initComplete has run, so OnLoadoutUpdate calls made from
            // inside initComplete are ignored.
            _init = true;
        }

        /// <summary>
        /// Polls once per frame: first until a player with the owner tag exists, then until that
        /// player reports Ready.
        /// </summary>
        private IEnumerator WaitForLoadoutManager(System.Action initComplete)
        {
            while (HailGame.Instance.GetPlayerByTag(_owner) == null)
            {
                yield return null;
            }
            _player = HailGame.Instance.GetPlayerByTag(_owner);

            while (!_player.Ready)
            {
                yield return null;
            }

            InternalInit(initComplete);
        }

        public void PlayIntro()
        {
            StartCoroutine(PlayIntroRoutine());
        }

        /// <summary>
        /// Starts each slot's intro 0.2 s after the previous one; with four slots they start at 0,
        /// 0.2, 0.4 and 0.6 s.
        /// </summary>
        private IEnumerator PlayIntroRoutine()
        {
            for (int i = 0; i < _trayCards.Count; i++)
            {
                _trayCards[i].PlayIntro();
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Copies the loadout tray into _playerTray, then compares slot by slot. A null card
        /// empties the slot. A different card ID deselects the slot, which also hides the drop
        /// zone, before swapping the card. A matching ID leaves the slot and its selection
        /// untouched.
        /// </summary>
        private void UpdateCardsInTray()
        {
            if (_player == null || _player.Loadout == null)
            {
                return;
            }

            var playerCards = _player.Loadout.Tray;

            for (int i = 0; i < playerCards.Length; ++i)
            {
                if (i < _playerTray.Length)
                {
                    _playerTray[i] = playerCards[i];
                }
            }

            // Bounded by both the local tray size and the number of slot views.
            for (int i = 0; i < _playerTray.Length; i++)
            {
                if (i >= _trayCards.Count)
                {
                    break;
                }

                if (_playerTray[i] == null)
                {
                    _trayCards[i].ChangeCard( null ); 
                }
                else if (_trayCards[i].cardData == null || !_trayCards[i].cardData.GetID().Equals(_playerTray[i].GetID()))
                {
                    if (IsSlotSelected(_trayCards[i]))
                    {
                        DeselectSlot(_trayCards[i]);
                    }

                    _trayCards[i].ChangeCard( _playerTray[i] ); 
                }
            }
        }

        /// <summary>
        /// Shows the next queued card only when the view has finished its cooldown and the queue is
        /// not empty. Passing itself as the completion callback makes each finished cooldown pull
        /// the following entry, a chain that stops once the queue is empty.
        /// </summary>
        private void UpdateNextCard()
        {
            if (_player == null || _player.Loadout == null)
            {
                return;
            }

            if (_nextCard == null || (_nextCard != null && !_nextCard.Ready) || _nextCardQueue.Count <= 0)
            {
                return;
            }

            var queueObj = _nextCardQueue.Dequeue();
            _nextCard.Init(queueObj.Card, queueObj.CooldownTime, UpdateNextCard); 
        }

        public void AddNextCardToQueue(CardData card, float cooldownSeconds)
        {
            // Only the head of the queue is compared. With queue [A], adding A is ignored. With
            // queue [A, B], adding B is still enqueued. A card matching the one already dequeued
            // and on display is also enqueued.
            if (_nextCardQueue.Count <= 0 || !_nextCardQueue.Peek().Card.Model.ID.Equals(card.Model.ID))
            {
                _nextCardQueue.Enqueue(new NextCardConfig() { Card = card, CooldownTime = cooldownSeconds }); 
                UpdateNextCard();
            }
        }

        public void OnLoadoutUpdate()
        {
            if (!_init)
            {
                return;
            }

            UpdateCardsInTray();
        }

        public void OnManaUpdate(float mana)
        {
            foreach (BattleHudLoadoutSlot card in _trayCards)
            {
                card.StateUpdate(mana);
            }
        }

        /// <summary>
        /// A click leaves this slot as the only selection. Tap-to-use cards stop after being
        /// selected. Other cards start non-drag placement at the zero position.
        /// </summary>
        public void OnSlotClicked(BattleHudLoadoutSlot slot, PointerEventData eventData)
        {
            DeselectOtherSlots(slot);
            SelectSlot(slot);

            if (slot == null || !IsSlotSelected(slot))
            {
                return;
            }

            if (slot.TapToUse)
            {
                return;
            }

            _cardBeingDragged = false;
            if( _spawnController != null )
            {
                _spawnController.StartUnitPlacement(slot.cardData, slot.slotIndex, false, Vector3.zero);
            }
        }

        /// <summary>
        /// Other selections are cleared only when no drag is already in progress.
        /// </summary>
        public void OnSlotBeginDrag(BattleHudLoadoutSlot slot, PointerEventData eventData)
        {
            if (!_cardBeingDragged)
            {
                DeselectOtherSlots(slot);
            }

            SelectSlot(slot);

            if (slot == null || !IsSlotSelected(slot))
            {
                return;
            }

            _cardBeingDragged = true;
            if (_spawnController != null)
            {
                _spawnController.StartUnitPlacement(slot.cardData, slot.slotIndex, true, eventData.position);
            }
        }

        public void OnSlotDrag(BattleHudLoadoutSlot slot, PointerEventData eventData)
        {
            if (_spawnController != null)
            {
                _spawnController.UpdateUnitPosition(slot.cardData.GetID(), eventData.position);
            }
        }

        /// <summary>
        /// An end-drag for a slot that is not selected is ignored.
        /// </summary>
        public void OnSlotEndDrag(BattleHudLoadoutSlot slot, PointerEventData eventData)
        {
            if (slot != null && !IsSlotSelected(slot))
            {
                return;
            }

            _cardBeingDragged = false;

            ProcessSlotResponse(slot, eventData.position);
        }

        public void OnSlotDeselected(BattleHudLoadoutSlot slot)
        {
            DeselectSlot(slot);
        }

        public bool IsSlotSelected(BattleHudLoadoutSlot slot)
        {
            if (slot != null)
            {
                return _selectedSlots.Contains(slot);
            }

            return false;
        }

        /// <summary>
        /// Adds the slot only once and resets its pending-response flag on that add. The
        /// selection-change callback fires even when the slot was already selected.
        /// </summary>
        void SelectSlot(BattleHudLoadoutSlot slot)
        {
            if (!_selectedSlots.Contains(slot))
            {
                slot.WaitingForResponse = false;
                _selectedSlots.Add(slot);
            }

            if (_onCardSelectionChange != null)
            {
                _onCardSelectionChange();
            }
        }

        /// <summary>
        /// Hides the drop zone before deselecting, so a cancelled card leaves no placement marker.
        /// </summary>
        void DeselectSlot(BattleHudLoadoutSlot slot)
        {
            if (_spawnController != null)
            {
                _spawnController.HideDropZone();
            }

            slot.DeselectSlot();
            _selectedSlots.Remove(slot);

            if (_onCardSelectionChange != null)
            {
                _onCardSelectionChange();
            }
        }


        /// <summary>
        /// Iterates backwards so RemoveAt never shifts entries that have not been visited yet.
        /// </summary>
        void DeselectOtherSlots(BattleHudLoadoutSlot slot)
        {
            for (int i = _selectedSlots.Count - 1; i >= 0; --i)
            {
                if (_selectedSlots[i] != slot)
                {
                    _selectedSlots[i].DeselectSlot();
                    _selectedSlots.RemoveAt(i);
                }
            }

            if (_onCardSelectionChange != null)
            {
                _onCardSelectionChange();
            }
        }


        /// <summary>
        /// Besides the selected list, cancels every placement and resets every tray slot, including
        /// slots that were not in the list.
        /// </summary>
        void DeselectAllSlots()
        {
            for (int i = _selectedSlots.Count - 1; i >= 0; --i)
            {
                _selectedSlots[i].DeselectSlot();
                _selectedSlots.RemoveAt(i);
            }

            if (_spawnController != null)
            {
                _spawnController.CancelAllPlacement();
            }

            for(int i = 0; i < _trayCards.Count; ++i)
            {
                if( _trayCards[i] != null )
                {
                    _trayCards[i].WaitingForResponse = false;
                    _trayCards[i].DeselectSlot();
                }
            }

            if (_onCardSelectionChange != null)
            {
                _onCardSelectionChange();
            }
        }

        int GetSelectedManaCost()
        {
            if (_selectedSlots != null && _selectedSlots.Count > 0)
            {
                int totalCost = 0;

                for (int i = 0; i < _selectedSlots.Count; ++i)
                {
                    if (_selectedSlots[i] != null && _selectedSlots[i].cardData != null)
                    {
                        totalCost += _selectedSlots[i].cardData.Model.Cost;
                    }
                }
                return totalCost;
            }

            return -1;
        }

        /// <summary>
        /// WaitingForResponse blocks a second release of the same slot until the spawn controller's
        /// callback runs. On a spawn, the slot is emptied. Otherwise the slot is reselected and
        /// non-drag placement restarts.
        /// </summary>
        void ProcessSlotResponse(BattleHudLoadoutSlot slot, Vector2 position)
        {
            if( slot.WaitingForResponse )
            {
                return;
            }

            slot.WaitingForResponse = true;
            _spawnController.ProcessClick(slot.cardData.GetID(), position, (bool spawned) =>
            {
                slot.WaitingForResponse = false;
                DeselectSlot(slot);
                if (spawned)
                {
                    _playerTray[slot.slotIndex] = null;
                    slot.ChangeCard( null ); 
                }
                else
                {
                    SelectSlot(slot);
                    if (slot == null || !IsSlotSelected(slot))
                    {
                        return;
                    }

                    _spawnController.StartUnitPlacement(slot.cardData, slot.slotIndex, false, Vector3.zero);
                }
            });
        }

        /// <summary>
        /// A press on the input area keeps only the first selected slot. It then restarts drag
        /// placement at the pointer, unless that slot is still waiting for a spawn response.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_selectedSlots.Count > 0)
            {
                DeselectOtherSlots(_selectedSlots[0]);
                SelectSlot(_selectedSlots[0]);

                if (_selectedSlots[0] == null ||  !IsSlotSelected(_selectedSlots[0]))
                {
                    return;
                }

                if (_selectedSlots[0] != null && _selectedSlots[0].WaitingForResponse)
                {
                    return;
                }

                if (_spawnController != null)
                {
                    _spawnController.StartUnitPlacement(_selectedSlots[0].cardData, _selectedSlots[0].slotIndex, true, eventData.position);
                }
            }
        }

        /// <summary>
        /// With nothing selected, the press is passed on as a click with no card ID and no
        /// callback. With a selection and no drag in progress, the first selected slot is released
        /// at the pointer.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if(_selectedSlots.Count <= 0 || _selectedSlots.Count <= 0 )
            {
                if (_spawnController != null)
                {
                    _spawnController.ProcessClick( null, eventData.position, null);
                }
            }
            else if (!_cardBeingDragged)
            {
                var slot = _selectedSlots[0];
                ProcessSlotResponse(slot, eventData.position);
            }
        }

        /// <summary>
        /// Redirects a drag that starts on the input area to the first selected slot. Setting
        /// pointerDrag makes the event system send the following drag events to that slot's object.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_selectedSlots.Count > 0)
            {
                eventData.selectedObject = _selectedSlots[0].gameObject;
                eventData.pointerDrag = _selectedSlots[0].gameObject;
                ExecuteEvents.Execute(_selectedSlots[0].gameObject, eventData, ExecuteEvents.beginDragHandler);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {

        }

        /// <summary>
        /// RESET_LOADOUT clears all selection and the drag flag; every other event type is ignored.
        /// </summary>
        public void OnAIEvent(AIEvent e)
        {
            if (e == null)
            {
                return;
            }

            switch (e.EventType)
            {
                case AIEvent.AIEventTypes.RESET_LOADOUT:
                    DeselectAllSlots();
                    _cardBeingDragged = false;
                    break;
                default:
                    return;
            }
        }

        #region Debug Functionality

        /// <summary>
        /// Re-initialises a slot view directly, without updating _playerTray.
        /// </summary>
        public void DebugSetCardSlot(int index, CardData data)
        {
            _trayCards[index].Init(data, this, transform, index);
        }

        public void DebugSetNextCard(CardData data)
        {
            _nextCard.Init(data, 0f);
        }

        #endregion
    }
}
