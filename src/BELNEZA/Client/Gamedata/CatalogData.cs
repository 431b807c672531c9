/*
 * Store catalog entry mapped from JSON, with helpers that localize its display strings through the
 * service locator and build its icon resource path. Its ProductContents field is kept as an
 * untyped object. ProductContents.GetProductContents turns such an object into a typed list by
 * printing it to text and deserializing that text.
 */
using System.Collections.Generic;

using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;


using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata
{
    public class CatalogData
	{
		[JsonProperty("id")]
		public string ID;
		[JsonProperty("product_id")]
		public string ProductId;
		[JsonProperty("orig_prod")]
		public string OriginalProduct;
		[JsonProperty("ec_id")]
		public string ECId;
		[JsonProperty("product_desc")]
		public string ProductDesc;
		[JsonProperty("icon")]
		public string Icon;
		[JsonProperty("category")]
		public string Category;
        [JsonProperty("box_name")]
        public string FriendlyName;
		[JsonProperty("box_desc")]
		public string FriendlyDesc;
		[JsonProperty("growth")]
		public string Growth;
        [JsonProperty("product_contents")]
        public object ProductContents;

        public string GetLocalizedName()
        {
            // The provider is fetched from ServiceLocator on each call rather than stored.
            return ServiceLocator.Get<ILocalizationProvider>().Localize(FriendlyName);
        }

		public string GetLocalizedDesc()
		{
			return ServiceLocator.Get<ILocalizationProvider>().Localize(FriendlyDesc);
		}

		public string GetLocalizedProductDesc()
		{
			return ServiceLocator.Get<ILocalizationProvider>().Localize(ProductDesc);
		}

		public string GetIconPath()
		{
			// The icon name is appended to a fixed folder, so a null Icon gives just the folder
			// path.
			return "Hail/CommonIcons/" + Icon;
		}
	}

	public class ProductContents
	{
        [JsonProperty("id")]
        public string Id;
		[JsonProperty("value")]
		public string Value;
		[JsonProperty("loc_t")]
		public string TypeLocId;
		[JsonProperty("loc_f")]
		public string LocFormat;
		
		public static List<ProductContents> GetProductContents(object productContentsObj)
		{
			if (productContentsObj == null)
			{
				return null;
			}

			// ToString is expected to produce a JSON array. Null input or empty text returns null
			// rather than an empty list.
			string jsonString = productContentsObj.ToString();

			if (string.IsNullOrEmpty(jsonString))
			{
				return null;
			}
			
			List<ProductContents> productContents = JsonConvert.DeserializeObject<List<ProductContents>>(jsonString);
			return productContents;
		}
	}
}
