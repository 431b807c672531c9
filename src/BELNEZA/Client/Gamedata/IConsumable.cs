/*
 * Read-only view of a consumable: its ID, type, icon, quantity, localized texts and sell value.
 */
namespace BELNEZA.Client.Gamedata
{
	public interface IConsumable
	{				
		string GetID ();
		Consumables.Types ConsumableType ();
		string GetIcon ();
		int GetQuantity ();
		string GetLocalizedName ();
		string GetLocalizedDescription ();
		int GetSellValue ();
	}
}
