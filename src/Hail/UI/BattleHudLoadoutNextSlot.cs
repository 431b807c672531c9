/*
 * Shows the upcoming card inactive until a cooldown measured in simulation ticks has passed, then
 * plays the active clip, marks itself Ready and calls the completion callback. Each Init reuses
 * the single card view, rebuilds its config and stops any running countdown before starting a new
 * one, so a re-init replaces the previous countdown instead of overlapping it.
 */
using System.Collections;
using BELNEZA.Simulation;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
	public class BattleHudLoadoutNextSlot : MonoBehaviour
	{
		[SerializeField] Transform _CardContainer;
		[SerializeField] Animation _SlotAnimation;
		[SerializeField] TextMeshProUGUI _CooldownText;

		private UICharacterCardView _characterCard;
		private CardData _cardData;
		private UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();
		private System.Action _onCooldownComplete;
		private string CLIP_BTN_ACTIVE = "BtnLoadoutSlotActive";
		private bool _ready = false;
		private int _cooldownFrames;
		private Coroutine _cooldownRoutine;

		private WaitForSeconds _waitOneSecond = new WaitForSeconds(1);

		private const string _locSecondsID = "ID_STAT_CARD_SECONDS";
		private string _localizedSeconds = "ID_STAT_CARD_SECONDS";

		public bool Ready { get { return _ready; } }
        public CardData cardData { get { return _cardData; } }

		public void Init(CardData data, float cooldown, System.Action onCooldownComplete = null)
		{
			_cardData = data;
			_onCooldownComplete = onCooldownComplete;
			_ready = false;
			_localizedSeconds = LocalizationManager.Instance.Localize(_locSecondsID);
            // The countdown length comes from game data, not from the cooldown argument; it is
            // divided by 33 with integer division, so 3000 gives 90 ticks.
            _cooldownFrames = AISystem.Instance.GameDataProvider.GetUseCardCooldown() / 33;

			if (_characterCard == null)
			{
				_characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/CharacterCard");
				ExpandToParent(_CardContainer.transform, _characterCard.GetComponent<RectTransform>());
			}

			if (_CooldownText != null)
			{
				_CooldownText.text = System.String.Empty;
			}

			SetCard();

            if (_cooldownRoutine != null)
            {
                StopCoroutine(_cooldownRoutine);
                _cooldownRoutine = null;
            }
            // The argument only decides whether a countdown runs. A zero or negative value
            // activates the card immediately and calls the completion callback synchronously,
            // inside Init.
            if (cooldown > 0)
			{
				_cooldownRoutine = StartCoroutine(CooldownRoutine());
			}
			else
			{ 
				ActivateCard();
				if (_onCooldownComplete != null)
				{
					_onCooldownComplete();
				}
			}
		}

		private void SetCard()
		{
			UpdateConfigForData();
			_characterCard.SetConfig(_cardConfig);
		}

		private void ExpandToParent(Transform parent, RectTransform childRt)
		{
			childRt.transform.SetParent(parent, false);
			childRt.anchorMin = Vector2.zero;
			childRt.anchorMax = Vector2.one;
			childRt.sizeDelta = Vector2.zero;
			childRt.anchoredPosition = Vector2.zero;
		}


		private void UpdateConfigForData()
		{
			UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();

			config.SpritePath = _cardData.GetIcon();
			config.Cost = _cardData.Model.Cost;
			config.State = UICharacterCardView.State.INACTIVE;
			config.Rarity = _cardData.Model.Rarity;
			config.SmallText = string.Empty;
			config.MainText = string.Empty;
			config.ShowLabel = false;
			_cardConfig = config;
		}

		void ActivateCard()
		{
			_ready = true;
			_SlotAnimation.Play(CLIP_BTN_ACTIVE);
			_characterCard.SetState(UICharacterCardView.State.ACTIVE);
		}

        /// <summary>
        /// The inner loop waits only for the first tick change after the start; after that the text
        /// refreshes once per frame. For example, with 90 ticks and 20 elapsed, time is 70, 70 / 30
        /// gives 2, and the text shows 3 followed by the localized seconds label.
        /// </summary>
        private IEnumerator CooldownRoutine()
        {
            AISystem.Player player = AISystem.Instance.CurrentState.player;

            int systemFrameStart = AISystem.Instance.TotalTicks;
            int systemLastFrame = AISystem.Instance.TotalTicks;

            while (AISystem.Instance.TotalTicks - systemFrameStart < _cooldownFrames)
            {
                while (systemLastFrame == AISystem.Instance.TotalTicks)
                {
                    yield return null;
                }

                int delta = AISystem.Instance.TotalTicks - systemFrameStart;
                int time = _cooldownFrames - delta;

                time /= 30; 

                string text = (time+1) + " " + _localizedSeconds;

                if (_CooldownText != null)
                {
                    _CooldownText.text = text;
                }
                yield return null;
            }

			if (_CooldownText != null)
			{
				_CooldownText.text = System.String.Empty;
			}

			// The text is cleared before activation, so an active card never shows a leftover
			// countdown.
			ActivateCard();
			if (_onCooldownComplete != null)
			{
				_onCooldownComplete();
			}
		}
	}
}
