/*
 * Base card view that pushes a Config's sprite path, frame id and main text into optional icon,
 * frame and pulsing-text widgets. SetConfig keeps the given Config and then runs the three
 * setters, which subclasses may override. GetConfig casts the stored Config and returns null on a
 * type mismatch.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class UICardView : MonoBehaviour
	{
		public class Config
		{
			public string SpritePath = string.Empty;
			public string MainText = string.Empty;
			public string FramePath = string.Empty;
		}

		/// <summary>
		/// Lazily creates an empty Config, so setters called before SetConfig still have one to
		/// write to.
		/// </summary>
		public UICardView.Config config
		{
			get
			{
				if(_config == null)
				{
					_config = new Config();
				}
				return _config;
			}
			private set
			{
				_config = value;
			}

		}

		[SerializeField]
		protected UIImage _Icon;
		
		[SerializeField]
		protected UIImage _Frame;
		
		[SerializeField]
		protected PulseTextController _MainText;
		
		private const string DEFAULT_SPRITE_PATH = "ui_bundle/Hail/CommonIcons/CardIcons/pf_icon_card_default";
		private Config _config;
		
		public T GetConfig<T>() where T : UICardView.Config
		{
			return config as T;
		}
		
		public virtual void SetConfig (UICardView.Config config)
		{
			_config = config;
			SetIcon (config.SpritePath);
			SetFrame (config.FramePath);
			SetMainText (config.MainText);
		}
		
		public virtual void SetIcon (string spriteId)
		{
			if(string.IsNullOrEmpty(spriteId))
			{
				return;
			}
			
			// The id gets the bundle prefix and falls back to the default icon when no such prefab
			// exists; the resolved path is written back to the config.
			spriteId = "ui_bundle/" + spriteId;
			if (UIPrefabsManager.PrefabExists(spriteId) == false)
			{
				spriteId = DEFAULT_SPRITE_PATH;
			}
			
			config.SpritePath = spriteId;
			if (_Icon != null)
				_Icon.sprite = UIPrefabsManager.LoadSprite(spriteId, true, false, false);
		}
		
		public virtual void SetFrame(string frameId)
		{
			if (string.IsNullOrEmpty(frameId))
			{
				return;
			}
			
			if(_Frame != null)
				_Frame.sprite = HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", frameId);
		}
		
		protected void SetMainText(string text)
		{
			if(_MainText != null)
				_MainText.Text = config.MainText;
		}
	}
}
