/*
 * Declares an empty class with no fields or methods.
 */
using BELNEZA.Client;
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    public class StoreCharacterCardManager
    {
    }
}
