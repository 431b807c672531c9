/*
 * Fills one rarity row: the icon takes the rarity's image color, the label its localized rarity
 * name and the amount text the given count, each only when its serialized reference is set.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class CardRarityAmountController : MonoBehaviour 
	{
		[SerializeField]
		private Image _Icon;
		
		[SerializeField]
		private TextMeshProUGUI _TypeText;
		
		[SerializeField]
		private TextMeshProUGUI _AmountText;

		public void Init (GameplayCommon.RarityTypes rarity, int amount)
		{
			if(_Icon != null)
				_Icon.color = UIColorsHelper.GetRarityColor(rarity).ImageColor;
			
			if(_TypeText != null)
				_TypeText.text = UICardUtility.GetLocalizedRarity(rarity);
			
			if(_AmountText != null)
				_AmountText.text = amount.ToString();
		}
		
	}
}
