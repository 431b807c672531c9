/*
 * An ability card button. Init shows the card and either activates it at once or starts a cooldown
 * coroutine. That coroutine follows the simulation's tick counter and the owner's specialCooldown,
 * and updates a countdown text and fill image. States move from NONE through COOLDOWN and READY to
 * USED. A click when ready sends a spawn action: success slides the slot out into USED, and
 * failure restores READY. DecreaseTimer only shows a "-Ns" callout and does not change the
 * cooldown.
 */
using UnityEngine;
using System.Collections;
using Hail.UI;
using System;
using TMPro;
using UnityEngine.UI;
using BELNEZA.Simulation;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone;

namespace Hail.UI
{
	public class BattleHudLoadoutAbilitySlot : ButtonBaseController
	{
		[SerializeField] private Transform _CardContainer;
		[SerializeField] private Animation _SlotAnimation;
		[SerializeField] private TextMeshProUGUI _CooldownText;
		[SerializeField] private Image _CooldownImage;
		[SerializeField] private Animation _CalloutAnimation;
		[SerializeField] private TextMeshProUGUI _CalloutText;

		const string ANIM_SLIDE_OUT = "HUDAbilityOut";
		const string ANIM_WIGGLE = "BtnSpecialActive";

		UICharacterCardView _characterCard;
		UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();

		float _lastMana;
		const float MAX_DELTA = 0.1f;

		/// <summary>
		/// True from the end of the cooldown, or an immediate activation, until the card is used.
		/// </summary>
		public bool Ready
		{
			get{ return _currentState == State.READY; }
		}

		CardData _cardData;
		UICharacterCardView.State _lastState;
		System.Action _onCooldownComplete;

		public enum State
		{
			NONE,
			COOLDOWN,
			READY,
			USED,
		}
		State _currentState = State.NONE;

		int _cooldownFrames;

		private HailGame.PlayerTags _owner;

		public CardData cardData
		{
			get{ return _cardData; }
		}

		public void Init(CardData data, int cooldown, System.Action onCooldownComplete = null, HailGame.PlayerTags owner = HailGame.PlayerTags.PLAYER)
		{
			_cardData = data;
			_onCooldownComplete = onCooldownComplete;
			
			// Integer division: 3300 gives 100, and values under 33 give 0. The test below still
			// checks the raw cooldown.
			_cooldownFrames = cooldown / 33;

			_owner = owner;
			
			// Shown as disabled but kept interactable, so clicks during cooldown still reach
			// OnClick and show the cooldown callout.
			SetState(ButtonState.DISABLED, true);
			Interactable = true;
			
			// The card view is created once and reused when Init runs again.
			if(_characterCard == null)
			{
				_characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/AbilityCard", false, false);
				ExpandToParent(_CardContainer.transform, _characterCard.GetComponent<RectTransform>());
			}
			
			if(_CooldownText != null)
			{
				_CooldownText.text = string.Empty;
				_CooldownText.richText = true;
			}
			
			SetCard();

			// A positive cooldown starts the coroutine. Zero or less activates the card at once
			// and fires the completion callback right away.
			if(cooldown > 0)
			{
				_currentState = State.COOLDOWN;
				
				StartCoroutine(CooldownRoutine());
			}
			else
			{
				ActivateCard();

				if(_onCooldownComplete != null)
				{
					_onCooldownComplete();
				}
			}
		}

		public void ShowCard(CardData data)
		{
			_cardData = data;
			
			SetCard ();
		}

		public void DisableInputFunctionality()
		{
			Interactable = false;
			GetComponent<Graphic>().raycastTarget = false;
		}

		void SetCard()
		{
			UpdateConfigForData();

			_characterCard.SetConfig(_cardConfig);
		}

		void ExpandToParent(Transform parent, RectTransform childRt)
		{
			childRt.transform.SetParent(parent, false);
			
			childRt.anchorMin = Vector2.zero;
			childRt.anchorMax = Vector2.one;
			childRt.sizeDelta = Vector2.zero;
			childRt.anchoredPosition = Vector2.zero;
		}

		void UpdateConfigForData()
		{
			_cardConfig = new UICharacterCardView.CharConfig();

			// With no card data, a placeholder icon is used and a cost of -1 hides the cost.
			_cardConfig.SpritePath = _cardData != null ? _cardData.GetIcon() : "icon_card_unreleased";
			_cardConfig.Cost = _cardData != null ? _cardData.Model.Cost : -1;
			_cardConfig.ShowCost = _cardConfig.Cost >= 0;
			_cardConfig.State = UICharacterCardView.State.INACTIVE;
			_cardConfig.Rarity = _cardData != null ? _cardData.Model.Rarity : 0;
			_cardConfig.SmallText = string.Empty;
			_cardConfig.MainText = string.Empty;
			_cardConfig.ShowLabel = false;
			_cardConfig.FramePath = "card_frame_ability";
		}
		
		public void OnClick()
		{
			switch(_currentState)
			{
				case State.READY:
				{
					// Blocks repeat clicks until the spawn result arrives. A failed spawn
					// re-enables the button.
					Interactable = false;

					UseAbility();
					break;
				}

				case State.USED:
				{
					break;
				}

				case State.COOLDOWN:
				{
					// The callout appears at the slot's world position mapped into UI space.
					Vector2 pos = WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(transform.position));
					GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_CALLOUT_ABILITY_ON_COOLDOWN"), pos, "Hail/0.0_Global/HudTextCallout", null);

					break;
				}
			}
		}
		
