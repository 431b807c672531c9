/*
 * Reads a chest's soft currency, total card count and guaranteed counts per rarity from a
 * product's payload. It turns the payload into text and deserializes it under a "chest" key, and
 * returns null when any step is missing.
 */
using Newtonsoft.Json;
using BELNEZA.Client.Model;

namespace BELNEZA.Client
{
	public class ChestDataWrapper
	{
		[JsonProperty("chest")]
		public ChestData ChestData;
    }

    public class ChestData
    {
        [JsonProperty("sc")]
        public string SoftCurrency;
        [JsonProperty("t_cards")]
        public int TotalCards;
        [JsonProperty("g_rar")]
        public int[] GuaranteedCountForRarity;

		public static ChestData GetChestDataForProduct(Product product)
		{
			if (product == null || product.Payload == null)
			{
				return null;
			}

			// The payload is expected to print as JSON text for the deserializer below.
			string jsonString = product.Payload.ToString();

			if (string.IsNullOrEmpty(jsonString))
			{
				return null;
			}

			ChestDataWrapper chestDataWrapper = JsonConvert.DeserializeObject<ChestDataWrapper>(jsonString);
			if (chestDataWrapper == null)
			{
				return null;
			}
			return chestDataWrapper.ChestData;
		}
    }
}
