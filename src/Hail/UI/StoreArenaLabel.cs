/*
 * A store decorator that writes a chest name into one text. It fills the localized chest-name
 * pattern with either the product's league number or the last underscore-separated part of an id.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;
using BELNEZA.Client.Model;
using TMPro;

namespace Hail.UI
{
	public class StoreArenaLabel : StoreDecorator
	{
		[SerializeField]
		TextMeshProUGUI _Text;

		public override void ConfigView(DecoratorConfig decoratorConfig)
		{
			// A negative league falls back to the trailing id segment, as in the drop
			// overload.
			if (decoratorConfig.ProductView.League >= 0)
			{
				_Text.text = string.Format(LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), decoratorConfig.ProductView.League.ToString());
			}
			else
			{
				string lastText = decoratorConfig.ProductView.ViewId;
				// Example: for "chest_arena_5" the last '_' is at index 11, so "5" is used. With
				// no '_' the index is -1 and the whole id is kept.
				int index = lastText.LastIndexOf('_');
				_Text.text = string.Format(LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), lastText.Substring(index + 1));
			}
		}

		public override void ConfigView(DecoratorConfig decoratorConfig, ProductDrop drop)
		{
			string lastText = drop.GetID();
			int index = lastText.LastIndexOf('_');
			string result = lastText.Substring(index + 1);
			_Text.text = string.Format(LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), result);
		}
	}
}
