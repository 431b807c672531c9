using BELNEZA.Client;
using BELNEZA.Client.Consumables;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    /// <summary>
    /// Empty type with no members.
    /// </summary>
    public class StoreCharacterCardManager
    {
    }
}
