/*
 * Shows a nickname in a profile tooltip and opens the player-info popup for it on click. Init must
 * run first, since both methods read the stored config.
 */
using BELNEZA.Keystone.Services;
using TMPro;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using UnityEngine;

namespace Hail.UI
{
	public class ProfileTooltipController : UIMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _ProfileName;

		private Config _config;

		public void Init(Config config)
		{
			_config = config;
	
			_ProfileName.text = User.GetDisplayName(_config.Nickname);
		}

		public void OnClickProfile()
		{
			PlayerInfoController popup = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);

			if (popup != null)
			{
				// The popup receives the raw nickname, while the label shows its display-name
				// form.
				popup.Init(_config.Nickname, false, true);
			}
		}

		public class Config
		{
			public string Nickname;
		}
	}
}
