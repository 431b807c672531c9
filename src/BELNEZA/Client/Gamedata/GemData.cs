using UnityEngine;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Gem
// REFERENCE: gem
// MODEL_CLASS: GemData
// SHARED: False
// CACHE: False
// WRAPPER: GemWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using BELNEZA.Keystone;

    //################################[CLASS_DEFINITION]########################################
    public partial class GemData
    {
        //MEMBER_VARIABLES
        [JsonProperty("id")]
        public String ID;
        [JsonProperty("fid")]
        public String FriendlyName;
        [JsonProperty("did")]
        public String Description;
        [JsonProperty("type")]
        public String Type;
        [JsonProperty("tier")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Tier;
        [JsonProperty("hp")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Health;
        [JsonProperty("str")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Strength;
        [JsonProperty("def")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Defense;
        [JsonProperty("eva")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Evasion;
        [JsonProperty("luk")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Luck;
        [JsonProperty("init")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Initiative;
        [JsonProperty("req_level")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt RequiredLevel;
        [JsonProperty("upcost")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt Upcost;
        [JsonProperty("req_items")]
        public List<GamedataKeyValueStringInteger> RequiredItems;
        [JsonProperty("sell_value")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt SellValue;
        [JsonProperty("socket_cost")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt SocketCost;
        [JsonProperty("remove_cost")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public BELNEZA.Keystone.SafeInt RemoveCost;
    }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
namespace BELNEZA.Client.Gamedata
{
    using System;

    public partial class GemData : IConsumable
    {
        public int _quantity = 1;
        
        public string GetID()
        {
            return this.ID;
        }

        public Consumables.Types ConsumableType()
        {
        return Consumables.Types.Gem;
        }

        public int GetCommonGemQuantity()
        {
            return (int)Mathf.Pow ((float)2, ((int)Tier-1));
        }

        public string GetIcon()
        {
            return "UI/CommonIcons/Gems/icon_"+this.ID;
        }

        public int GetQuantity()
        {
            return _quantity;
        }

        public string GetLocalizedName()
        {
            return LocalizationManager.Instance.Localize(FriendlyName);
        }

        public string GetLocalizedDescription()
        {
            return LocalizationManager.Instance.Localize(Description);
        }

        public int GetSellValue()
        {
            return (int) this.SellValue;
        }

        public String GetStatsText()
        {
            String stats = String.Empty;

            if (this.Health != 0)
                stats += "Health: " + this.Health.ToString() + "\n";
            if (this.Strength != 0)
                stats += "Strength: " + this.Strength.ToString() + "\n";
            if (this.Defense != 0)
                stats += "Defense: " + this.Defense.ToString() + "\n";
            if (this.Evasion != 0)
                stats += "Evasion: " + this.Evasion.ToString() + "\n";
            if (this.Luck != 0)
                stats += "Crit Rate: " + this.Luck.ToString() + "\n";
            if (this.Initiative != 0)
                stats += "Initiative: " + this.Initiative.ToString() + "\n";

            return stats;
        }
    }

}
