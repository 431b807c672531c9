/*
 * Character card view that adds cost, small text, a label and an active or inactive animation
 * state on top of the base card view. SetConfig runs the base setters, applies the CharConfig
 * fields and plays the state clip. When the frame path is empty, it picks a frame by rarity
 * instead. Icons and frames come from an atlas chosen by whether the id contains "card_tower".
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using TMPro;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class UICharacterCardView : UICardView 
	{
		public class CharConfig : UICardView.Config
		{
			public State State;
			public int Cost;
			public string SmallText = string.Empty;
			public bool ShowLabel = false;
			public Color MainTextColor = Color.white;
			public Color LabelColor = Color.white;
			public int Rarity = 0;
			public bool ShowCost = true;
		}
		
		public enum State
		{
			ACTIVE = 0,
			INACTIVE = 1,
			// Other names callers give the same two looks: an owned or idle card shows active, a
			// locked one inactive.
			Normal = ACTIVE,
			Idle = ACTIVE,
			LOCKED = INACTIVE,
			Locked = INACTIVE,
		}
		
		public PulseTextController PulseText
		{
			get {return _MainText;}
		}
		
		[SerializeField]
		private Animation _Animator;
		
		[SerializeField]
		private GameObject _CostObj;
		
		[SerializeField]
		private TextMeshProUGUI _CostText;
		
		[SerializeField]
		private TextMeshProUGUI _SmallText;
		
		[SerializeField]
		private Image _LabelImage;
		
		private const string CLIP_ACTIVE_STATE = "CardCharacterActive";
		private const string CLIP_INACTIVE_STATE = "CardCharacterInactive";

		public override void SetConfig (UICardView.Config config)
		{
			base.SetConfig(config);
			
			// Callers pass a CharConfig; for a plain Config this cast yields null.
			CharConfig charConfig = config as CharConfig;
			SetView(charConfig);
			SetState(charConfig.State);
			
			if(string.IsNullOrEmpty(config.FramePath))
			{
				SetFrame(charConfig.Rarity);
			}
		}

		private string GetAtlas(string id)
		{
			var atlasId = "HailAtlas_CardArt";
			if(id.Contains("card_tower"))
				atlasId = "HailAtlas_CardArtTowers";

			return atlasId;
		}
		
		/// <summary>
		/// The id is looked up directly in the atlas from GetAtlas, with no bundle prefix or
		/// default fallback.
		/// </summary>
		public override void SetIcon(string spriteId)
		{
			var atlasId = GetAtlas(spriteId);
			_Icon.sprite = HailSpriteManager.Instance.GetSprite(atlasId, spriteId);
		}
		
		public override void SetFrame(string frameId)
		{
			var atlasId = GetAtlas(frameId);
			if (_Frame != null)
				_Frame.sprite = HailSpriteManager.Instance.GetSprite(atlasId,frameId);
		}

		public void SetFrame(int rarity)
		{
			if (_Frame != null)
			{
                var frameId = GetFrameIconForRarity(rarity);
				var atlasId = GetAtlas(frameId);
                _Frame.sprite = HailSpriteManager.Instance.GetSprite(atlasId, frameId);
			}
		}
			
		//////////////////////////////////////
		// Character Card View Special Methods
		//////////////////////////////////////
		
		public void SetView(CharConfig config)
		{
			if(_CostText != null)
				_CostText.text = config.Cost.ToString();
			
			if(_CostObj != null)
				_CostObj.SetActive(config.ShowCost);
			
			if(_MainText != null)
				_MainText.Color = config.MainTextColor;
			
			if(_SmallText != null)
				_SmallText.text = config.SmallText;
			
			if(_LabelImage != null)
			{
				_LabelImage.color = config.LabelColor;
				_LabelImage.gameObject.SetActive(config.ShowLabel);
			}
		}
		
	/// <summary>
	/// Rarity is zero-based: rarity 0 gives "card_frame_01" and rarity 3 gives "card_frame_04".
	/// </summary>
	public static string GetFrameIconForRarity(int rarity)
	{
		return "card_frame_0" + (rarity + 1);
	}
		
		public void SetState(State state)
		{
			// Stores the state on the current config before animating, and does nothing if that
			// config is not a CharConfig.
			CharConfig charConfig = GetConfig<CharConfig>();
			if(charConfig == null)
			{
				return;
			}
			
			charConfig.State = state;
			
			if(_Animator != null)
			{
				// The running clip is stopped first; the enum aliases share the two values, so
				// they play the same two clips.
				_Animator.Stop();
				
				switch(state)
				{
				case State.ACTIVE:
					_Animator.Play(CLIP_ACTIVE_STATE);
					break;
				case State.INACTIVE:
					_Animator.Play(CLIP_INACTIVE_STATE);
					break;
				}
			}
		}
	}
}
