using System.Collections.Generic;
using System.Text;
using BELNEZA.Client;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
	/// <summary>
	/// Popup telling the player which guild mates donated to their card request since it was last
	/// checked: the requested card, and one line per donor with the number of cards given.
	/// </summary>
	public class DonationsReceivedNotificationController : WindowController
	{
		[SerializeField] private UICharacterCardView _CardView;
		[SerializeField] private TextMeshProUGUI _DonorsText;

		public void Init(string cardId, Dictionary<string, int> donationCountsByName)
		{
			CardModel cardModel = GamedataManager.Instance.Gamedata.Cards.FindByPK(cardId);
			if (_CardView != null && cardModel != null)
			{
				UICharacterCardView.CharConfig cardViewConfig = new UICharacterCardView.CharConfig();
				// As in the guild chat cell, the card view takes the icon path without its prefab
				// prefix.
				cardViewConfig.SpritePath = cardModel.Icon.Replace("pf_", string.Empty);
				cardViewConfig.Cost = cardModel.Cost;
				cardViewConfig.State = UICharacterCardView.State.ACTIVE;
				cardViewConfig.Rarity = cardModel.Rarity;
				_CardView.SetConfig(cardViewConfig);
			}

			if (_DonorsText != null)
			{
				StringBuilder donors = new StringBuilder();
				foreach (KeyValuePair<string, int> donor in donationCountsByName)
				{
					donors.AppendLine(donor.Key + " x" + donor.Value);
				}
				_DonorsText.text = donors.ToString();
			}
		}
	}
}
