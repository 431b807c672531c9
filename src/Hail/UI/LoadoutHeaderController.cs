/*
 * Defines a header cell for the card collection scroll view. Config carries the header text and
 * the path of the prefab to load, with a generic header as the default, and Init writes the text
 * into the label.
 */
using UnityEngine;
using TMPro;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using BELNEZA;

namespace Hail.UI
{
	public class LoadoutHeaderController : ScrollViewCell
	{
		public class Config : CardCollectionScrollViewController.CellConfig
		{
			public string Header;
			public string Prefab;

			public Config(string header = "Header", string prefab = "Hail/3.0_DeckManagement/Header")
			{
				Header = header;
				Prefab = prefab;
				CellType = CellTypes.Header;
			}
		}

		public TextMeshProUGUI Header;
		
		public virtual void Init(string headerText)
		{
			Header.text = headerText;
		}
	}
}
