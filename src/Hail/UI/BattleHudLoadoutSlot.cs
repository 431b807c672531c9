/*
 * Drives one card slot in the battle HUD loadout: it loads a card view, swaps cards in and out
 * with animations, and each update compares the supplied mana to the card's cost to make the card
 * active or inactive and play ready and wiggle clips. Pointer and drag events are reported to the
 * IBattleHudLoadoutSlotListener, which owns selection; a selected slot's card can be dragged onto
 * the drag layer and fades as it rises. Init must run first, because the card view load it starts
 * is what SetCard relies on.
 */
using System.Collections;
using System.Collections.Generic;
using Hail.UI;
using BELNEZA.Keystone;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Hail.UI {
  public class BattleHudLoadoutSlot : MonoBehaviour, 
    IPointerDownHandler, 
    IPointerUpHandler, 
    IPointerEnterHandler, 
    IPointerExitHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler {

    #region [ Member Variables ]

    [SerializeField] private Transform _CardContainer;

    [SerializeField] private Animation _StateAnimation;
    [SerializeField] private Animation _SlotAnimation;

    [SerializeField] private Image _CooldownImage;

    private int _slotIndex = -1;
    private UICharacterCardView _characterCard;
    private UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();
    internal bool Interactable = true;

    /// <summary>
    /// Largest rise of mana between two StateUpdate calls that is taken as is; larger rises are
    /// eased.
    /// </summary>
    private const float MAX_DELTA = 0.1f;
    private CardData _cardData;
    private float _lastMana;

    private bool _dragging;
    private bool _pointerIn;
    /// <summary>
    /// While set, StateUpdate keeps the card hidden, DeselectSlot does nothing and drag events are
    /// ignored.
    /// </summary>
    public bool WaitingForResponse;

    /// <summary>
    /// State from the previous StateUpdate, so the ready clip plays only when the state turns
    /// ACTIVE.
    /// </summary>
    private UICharacterCardView.State _lastState;

    private bool _tapToUse;

    /// <summary>
    /// Last clip requested on each Animation; PlaySlotAnim and PlayStateAnim ignore a request equal
    /// to these.
    /// </summary>
    private SlotAnim _currentSlotAnim = SlotAnim.Idle;
    private StateAnim _currentStateAnim = StateAnim.None;

    /// <summary>
    /// Captured in Start and restored by ResetDragState after a drag has moved the card onto the
    /// drag layer.
    /// </summary>
    private Vector3 _originPos = Vector3.zero;
    private CanvasGroup _canvasGroup;

    private Transform _dragLayer;
    private IBattleHudLoadoutSlotListener _slotListener;

    private string CLIP_BTN_IDLE = "BtnLoadoutSlotIdle";
    private string CLIP_BTN_DOWN = "BtnLoadoutSlotDown";
    private string CLIP_BTN_SELECT = "BtnLoadoutSlotSelected";
    private string CLIP_BTN_SELECT_TRANSITION = "BtnLoadoutSlotSelectedTransition";
    private string CLIP_BTN_SWAP_OUT = "BtnLoadoutSlotSwapOut";
    private string CLIP_BTN_SWAP_IN = "BtnLoadoutSlotSwapIn";
    private string CLIP_BTN_ACTIVE = "BtnLoadoutSlotActive";              // Full animation active
    private string CLIP_BTN_WIGGLE = "CardStateWiggle";

    #endregion

    public enum SlotAnim {
      Idle,
      Ready,
      Wiggle
    }

    public enum StateAnim {
      None = -1,
      Idle,
      Down,
      Selected,
      SwapOut,
      SwapIn,
      SelectTransition
    }

    #region [ Properties ]

    public CardData cardData {
      get { return _cardData; }
    }

    public int slotIndex {
      get { return _slotIndex; }
    }

    /// <summary>
    /// With no listener the slot is never selected.
    /// </summary>
    private bool Selected {
      get {
        if (_slotListener != null) {
          return _slotListener.IsSlotSelected(this);
        } else {
          return false;
        }
      }
    }

    public bool TapToUse {
      get { return _tapToUse; }
    }

    #endregion

    #region [ Initialization ]

    public void Init(CardData data, IBattleHudLoadoutSlotListener slotListener, Transform dragLayer, int slotIndex = -1, bool tapToUse = false) {
      _dragLayer = dragLayer;
      _cardData = data;
      _slotListener = slotListener;
      _slotIndex = slotIndex;
      _tapToUse = tapToUse;

      // The coroutine runs at once up to its first yield, loading the view and playing Idle; its
      // later steps run a frame on, after _canvasGroup below is set, so the alpha = 0 step finds
      // the group.
      StartCoroutine(InternalInit());
      _canvasGroup = _StateAnimation.GetComponent<CanvasGroup>();
      if (_canvasGroup == null) {
        _canvasGroup = _StateAnimation.gameObject.AddComponent<CanvasGroup>();
      }
    }

    public void DisableInputFunctionality() {
      GetComponent<Graphic>().raycastTarget = false;
    }

    /// <summary>
    /// Loads the card view once and stretches it over _CardContainer; a frame later it applies the
    /// config and hides the slot until PlayIntro sets alpha back to 1.
    /// </summary>
    private IEnumerator InternalInit() {
      if (_characterCard == null) {
        _characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/CharacterCard");
        ExpandToParent(_CardContainer.transform, _characterCard.GetComponent<RectTransform>());
      }

      PlayStateAnim(StateAnim.Idle);
      yield return null;

      SetCard();
      if (_canvasGroup != null) {
        _canvasGroup.alpha = 0;
      }
    }

    public void Start() {
      _originPos = _StateAnimation.transform.localPosition;
    }

    /// <summary>
    /// Input stays blocked for the whole swap-in clip; the callback re-enables it and returns to
    /// Idle.
    /// </summary>
    public void PlayIntro() {
      if (_canvasGroup != null) {
        _canvasGroup.alpha = 1;
      }
      Interactable = false;
      PlayStateAnim(StateAnim.SwapIn, false, () => {
        Interactable = true;
        PlayStateAnim(StateAnim.Idle);
      });
    }

    private void SetCard() {
      UpdateConfigForData();
      _characterCard.SetConfig(_cardConfig);
    }

    /// <summary>
    /// isEmpty is read before _cardData is overwritten, so it tells whether the slot was empty. A
    /// null card stops the slot clip, blocks input and hides the slot. From empty, the new card
    /// shows at once and plays SwapIn with Idle queued; replacing a card plays SwapOut first and
    /// swaps the view only in its callback, so the old card stays visible until it has left.
    /// </summary>
    public void ChangeCard(CardData data) {
      bool isEmpty = _cardData == null;
      this._cardData = data;

      if (data == null) {
        _SlotAnimation.Stop();
        this.Interactable = false;

        if (_canvasGroup != null) {
          _canvasGroup.alpha = 0;
        }
      } else {
        this.Interactable = true;
        if (isEmpty) {
          ResetDragState();
          SetCard();
          PlayStateAnim(StateAnim.SwapIn);
          PlayStateAnim(StateAnim.Idle, true);
        } else {
          _StateAnimation.Stop();
          ResetDragState();
          PlayStateAnim(StateAnim.SwapOut, false, () => {
            SetCard();
            PlayStateAnim(StateAnim.SwapIn);
            PlayStateAnim(StateAnim.Idle, true);
          });
        }
      }
    }

    private void ExpandToParent(Transform parent, RectTransform childRt) {
      childRt.transform.SetParent(parent, false);
      childRt.anchorMin = Vector2.zero;
      childRt.anchorMax = Vector2.one;
      childRt.sizeDelta = Vector2.zero;
      childRt.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// A null card gives the placeholder icon, cost -1 and rarity 0, and the cost badge is hidden
    /// since ShowCost needs cost &gt;= 0. Every card starts INACTIVE.
    /// </summary>
    private void UpdateConfigForData() {

      var tempConfig = new UICharacterCardView.CharConfig();
      tempConfig.SpritePath = (cardData != null) ? cardData.GetIcon() : "icon_card_unreleased";
      tempConfig.Cost = (cardData != null) ? cardData.Model.Cost : -1;
      tempConfig.ShowCost = tempConfig.Cost >= 0;
      tempConfig.State = UICharacterCardView.State.INACTIVE;
      tempConfig.Rarity = (cardData != null) ? cardData.Model.Rarity : 0;
      tempConfig.SmallText = string.Empty;
      tempConfig.MainText = string.Empty;
      tempConfig.ShowLabel = false;

      _cardConfig = tempConfig;
    }

    #endregion

    #region [ User Interaction ]

    /// <summary>
    /// Rises above MAX_DELTA are eased: from a last value of 2.0 a reading of 3.0 becomes 2.25,
    /// then 2.4375 on the next call with the same reading, while drops apply at once. Reaching the
    /// cost sets ACTIVE and Interactable; this method never sets Interactable to false.
    /// </summary>
    public void StateUpdate(float mana) {
      if (cardData == null || cardData.Model == null) return;

      int minCost = cardData.Model.Cost;

      if (mana - _lastMana > MAX_DELTA) {
        // Animate towards correct values
        mana = (mana - _lastMana) * 0.25f + _lastMana;
      }

      _lastMana = mana;

      if (minCost <= mana) {
        Interactable = true;

        _cardConfig.State = UICharacterCardView.State.ACTIVE;
        if (_cardConfig.State != _lastState) {
          PlayReadyAnimation();
        }

        UpdateWiggle(mana);
      } else {
        _cardConfig.State = UICharacterCardView.State.INACTIVE;
      }

      if (_CooldownImage != null && _CooldownImage.type == Image.Type.Filled) {
        // Remaining share of the cost: cost 4 with mana 1 gives 0.75, and at or above cost it is
        // 0.
        _CooldownImage.fillAmount = 1 - Mathf.Clamp(mana / minCost, 0, 1);
      }

      if (_characterCard != null) {
        _characterCard.SetState(_cardConfig.State);
      }

      // Handle response wait...
      if (WaitingForResponse) {
        if (_canvasGroup != null) {
          _canvasGroup.alpha = 0;
        }
      }

      _lastState = _cardConfig.State;
    }

    private void PlayReadyAnimation() {
      if (_SlotAnimation != null) {
        StartCoroutine(_SlotAnimation.PlayWithCallback(CLIP_BTN_ACTIVE, () => {
          _SlotAnimation.Play(CLIP_BTN_IDLE);
          _currentSlotAnim = SlotAnim.Idle;
        }));
      }
    }

    /// <summary>
    /// Starts the wiggle only from Idle when mana reaches the shared MAX_MANA and returns to idle
    /// only from Wiggle below it, so the clip is not restarted on every call.
    /// </summary>
    private void UpdateWiggle(float mana) {
      if (_SlotAnimation == null)
        return;

      if (mana >= BattleHudManaBarController.MAX_MANA && _currentSlotAnim == SlotAnim.Idle) {
        _SlotAnimation.Play(CLIP_BTN_WIGGLE);
        _currentSlotAnim = SlotAnim.Wiggle;
      } else if (mana < BattleHudManaBarController.MAX_MANA && _currentSlotAnim == SlotAnim.Wiggle) {
        _SlotAnimation.Play(CLIP_BTN_IDLE);
        _currentSlotAnim = SlotAnim.Idle;
      }
    }

    private void PlaySlotAnim(SlotAnim animToPlay, bool queued = false, System.Action callback = null) {
      if (animToPlay == _currentSlotAnim) return;

      string clipBtn = CLIP_BTN_IDLE;
      switch (animToPlay) {
        case SlotAnim.Idle:
          clipBtn = CLIP_BTN_IDLE;
          break;
        case SlotAnim.Ready:
          clipBtn = CLIP_BTN_DOWN;
          break;
        case SlotAnim.Wiggle:
          clipBtn = CLIP_BTN_SELECT;
          break;
        default:
          clipBtn = CLIP_BTN_IDLE;
          break;
      }
      PlayAnimationWithOptions(_SlotAnimation, clipBtn, queued, callback);
      _currentSlotAnim = animToPlay;
    }

    /// <summary>
    /// A request for the current clip is ignored, so calls repeated each frame do not restart it;
    /// with queued set the clip waits behind the playing one.
    /// </summary>
    private void PlayStateAnim(StateAnim animToPlay, bool queued = false, System.Action callback = null) {
      if (animToPlay == _currentStateAnim) return;

      string clipBtn = CLIP_BTN_IDLE;
      switch (animToPlay) {
        case StateAnim.Idle:
          clipBtn = CLIP_BTN_IDLE;
          break;
        case StateAnim.Down:
          clipBtn = CLIP_BTN_DOWN;
          break;
        case StateAnim.Selected:
          clipBtn = CLIP_BTN_SELECT;
          break;
        case StateAnim.SelectTransition:
          clipBtn = CLIP_BTN_SELECT_TRANSITION;
          break;
        case StateAnim.SwapOut:
          clipBtn = CLIP_BTN_SWAP_OUT;
          break;
        case StateAnim.SwapIn:
          clipBtn = CLIP_BTN_SWAP_IN;
          break;
        default:
          clipBtn = CLIP_BTN_IDLE;
          break;
      }
      PlayAnimationWithOptions(_StateAnimation, clipBtn, queued, callback);
      _currentStateAnim = animToPlay;
    }

    /// <summary>
    /// A callback takes priority: the clip runs through PlayWithCallback in a coroutine and queued
    /// is ignored. Otherwise it is queued only if something is playing. With no Animation the
    /// callback runs at once so follow-up steps such as SetCard still happen.
    /// </summary>
    private void PlayAnimationWithOptions(Animation animator, string animName, bool queued, System.Action callback) {
      if (animator == null) {
        if (callback != null) callback();
        return;
      }

      if (callback != null) {
        StartCoroutine(animator.PlayWithCallback(animName, () => callback()));
      } else if (animator.isPlaying && queued) {
        animator.PlayQueued(animName);
      } else {
        animator.Play(animName);
      }
    }

    public void DeselectSlot() {
      if (cardData == null)
        return;

      if (WaitingForResponse) {
        return;
      }

      PlayStateAnim(StateAnim.Idle);
      ResetDragState();
    }

    /// <summary>
    /// Reparents keeping the world position, then snaps to the position saved in Start and makes
    /// the card fully visible.
    /// </summary>
    private void ResetDragState() {
      _StateAnimation.transform.SetParent(this.transform, true);
      _StateAnimation.transform.localPosition = _originPos;
      if (_canvasGroup != null) {
        _canvasGroup.alpha = 1;
      }
    }

    #region Tooltip Logic
    [SerializeField]
    private float _HoldTooltipThreshold = 1f;

    [SerializeField]
    private float _TooltipYOffset = 0.5f;

    private IEnumerator _pointerDownRoutine;
    private StatsTooltipController _statsTooltip;

    /// <summary>
    /// Runs while the pointer is over the slot and ends without a tooltip if the slot moves. After
    /// _HoldTooltipThreshold seconds the tooltip is built once, with one frame between configuring
    /// and showing it; an open tooltip is closed when the loop ends.
    /// </summary>
    private IEnumerator PointerDownRoutine() {
      Vector3 startPos = transform.position;
      float t = 0;

      while (_pointerIn) {
        // If we moved, don't show tooltip
        if (startPos != transform.position) break;

        t += Time.deltaTime;
        if (t > _HoldTooltipThreshold) {
          if (_statsTooltip == null) {
            var statTooltip = UIPrefabsManager.Load<StatsTooltipController>("Hail/3.0_DeckManagement/CardStatsTooltip");
            var stats = StatInfoUtility.GetStatsForCardPreviewTooltip(cardData.Model, cardData.Level, false);
            statTooltip.SetStats(stats, false, "Hail/3.0_DeckManagement/TooltipStat");
            statTooltip.YOffset = _TooltipYOffset;
            yield return null;
            StatsTooltipController.ShowStatsTooltip(statTooltip, this.transform.position, UILayer.OVERLAY);
            _statsTooltip = statTooltip;
          }
        }
        yield return null;
      }

      if (_statsTooltip != null) {
        CloseTooltip();
      }
    }

    /// <summary>
    /// Clearing the handle lets the next pointer down start a new hold routine.
    /// </summary>
    private void CloseTooltip() {
      if (_pointerDownRoutine != null) {
        StopCoroutine(_pointerDownRoutine);
      }
      _pointerDownRoutine = null;

      if (_statsTooltip != null) {
        StatsTooltipController.HideStatsTooltip();
        _statsTooltip = null;
      }
    }
    #endregion
    #endregion

    #region [ Events ]

    /// <summary>
    /// Only one hold routine runs at a time; one that ended without a tooltip keeps its handle
    /// until CloseTooltip runs on pointer up or exit.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
      if (Interactable) {
        _dragging = false;
        _pointerIn = true;
        PlayStateAnim(StateAnim.Down);

        if (_pointerDownRoutine == null) {
          _pointerDownRoutine = PointerDownRoutine();
          StartCoroutine(_pointerDownRoutine);
        }
      }
    }

    /// <summary>
    /// A release that ended a drag does nothing more. Otherwise an unselected slot reports a click,
    /// and Selected is read again after it, so if the listener selected the slot the transition
    /// plays with Selected queued.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
      CloseTooltip();

      if (Interactable && _pointerIn) {
        if (_dragging) {
          return;
        }

        if (!Selected && _slotListener != null) {
          _slotListener.OnSlotClicked(this, eventData);
        }

        if (Selected) {
          PlayStateAnim(StateAnim.SelectTransition);
          PlayStateAnim(StateAnim.Selected, true);
        }
      }
    }

    public void OnPointerEnter(PointerEventData eventData) {
      _pointerIn = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
      CloseTooltip();
      _pointerIn = false;
    }

    /// <summary>
    /// The listener is told first and may select the slot; only a selected slot is lifted onto the
    /// drag layer and marked as dragging.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
      if (WaitingForResponse) {
        return;
      }

      if (_tapToUse) {
        return;
      }

      if (Interactable) {
        CloseTooltip();

        if (_slotListener != null) {
          _slotListener.OnSlotBeginDrag(this, eventData);
        }

        if (Selected) {
          _dragging = true;
          _StateAnimation.transform.SetParent(_dragLayer, true);
          PlayStateAnim(StateAnim.SelectTransition);
          PlayStateAnim(StateAnim.Selected, true);
        }
      }
    }

    /// <summary>
    /// If the listener deselects the slot mid-drag, the card returns to Idle and its slot and the
    /// drag ends.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
      if (WaitingForResponse) {
        return;
      }

      if (_tapToUse) {
        return;
      }

      if (!_dragging) {
        return;
      }

      if (!Selected && _dragging) {
        PlayStateAnim(StateAnim.Idle);
        _dragging = false;
        ResetDragState();
        return;
      }

      if (_slotListener != null) {
        _slotListener.OnSlotDrag(this, eventData);
      }

      var worldPoint = WindowsManager.UIScreenToWorldPoint(eventData.position);
      _StateAnimation.transform.position = worldPoint;

      // Pointer height above the slot, doubled: 0.25 units above gives t 0.5 and alpha 0.5, and
      // from 0.5 up the card is invisible; below the slot alpha stays 1.
      var t = (worldPoint.y - transform.position.y) * 2.0f;

      if (_canvasGroup != null) {
        if (t > 0) {
          t = t > 1f ? 1f : t;
          _canvasGroup.alpha = (1.0f - t);
        } else {
          _canvasGroup.alpha = 1f;
        }
      }

      // GridMix gets the same t, capped at 1 but negative when the pointer is below the slot.
      if (RenderGlobals.Instance != null)
        RenderGlobals.Instance.GridMix = t;
    }

    public void OnEndDrag(PointerEventData eventData) {
      _dragging = false;
      if (_slotListener != null) {
        _slotListener.OnSlotEndDrag(this, eventData);
      }
    }
    #endregion

    #region IBattleHudLoadoutSlotListener definition
    public interface IBattleHudLoadoutSlotListener {
      void OnSlotClicked(BattleHudLoadoutSlot slot, PointerEventData eventData);
      void OnSlotBeginDrag(BattleHudLoadoutSlot slot, PointerEventData eventData);
      void OnSlotDrag(BattleHudLoadoutSlot slot, PointerEventData eventData);
      void OnSlotEndDrag(BattleHudLoadoutSlot slot, PointerEventData eventData);
      void OnSlotDeselected(BattleHudLoadoutSlot slot);
      bool IsSlotSelected(BattleHudLoadoutSlot slot);
    } 
    #endregion
  }
} 
