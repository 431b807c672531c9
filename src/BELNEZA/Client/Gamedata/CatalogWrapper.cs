/*
 * Catalog table with a linear lookup by store product id that returns the first match or null.
 */
using BELNEZA.Keystone;

namespace BELNEZA.Client.Gamedata
{
    public class CatalogWrapper : BaseGameData<CatalogData, string> 
    {
		public CatalogData FindByProductId(string productId)
		{   
            for(int i = 0; i < Items.Count; i ++)
            {
                if (Items[i].ProductId == productId)
				{
                    return Items[i];
				}
			}

			return null;
		}
	}
}
