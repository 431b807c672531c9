/*
 * Holds two tables: items keyed by string ID and item types keyed by integer ID, both implementing
 * IConsumable. An item's Type is the integer key into the item-type table and is also cast to
 * Consumables.Types. An item without its own icon borrows its type's. Types 6, 7 and 8 take their
 * localized text from the item rows keyed "sc", "hc" and "pc". Both classes reach the shared
 * tables and the localizer through ServiceLocator at call time.
 */
using System;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;

namespace BELNEZA.Client.Gamedata
{
	public class ItemsWrapper : BaseGameData <ItemData, string>
    {
        public ItemsWrapper () { }
	}

     public class ItemTypesWrapper : BaseGameData<ItemTypeData, int> {
		public ItemTypesWrapper() {}
	}

    public class ItemData : IConsumable
    {
        // PK
        [JsonProperty("id")]
        public string ID;
        [JsonProperty("fid")]
        public string FriendlyName;
        [JsonProperty("did")]
        public string Description;
        [JsonProperty("type")]
        public int Type;
        [JsonProperty("item_id")]
        public string ItemId;
        /// <summary>
        /// qty, amt and sell_value pass through SafeIntJsonConverter into SafeInt fields, which
        /// GetQuantity and GetSellValue hand back as int.
        /// </summary>
        [JsonProperty("qty")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt Quantity;
        [JsonProperty("amt")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt Amount;
        [JsonProperty("sell_value")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt SellValue;
        [JsonProperty("icon")]
        public string Icon;
        [JsonProperty("is_hidden")]
        public bool IsHidden;

        [JsonProperty("card_path")]
        public string CardPath;

        public string GetID()
        {
            return this.ID;
        }

        /// <summary>
        /// Prefixes a resource folder to the icon name. When Icon is null, it uses the icon of the
        /// ItemTypes row whose ID equals Type, or returns null if there is none; e.g. a type icon
        /// of "x" gives "Hail/CommonIcons/x". An empty Icon is not null and yields the bare folder.
        /// </summary>
        public string GetIcon()
        {
            if (this.Icon == null)
            {
                var type = ServiceLocator.Get<IGamedataProvider>().Gamedata.ItemTypes.FindByPK(this.Type);
                if (type == null)
                {
                    return null;
                }
                return "Hail/CommonIcons/" + type.Icon; 
            }
            return "Hail/CommonIcons/" + this.Icon;
        }

        /// <summary>
        /// The cast is unchecked: a Type with no matching enum member still converts, to an unnamed
        /// value.
        /// </summary>
        public Consumables.Types ConsumableType()
        {
            return (Consumables.Types)this.Type;
        }

        public int GetQuantity()
        {
            return this.Quantity;
        }

        /// <summary>
        /// Copies every field except Amount, IsHidden and CardPath, which keep their defaults in
        /// the copy.
        /// </summary>
        public ItemData Clone()
        {
            return new ItemData
            {
                ID=ID,
                FriendlyName=FriendlyName,
                Description=Description,
                Type=Type,
                ItemId=ItemId,
                Quantity=Quantity,
                Icon=Icon,
                SellValue=SellValue
            };
        }

        /// <summary>
        /// FriendlyName and Description are passed as keys to whichever ILocalizationProvider is
        /// registered.
        /// </summary>
        public string GetLocalizedName()
        {        
            return ServiceLocator.Get<ILocalizationProvider>().Localize(this.FriendlyName);
        }

        public string GetLocalizedDescription()
        {
            return ServiceLocator.Get<ILocalizationProvider>().Localize(this.Description);
        }

        public int GetSellValue ()
        {
            return this.SellValue;
        }
    }

    /// <summary>
    /// Quantity has a private setter and no JsonProperty, so Newtonsoft leaves it at 0 on table
    /// rows; ValueOf builds a copy that carries a given quantity.
    /// </summary>
    public class ItemTypeData : IConsumable {
        // PK
        [JsonProperty("id")]
        public int ID;
        
        [JsonProperty("desc")]
        public string Description;
        
        [JsonProperty("icon")]
        public string Icon;

        public int Quantity { get; private set; }

        /// <summary>
        /// Returns a new object copying ID, Description and Icon from data, leaving the table row
        /// unchanged.
        /// </summary>
        public static ItemTypeData ValueOf(ItemTypeData data, int quantity) {
            return new ItemTypeData() {
                ID = data.ID,
                Description = data.Description,
                Icon = data.Icon,
                Quantity = quantity
            };
        }

        public string GetID() {
            return this.ID.ToString();
        }

        public string GetIcon() {
            return "Hail/CommonIcons/" + this.Icon; 
        }

        /// <summary>
        /// The type ID itself is the enum value.
        /// </summary>
        public Consumables.Types ConsumableType() {
            return (Consumables.Types)this.ID;
        }

        public int GetQuantity() {
            return this.Quantity;
        }

        /// <summary>
        /// Any ID other than 6, 7 or 8, or a missing mapped item row, falls back to the raw,
        /// unlocalized Description.
        /// </summary>
        public string GetLocalizedName() {
            ItemData itemData = GetItemData();
            if (itemData != null) {
                return itemData.GetLocalizedName();
            }
            return Description;
        }

        public string GetLocalizedDescription() {
            ItemData itemData = GetItemData();
            if (itemData != null) {
                return itemData.GetLocalizedDescription();
            }
            return Description;
        }

        public int GetSellValue() {
            return 0; //default
        }

        /// <summary>
        /// Maps three type IDs to fixed item keys; any other ID leaves itemKey empty, so no lookup
        /// happens and null is returned.
        /// </summary>
        private ItemData GetItemData() {
            ItemData itemData = null;
            string itemKey = string.Empty;
            switch(this.ID) {
                case 6:
                    itemKey = "sc";
                break;
                case 7:
                    itemKey = "hc";
                break;
                case 8:
                    itemKey = "pc";
                break;
            }

            if (!string.IsNullOrEmpty(itemKey)) {
                itemData = ServiceLocator.Get<IGamedataProvider>().Gamedata.Items.FindByPK(itemKey);
            }

            return itemData;
        }
    }
}
