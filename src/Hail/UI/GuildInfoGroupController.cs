/*
 * Fills a guild summary panel from a Guild object. Init stores the guild and draws it, and the
 * panel redraws whenever the ON_GUILD_XP_UPDATE event fires, which GuildInfoPopupController
 * broadcasts after reloading the member list. Every widget reference is optional and is skipped
 * when unassigned. The XP row reads the experience table entry for the level after the guild's
 * current one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;

namespace Hail.UI
{
	public class GuildInfoGroupController : UIMonoBehaviour
	{
		[SerializeField] private Text _Name = null;
		[SerializeField] private Image _Icon = null;
		[SerializeField] private TextMeshProUGUI _Level = null;
		[SerializeField] private Text _Description = null;
		[SerializeField] private TextMeshProUGUI _Score = null;
		[SerializeField] private TextMeshProUGUI _DonationsPerWeek = null;
		[SerializeField] private TextMeshProUGUI _Type = null;
		[SerializeField] private TextMeshProUGUI _RequiredTrophies = null;
		[SerializeField] private TextMeshProUGUI _Location = null;
		[SerializeField] private TextMeshProUGUI _ClanTag = null;
		[SerializeField] private TextMeshProUGUI _Members = null;
		[SerializeField] private TextMeshProUGUI _OnlineUsers = null;

		[SerializeField] private TextMeshProUGUI _XpProgress = null;
		[SerializeField] private ProgressBarController _XpProgressBar = null;

		private Guild _guild = null;

		#region MonoBehaviour
		/// <summary>
		/// The listener added here is removed in OnDestroy, so a destroyed panel no longer receives
		/// redraw events.
		/// </summary>
		private void Start()
		{
			GameEventsManager.Instance.RegisterListener("ON_GUILD_XP_UPDATE", UpdateView);
		}

		private void OnDestroy()
		{
			GameEventsManager.Instance.UnregisterListener("ON_GUILD_XP_UPDATE", UpdateView);
		}
		#endregion

		#region Public Methods
		public void Init(Guild guild)
		{
			_guild = guild;
			UpdateView();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Does nothing until Init has supplied a guild, so an event that arrives earlier is
		/// ignored.
		/// </summary>
		private void UpdateView()
		{
			if(_guild == null)
			{
				return;
			}

			if(_Name != null)
			{
				_Name.text = _guild.Name;
			}

			if(_Level != null)
			{
				_Level.text = _guild.Level.ToString();
			}

			if(_Description != null)
			{
				_Description.text = _guild.Message;
			}

			if (_Score != null)
			{
				_Score.text = _guild.Trophies;
			}

			if (_Type != null)
			{
				// The key is built from the enum's name, so a GuildType of OPEN looks up
				// ID_GUILD_TYPE_OPEN.
				_Type.text = LocalizationManager.Instance.Localize("ID_GUILD_TYPE_" + _guild.GuildType.ToString());
			}
			
			if(_Location != null)
			{
				_Location.text = _guild.GetLocalizedRegion();
			}

			if (_Members != null)
			{
				_Members.text = _guild.TotalUsers.ToString() + "/" + _guild.MaxUsers.ToString();
			}

			if(_RequiredTrophies != null)
			{
				_RequiredTrophies.text = _guild.MinPoints.ToString();
			}

			if(_DonationsPerWeek != null)
			{
				_DonationsPerWeek.text = _guild.WeeklyDonations.ToString();
			}

			if(_OnlineUsers != null)
			{
				_OnlineUsers.text = string.Format("Online: {0}/{1}", _guild.OnlineUsers, _guild.TotalUsers);
			}

			if(_Icon != null)
			{
				Sprite sprite = null;
				if(string.IsNullOrEmpty(_guild.Icon))
				{
					sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
				}
				else
				{
					sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + _guild.Icon);
				}
				if(sprite != null)
				{
					_Icon.sprite = sprite;
				}
			}

			// The XP shown is progress toward the next level. At level 3 with Xp 450 and a level-4
			// ExpRequired of 1000, the text reads 450/1000 and the bar 0.45. When there is no
			// entry for the next level, the XP widgets keep whatever they showed before.
			GuildExperienceData xpData = GamedataProvider.Gamedata.GuildExperience.FindByLevel(_guild.Level + 1);
			if(xpData == null)
			{
				return;
			}

			if(_XpProgress != null && xpData != null)
			{
				_XpProgress.text = string.Format("{0}/{1}", _guild.Xp, xpData.ExpRequired);
			}
			if(_XpProgressBar != null)
			{
				// The float casts keep the division from truncating to 0 whenever progress is
				// below a full level.
				_XpProgressBar.Set((float)_guild.Xp/(float)xpData.ExpRequired);
			}
		}
		#endregion
	}
}
