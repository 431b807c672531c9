/*
 * One card slot in a spectator tray. Init stores the data and slot index, adds a CanvasGroup and
 * starts a coroutine that loads the character card prefab once, waits a frame, applies a config
 * built from the data and hides the slot at alpha 0. PlayIntro makes the slot visible and plays
 * the swap-in animation, marking the intro as done when it ends. RevealCard later swaps in the
 * real card and activates it. Only after the intro has fully played does it also run the reveal
 * animation and show a mana-cost callout above the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BELNEZA;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{

public class BattleSpectateCardSlotController : UIMonoBehaviour
{
    [SerializeField] private Transform _CardContainer = null;
    [SerializeField] private Animation _SlotAnimation = null;
    /// <summary>
    /// Vertical offset, in UI units, added to the cost callout's position above the slot.
    /// </summary>
    [SerializeField] private float _ManaUsedOffset = 0f;

    private UICharacterCardView _characterCard;
    private CardData _cardData;
    private CanvasGroup _canvasGroup = null;
    
    private const string ANIM_CARD_INTRO = "BtnLoadoutSlotSwapIn";
    private const string ANIM_CARD_REVEAL = "BtnLoadoutSlotSpectateReveal";
    /// <summary>
    /// Set only by the intro animation's completion callback and reset by Init; it gates the reveal
    /// animation and the callout.
    /// </summary>
    private bool _introPlayed = false;
    
    public CardData cardData { get { return _cardData; } }

    private int _slotIndex = -1;
    public int slotIndex { get { return _slotIndex; } }

    private UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();

    public void Init(CardData data, int slotIndex = -1)
    {
        _cardData = data;
        _slotIndex = slotIndex;
        _introPlayed = false;

        // The CanvasGroup is added once and reused on later Init calls; its alpha keeps the slot
        // hidden until PlayIntro.
        if (_canvasGroup == null)
        {
            _canvasGroup = _SlotAnimation.gameObject.AddComponent<CanvasGroup>();
        }

        StartCoroutine(InternalInit());
    }

    private IEnumerator InternalInit()
    {
        // The card view is loaded and parented only once; later Inits reuse it.
        if (_characterCard == null)
        {
            _characterCard = UIPrefabsManager.Load<UICharacterCardView>(
                "Hail/Cards/CharacterCard");
            ExpandToParent(_CardContainer.transform, _characterCard.GetComponent<RectTransform>());
        }

        // The config is applied one frame after the card view is parented.
        yield return null;

        SetCard();

        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 0f;
        }
    }

    /// <summary>
    /// Makes the child fill the parent: anchors at (0,0) and (1,1) with zero size delta and zero
    /// position.
    /// </summary>
    private void ExpandToParent(Transform parent, RectTransform childRt)
    {
        childRt.transform.SetParent(parent, false);
        childRt.anchorMin = Vector2.zero;
        childRt.anchorMax = Vector2.one;
        childRt.sizeDelta = Vector2.zero;
        childRt.anchoredPosition = Vector2.zero;
    }

    private void SetCard()
    {
        UpdateConfigForData();
        _characterCard.SetConfig(_cardConfig);
    }

    private void UpdateConfigForData()
    {
        UICharacterCardView.CharConfig cardConfig = new UICharacterCardView.CharConfig();

        // Null data gives the placeholder icon, cost -1 and rarity 0; cost -1 hides the cost
        // label, while a card costing 3 shows 3.
        cardConfig.SpritePath = cardData != null ? cardData.GetIcon() : "icon_card_unreleased";
        cardConfig.Cost = cardData != null ? cardData.Model.Cost : -1;
        cardConfig.ShowCost = cardConfig.Cost >= 0;
        cardConfig.State = UICharacterCardView.State.INACTIVE;

        cardConfig.Rarity = cardData != null ? cardData.Model.Rarity : 0;
        cardConfig.SmallText = System.String.Empty;
        cardConfig.MainText = System.String.Empty;
        cardConfig.ShowLabel = false;

        // A new config is built on every call and replaces the stored one.
        _cardConfig = cardConfig;
    }

    public void PlayIntro()
    {
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 1f;
        }

        StartCoroutine(_SlotAnimation.PlayWithCallback(ANIM_CARD_INTRO,
            () => {
                _introPlayed = true;
            }));
    }

    public void RevealCard(CardData data)
    {
        _cardData = data;
        SetCard();

        // The card becomes active even when the reveal animation below is skipped.
        _characterCard.SetState(UICharacterCardView.State.ACTIVE);

        // The animation and callout are skipped if the intro has not completed or is still
        // playing. The callout text is a minus sign plus the cost, for example "-4".
        if (_SlotAnimation != null && _introPlayed && !_SlotAnimation.IsPlaying(ANIM_CARD_INTRO))
        {
            _SlotAnimation.Play(ANIM_CARD_REVEAL);
            // The slot's world position is converted to screen space and then to a point in the UI
            // rect.
            Vector2 pos = WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(this.transform.position));
            pos.y += _ManaUsedOffset;
            GlobalCalloutsController.ShowCallout("-" + data.Model.Cost, pos, "Hail/1.0_Battle/Callouts/ManaUsed");
        }
    }
}

}
