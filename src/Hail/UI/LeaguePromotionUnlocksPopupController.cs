using BELNEZA.Client;
using UnityEngine;
using UC = UI;

namespace Hail.UI
{
	/// <summary>
	/// Popup shown after a league promotion with the tower and the ability that the new league
	/// unlocks. An empty id hides that card; both are shown at the player's level, as towers and
	/// abilities level with the player.
	/// </summary>
	public class LeaguePromotionUnlocksPopupController : WindowController
	{
		[SerializeField] private UICharacterCardView _TowerCard;
		[SerializeField] private UICharacterCardView _AbilityCard;

		public void Init(string towerId, string abilityId, int level)
		{
			SetCard(_TowerCard, towerId, "card_frame_tower", level);
			SetCard(_AbilityCard, abilityId, "card_frame_ability", level);
		}

		private void SetCard(UICharacterCardView cardView, string cardId, string framePath, int level)
		{
			if (cardView == null)
			{
				return;
			}

			CardModel cardModel = string.IsNullOrEmpty(cardId) ? null : GamedataManager.Instance.Gamedata.Cards.FindByPK(cardId);
			cardView.gameObject.SetActive(cardModel != null);
			if (cardModel == null)
			{
				return;
			}

			UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();
			config.SpritePath = cardModel.Icon;
			config.ShowCost = false;
			config.Rarity = cardModel.Rarity;
			config.FramePath = framePath;
			config.State = UICharacterCardView.State.ACTIVE;
			config.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_LEVEL") + " " + level;
			config.MainTextColor = UC.UIColorsHelper.GetRarityColor(cardModel.RarityType).TextColor;
			config.LabelColor = UC.UIColorsHelper.GetRarityColor(cardModel.RarityType).SecondaryColor;
			config.ShowLabel = true;
			cardView.SetConfig(config);
		}
	}
}
