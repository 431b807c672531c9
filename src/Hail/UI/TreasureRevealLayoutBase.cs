/*
 * Base for one treasure's card on the reveal screen. Init stores the config, sets the name and
 * picks the idle and fly-end effects by the subclass's GetFxId. The animation methods play named
 * clips, or the overridable PlayAnimation, before invoking the caller's callback. The skip methods
 * call the callback straight away.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using BELNEZA.Client.Gamedata;
using System;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using Melreno.UI;

namespace Hail.UI
{
	public abstract class TreasureRevealLayoutBase : UIMonoBehaviour
	{
		#region config

		public class Config
		{
			public IConsumable Treasure;
			public int StartCount;
			public int EndCount;
		}

		#endregion

		[SerializeField] protected Animation _Animation;
		[SerializeField] private TMPro.TextMeshProUGUI _NameText;
		[SerializeField] protected TMPro.TextMeshProUGUI _CardTypeText;
		[SerializeField] protected Transform _CardContainer;
		[SerializeField] private UIFXController _IdleFX;
		[SerializeField] private UIFXController _FlyEndFX;

		private const string ANIM_IN = "ChestOpeningLayoutIn";
		private const string ANIM_OUT = "ChestOpeningLayoutOut";
		private const string ANIM_HIDDEN = "ChestOpeningLayoutHidden";
		private const string ANIM_IDLE = "ChestOpeningLayoutIdle";

		private const string EC_PREFIX_IDLE = "ec_ui_chest_card_idle_";
		private const string EC_PREFIX_FLY_END = "ec_ui_chest_card_fly_end_";

		protected int _fxAppendID;

		protected Config _config;

		protected TreasureRevealLayoutBase()
		{
		}

		/// <summary>
		/// A subclass that needs state for GetFxId must set that state before calling this, since
		/// SetFxIds reads it here.
		/// </summary>
		public virtual void Init(Config layoutConfig)
		{
			_config = layoutConfig;

			SetText(_NameText, _config.Treasure.GetLocalizedName());

			SetFxIds();
		}

		/// <summary>
		/// Example: fx id 2 uses the idle and fly-end effects with suffix 2 when they exist,
		/// otherwise suffix 0.
		/// </summary>
		private void SetFxIds()
		{
			int id = GetFxId();
			string idle = EC_PREFIX_IDLE + id;
			if(!UIFXController.ECExists(idle)){
				idle = EC_PREFIX_IDLE + "0";
			}

			string flyEnd = EC_PREFIX_FLY_END + id;
			if(!UIFXController.ECExists(flyEnd)){
				flyEnd = EC_PREFIX_FLY_END + "0";
			}

			if(_IdleFX != null)
			{
				_IdleFX.ECString = idle;
			}

			if(_FlyEndFX != null)
			{
				_FlyEndFX.ECString = flyEnd;
			}
		}

		public abstract int GetFxId();

		#region animation methods

		public void AnimateIn(System.Action onComplete)
		{
			if(_Animation != null)
			{
				StartCoroutine(_Animation.PlayWithCallback(ANIM_IN, onComplete));
			}
		}

		public void AnimateOut(System.Action onComplete)
		{
			if(_Animation != null)
			{
				StartCoroutine(_Animation.PlayWithCallback(ANIM_OUT, onComplete));
			}
		}

		/// <summary>
		/// The callback runs after PlayAnimation finishes, which by default takes two seconds.
		/// </summary>
		public void AnimateReveal(System.Action onComplete)
		{
			StartCoroutine(PlayAnimation(delegate() {
				OnSequenceEnd(onComplete);
			}));
		}

		/// <summary>
		/// The default reveal just waits two seconds; subclasses override it with their own
		/// animation.
		/// </summary>
		protected virtual IEnumerator PlayAnimation(System.Action onComplete)
		{
			yield return new WaitForSeconds(2);
			if(onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Plays the idle and fly-end effects at once, then calls the callback without waiting.
		/// </summary>
		public virtual void SkipIntro(System.Action onComplete)
		{
			_IdleFX.PlayEC();
			_FlyEndFX.PlayEC();
			OnSequenceEnd(onComplete);
		}

		public virtual void SkipReveal(System.Action onComplete)
		{
			OnSequenceEnd(onComplete);
		}

		protected void OnSequenceEnd(System.Action onComplete)
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}

		#endregion

		#region view methods

		protected void SetText(TMPro.TextMeshProUGUI textComponent, string text)
		{
			if(textComponent != null){
				textComponent.text = text;
			}
		}

		protected void PlayIdleAnim()
		{
			if(_Animation != null)
			{
				_Animation.Stop();
				_Animation.Play(ANIM_IDLE);
			}
		}

		protected void PlayHiddenAnim()
		{
			if(_Animation != null)
			{
				_Animation.Stop();
				_Animation.Play(ANIM_HIDDEN);
			}
		}

		#endregion
	}
}
