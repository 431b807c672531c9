/*
 * Reveal layout for a single consumable treasure. Init fills in the description, the starting
 * count, an item card and a small currency icon from the Config. PlayAnimation then counts the
 * amount text from StartCount to EndCount over _TotalAnimationTime seconds, waiting on a flag that
 * AddRoutine's callback sets before it calls its own onComplete. The skip methods stop every
 * coroutine on this component before handing off to the base class, so a count in progress ends
 * without running its callback.
 */
using System;
using System.Collections;
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Gamedata;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public sealed class TreasureRevealLayoutItem : TreasureRevealLayoutBase
	{
		[SerializeField]
		private PulseTextController _AmountText;
		[SerializeField]
		private Image _ItemIcon;
		private UICardView _cardView;
		[SerializeField]
		private float _TotalAnimationTime = 1f;

		protected override IEnumerator PlayAnimation(Action onComplete)
		{
			bool done = false;
			// The lambda only flips the local flag; the loop below polls it once per frame.
			PlayAddAnimation(_config.StartCount, _config.EndCount, new Action(() => {
				done = true;
				return;
			} ));
			while (!done)
			{
				yield return null;
			}
			if (onComplete != null)
			{
				onComplete();
			}
		}

		private void PlayAddAnimation(int current, int target, Action onComplete)
		{
			base.StartCoroutine(AddRoutine(current, target, onComplete));
		}

		private IEnumerator AddRoutine(int current, int target, Action onComplete)
		{
			int currentAmount = current;
			int lastAmount = current;
			float time = 0f;
			while (time <= _TotalAnimationTime)
			{
				time += Time.deltaTime;
				// Mathf.Lerp clamps t to the range 0 to 1, and the cast truncates. For example,
				// counting 10 to 110 over 1 s gives 35 at time 0.25. The loop only exits after a
				// pass where time already exceeds the total, so t is clamped to 1 and the final
				// value is target.
				currentAmount = (int)Mathf.Lerp((float)current, (float)target, time / _TotalAnimationTime);
				// The text is only pushed when the integer changes, so frames with no visible
				// change skip SetText.
				if (currentAmount != lastAmount && _AmountText != null)
				{
					_AmountText.SetText(currentAmount.ToString(), false);
				}
				lastAmount = currentAmount;
				yield return null;
			}
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Yields 4 for soft currency and 5 for hard currency, and 0 for every other type or when
		/// the config or treasure is missing.
		/// </summary>
		public override int GetFxId()
		{
			if (_config == null || _config.Treasure == null)
			{
				return 0;
			}
			if (_config.Treasure.ConsumableType() == Types.SoftCurrency)
			{
				return 4;
			}
			if (_config.Treasure.ConsumableType() == Types.HardCurrency)
			{
				return 5;
			}
			return 0;
		}

		public override void Init(TreasureRevealLayoutBase.Config layoutConfig)
		{
			base.Init(layoutConfig);
			SetText(_CardTypeText, layoutConfig.Treasure.GetLocalizedDescription());
			if (_AmountText != null)
			{
				_AmountText.Text = layoutConfig.StartCount.ToString();
			}
			// The card shows the treasure's own quantity, independent of the counted Start/End
			// amounts.
			SetupCard(layoutConfig.Treasure.GetIcon(), layoutConfig.Treasure.GetQuantity());
			SetSmallIcon(layoutConfig.Treasure);
		}

		private void SetSmallIcon(IConsumable treasure)
		{
			if (_ItemIcon == null)
			{
				return;
			}
			string sTreasureSmallIconPath = GetTreasureSmallIconPath(treasure);
			if (string.IsNullOrEmpty(sTreasureSmallIconPath))
			{
				return;
			}
			Sprite sprite = UIPrefabsManager.LoadSprite(sTreasureSmallIconPath, false, false, false);
			if (sprite == null)
			{
				return;
			}
			_ItemIcon.sprite = sprite;
		}

		/// <summary>
		/// Only soft and hard currency have a small icon; any other type returns an empty path,
		/// which SetSmallIcon treats as nothing to load, keeping the current sprite.
		/// </summary>
		private string GetTreasureSmallIconPath(IConsumable treasure)
		{
			string empty = string.Empty;
			switch (treasure.ConsumableType())
			{
			case Types.SoftCurrency:
				empty = "Hail/CommonIcons/Currency/pf_icon_sc_small";
				break;
			case Types.HardCurrency:
				empty = "Hail/CommonIcons/Currency/pf_icon_hc_small";
				break;
			default:
				break;
			}
			return empty;
		}

		private void SetupCard(string iconName, int amount)
		{
			// The card is loaded and parented only once and then reused, so later Init calls only
			// replace its config.
			if (_cardView == null)
			{
				_cardView = UIPrefabsManager.Load<UICardView>("Hail/Cards/ItemCard", false, false, false);
				_cardView.transform.SetParent(_CardContainer.transform, false);
			}
			UICardView.Config config = new UICardView.Config();
			config.SpritePath = iconName;
			// For example, a quantity of 50 is shown as "+50".
			config.MainText = string.Concat("+", amount.ToString());
			config.FramePath = "card_frame_item";
			_cardView.SetConfig(config);
		}

		public override void SkipIntro(Action onComplete)
		{
			// Halts any counting routine so its completion callback cannot fire after the skip.
			base.StopAllCoroutines();
			PlayIdleAnim();
			base.SkipIntro(onComplete);
		}

		public override void SkipReveal(Action onComplete)
		{
			base.StopAllCoroutines();
			if (_AmountText != null)
			{
				// Jumps straight to EndCount, the value the count would have finished on.
				_AmountText.SetText(_config.EndCount.ToString(), false);
			}
			base.SkipReveal(onComplete);
		}
	}
}
