/*
 * A store decorator that sets one text to the product view's DescLoc, or to the drop's localized
 * description when configured from a drop.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;
using BELNEZA.Client.Model;
using TMPro;

namespace Hail.UI
{
	public class StoreDescriptionLabel : StoreDecorator
	{
		[SerializeField]
		TextMeshProUGUI _Text;

		public override void ConfigView(DecoratorConfig decoratorConfig)
		{
			_Text.text = decoratorConfig.ProductView.DescLoc;
		}

		public override void ConfigView(DecoratorConfig decoratorConfig, ProductDrop drop)
		{
			_Text.text = drop.GetLocalizedDescription();
		}
	}
}
