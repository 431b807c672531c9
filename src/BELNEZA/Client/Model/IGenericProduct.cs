/*
 * Store product that exposes its IDs and float price, the Consumables type used as currency and
 * the type it grants, and the consumable itself.
 */
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model
{
	public interface IGenericProduct
	{
		string GenericProductID { get; }
		float GenericProductPrice { get; }
		string ItemID { get; }
		Consumables.Types GenericProductCurrencyType { get; }
		Consumables.Types GenericProductConsumableType { get; }
		IConsumable GenericProductGetConsumble { get; }

	}

}
