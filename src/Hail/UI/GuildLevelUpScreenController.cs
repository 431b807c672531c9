/*
 * Drives a guild level-up screen. Init shows the guild's name, badge and previous level, and adds
 * one perk widget for each description unlocked at the new level. StartStatsAnimation animates
 * those widgets and, when it finishes, reveals the close button and allows Close. ChangeText swaps
 * the level text to the new level.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UI;

namespace Hail.UI
{
	public class GuildLevelUpScreenController : WindowController
	{
		#region Inspector Fields
		[SerializeField]
		private Animation _Animation = null;
		[SerializeField]
		private TextMeshProUGUI _GuildNameText = null;
		[SerializeField]
		private Image _BadgeIcon = null;
		[SerializeField]
		private TextMeshProUGUI _LevelText = null;
		[SerializeField]
		private ButtonBaseController _CloseButton = null;
		[SerializeField]
		private StatsAnimationController _StatsDisplay = null;
		#endregion

		#region Constants
		private const string CLIP_LEVEL_UP_INTRO = "";
		#endregion

		#region Private Fields
		private List<StatWidgetBaseController> perks = new List<StatWidgetBaseController>();

		private bool _levelUpComplete = false;
		private System.Action _onComplete = null;
		private PerksManager.GuildPerks _unlockedPerks = null;
		private int _newLevel = 0;
		#endregion

		#region Properties
		/// <summary>
		/// Registers a PerksManager with the service locator on first use, so later reads share
		/// that instance.
		/// </summary>
		private PerksManager _PerksManager
		{
			get
			{
				if (!ServiceLocator.IsRegistered<PerksManager>())
					ServiceLocator.Register(new PerksManager(GamedataProvider));

				return ServiceLocator.Get<PerksManager>();
			}
		}
		#endregion

		#region Public Methods
		public void Init(Guild guild, int previousLevel, System.Action onAnimationsComplete = null)
		{
			_levelUpComplete = false;
			_onComplete = onAnimationsComplete;
			_unlockedPerks = _PerksManager.GetPerksForLevel(guild.Level);
			_CloseButton.gameObject.SetActive(false);

			SetUI(guild, previousLevel);
		}

		private void SetUI(Guild guild, int previousLevel)
		{
			// The new level is kept for ChangeText, while the label starts at the previous level.
			_newLevel = guild.Level; 

			if (_LevelText != null)
			{
				_LevelText.text = previousLevel.ToString();
			}

			if (_GuildNameText != null)
			{
				_GuildNameText.text = guild.Name;
			}

			if (_BadgeIcon != null)
			{
				Sprite sprite = null;
				if (string.IsNullOrEmpty(guild.Icon))
				{
					// A guild with no icon name uses the guild_icon_none sprite; a sprite that
					// fails to load leaves the image as it was.
					sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
				}
				else
				{
					sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + guild.Icon);
				}

				if (sprite != null)
				{
					_BadgeIcon.sprite = sprite;
				}
			}



			List<string> perkDescriptions = _unlockedPerks.GetDescriptions();
			for (int x = 0; x < perkDescriptions.Count; x++ )
			{
				AddPerkDescription(perkDescriptions[x]); 
			}
		}

		private void AddPerkDescription(string description)
		{			
			GuildPerkWidgetController perk = UIPrefabsManager.Load<GuildPerkWidgetController>("Hail/2.0_MainHub/Guilds/GuildLevelUpPerkWidget");
			// Level-up widgets are created without the unlocked highlight. They are parented with
			// worldPositionStays false so they take their layout from the stats display.
			perk.Init(false, description);
			perk.transform.SetParent(_StatsDisplay.transform, false);

			perks.Add(perk);
		}

		public void StartStatsAnimation()
		{
			_StatsDisplay.AnimateStatList(perks, true, () =>
			{ 
				_CloseButton.gameObject.SetActive(true);
				_levelUpComplete = true;
			});
		}

		public void ChangeText()
		{
			_LevelText.Text( _newLevel.ToString());
		}

		public override void Close()
		{ 
			// Closing is ignored until the stats animation has finished.
			if (!_levelUpComplete)
				return;

			base.Close();			
		} 
	}
	#endregion
}