		void SetUsedState()
		{
			_currentState = State.USED;

			SetState(ButtonState.DISABLED, true);
			_characterCard.SetState(UICharacterCardView.State.INACTIVE);
			// Kept interactable, so later clicks land in the USED case and do nothing.
			Interactable = true;
		}
		
		void UseAbility()
		{
			IntVector2 pos = new IntVector2();

			// The zero vector is snapped by the card's SpawnAt rule and then scaled by 1000.
			pos = AIWorld.OverrideSnap(pos, _cardData.Model.SpawnAt) * 1000;

			// Human actions are always sent to p1
			HailGame.Instance.SendSpawnCardAction(_cardData, 0, pos, success => 
			{
				if(success)
				{
					PlayAbilityUsed ();
				}
				else
				{
					_currentState = State.READY;
					SetState(ButtonState.ACTIVE, true);
					Interactable = true;
				}
			});
		}

		public void PlayAbilityUsed()
		{
			// If called while still on cooldown, the slot skips the slide-out animation: it
			// becomes used at once and the slide-out is set to its end. Otherwise the slide-out
			// plays and USED is set when it finishes.
			if(_currentState == State.COOLDOWN)
			{
				SetUsedState();
				
				_SlotAnimation.Play(ANIM_SLIDE_OUT);
				_SlotAnimation[ANIM_SLIDE_OUT].normalizedTime = 1f;
			}
			else if(_SlotAnimation != null)
			{
				_SlotAnimation.Stop();
				StartCoroutine(_SlotAnimation.PlayWithCallback(ANIM_SLIDE_OUT, ()=>
				{
                    SetUsedState();			
				}));
			}
		}
		
		void ActivateCard()
		{
			// A used card never becomes ready again, even if a cooldown finishes later.
			if(_currentState != State.USED)
			{
				SetState(ButtonState.ACTIVE, true);
				_characterCard.SetState(UICharacterCardView.State.ACTIVE);
				
				_currentState = State.READY;
					
				if(_SlotAnimation != null)
				{
					_SlotAnimation.Play(ANIM_WIGGLE);
				}
			}
		}
		
		private WaitForSeconds _waitOneSecond = new WaitForSeconds(1f);

		IEnumerator CooldownRoutine()
		{
			// Tick snapshots track the last tick seen and the last text refresh. The player is
			// found by converting the owner's team to a slot.
			var systemFrameStart = AISystem.Instance.TotalTicks;
			var systemLastFrame = systemFrameStart;

			var systemLastSecondFrame = systemFrameStart;
			var player = AISystem.Instance.CurrentState.GetAIPlayerForSlot (AISystem.TeamToSlot ((int)_owner));
			while (player.specialCooldown < _cooldownFrames) 
			{
				if (AISystem.Instance == null) {
					yield break;
				}
				// Waits until the simulation advances, so each pass handles a new tick. The
				// routine stops quietly if the AI system goes away.
				while (systemLastFrame == AISystem.Instance.TotalTicks) {
					yield return null;
					if (AISystem.Instance == null) {
						yield break;
					}
				}

				if (player == null)
				{
					player =  AISystem.Instance.CurrentState.GetAIPlayerForSlot (AISystem.TeamToSlot ((int)_owner));
				}

				systemLastFrame = AISystem.Instance.TotalTicks;

				// The text refreshes every 30 ticks. Remaining ticks are divided by 30 and one
				// second is added: with 100 frames and specialCooldown 40, 60 ticks remain and 3
				// seconds show. Under a minute, GetFormattedTime replaces the m:ss form.
				if (systemLastFrame - systemLastSecondFrame >= 30)
				{
					systemLastSecondFrame = systemLastFrame;

					int secondsRemaining = _cooldownFrames - player.specialCooldown;
					secondsRemaining /= 30;

					TimeSpan time = TimeSpan.FromSeconds(secondsRemaining+1);
					string formatedTime = time.Minutes + ":" + time.Seconds.ToString("00");

					if(time.Minutes <= 0)
					{
						formatedTime = time.GetFormattedTime(1);
					}

					if(_CooldownText != null)
					{
						_CooldownText.text = "<mspace=2.50em>"+ formatedTime + "</mspace>";
					}
				}

				if(_CooldownImage != null && _CooldownImage.type == Image.Type.Filled)
				{
					// The fill shows the share of the cooldown left, so 60 of 100 gives 0.6, and
					// it drains toward 0 as specialCooldown rises.
					_CooldownImage.fillAmount = Mathf.Clamp((float)(_cooldownFrames - player.specialCooldown) / (float)_cooldownFrames, 0f, 1f);
				}
			}

			// Clears the fill and text before activating, so the ready card shows no leftover
			// countdown.
			if(_CooldownImage != null && _CooldownImage.type == Image.Type.Filled)
			{
				_CooldownImage.fillAmount = 0;
			}

			if(_CooldownText != null)
			{
				_CooldownText.text = string.Empty;
			}

			ActivateCard();

			if(_onCooldownComplete != null)
			{
				_onCooldownComplete();
			}
		}	

		public void DecreaseTimer(int ticks)
		{
			if(_currentState == State.COOLDOWN)
			{
				if(_cardData == null)
				
				return;
				// Whole seconds only: 90 ticks show "-3s" and 29 ticks "-0s".
				int time = ticks / 30;
				
				ShowTimeCallout(time);
			}
		}


		void ShowTimeCallout(int time)
		{
			if(_CalloutText != null)
			{
				_CalloutText.text = "-" + time + "s";
			}

			if(_CalloutAnimation != null)
			{
				_CalloutAnimation.Play();
			}
		}
	}
}
