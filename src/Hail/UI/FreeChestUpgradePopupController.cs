/*
 * A popup that offers an upgrade of the free chest. Start shows the icon of the chest named by a
 * gamedata product id, using the id up to its last underscore. Deny runs its action and closes the
 * popup. Accept disables both buttons and runs its action, which is left to close the popup.
 */
using System;
using BELNEZA.Client;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class FreeChestUpgradePopupController : WindowController
	{
		[SerializeField]
		private ButtonBaseController _DenyBtn;
		[SerializeField]
		private ButtonBaseController _AcceptBtn;
		[SerializeField]
		private Image _Image;

		private Action _onClickWatch;
		private Action _onClickDeny;
		
		private void Start()
		{
			int leagueId = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.League;
			string chestId = GamedataProvider.Gamedata.Constants.GetStringConstant("fyber_upgrade_product");
			string chestName = "bronze";

			int lastIndex = chestId.LastIndexOf('_');
			chestName = chestId.Substring(0, lastIndex);
			if (_Image != null)
				_Image.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_" + chestName);
		}

		public void Init(Action onClickWatch, Action onClickDeny)
		{
			_onClickWatch = onClickWatch;
			_onClickDeny = onClickDeny;
		}

		public void OnClickDeny()
		{
			if(_onClickDeny != null)
			{
				_onClickDeny();
			}
			Close();
		}

		public void OnClickWatch()
		{
			// Both buttons are disabled so the choice cannot be made twice while the accept action
			// runs.
			if(_DenyBtn != null)
			{
				_DenyBtn.Interactable = false;
			}

			if(_AcceptBtn != null)
			{
				_AcceptBtn.Interactable = false;
			}

			if(_onClickWatch != null)
			{
				_onClickWatch();
			}
		}
	}
}
