/*
 * Wraps a string-keyed table of ID/Value string pairs and exposes typed getters over it. Most
 * getters go through the Get*Constant helpers, which call FindByPK and return a supplied default
 * when the key is missing or its text does not parse. Several getters then swap in built-in values
 * when that result is zero or not positive. GetConstantByID and GetConstantIntByID scan Items
 * directly instead of using the index. The supported-language list always begins with
 * LocalizationManager.language_abbr[0].
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;

namespace BELNEZA.Client.Gamedata {
	public class ConstantWrapper : BaseGameData<ConstantData, string> {
	    /// <summary>
	    /// Row keys read by GetSupportedLanguages and GetSupportedLanguageFile.
	    /// </summary>
	    private static string SUPPORTED_LANGUAGES_KEY = "supported_lang";
        private static string SUPPORTED_LANGUAGES_FILE_PATTERN = "supported_lang_file_pattern";
        /// <summary>
        /// Built once, when the class is first initialized, and the same list instance is returned
        /// on every fallback, so changes a caller makes to it persist into later calls.
        /// </summary>
        private static List<string> SUPPORTED_DEFAULT = new List<string>() { LocalizationManager.language_abbr[0] };

	    public ConstantWrapper() {}

        /// <summary>
        /// Compares ID with == and returns the first match's Value; a missing ID gives
        /// string.Empty, whereas GetStringConstant gives null.
        /// </summary>
        public string GetConstantByID(string id) {
            for (int i = 0; i < Items.Count; i++) {
                var data = Items[i];
                if (data.ID == id) {
                    return data.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first row whose ID matches and whose Value parses; a matching row with bad
        /// text is passed over and the scan goes on. TryParse resets value to 0 on failure, so no
        /// success means 0.
        /// </summary>
        public int GetConstantIntByID (string id) {
            int value = 0;
            for (int i = 0; i < Items.Count; i++) {
                var data = Items[i];
                if (data.ID == id && int.TryParse(data.Value, out value)) {
                    return value;
                }
            }
            return value;
        }

        /// <summary>
        /// Example: a value of "fr,de" yields [language_abbr[0], "fr", "de"]. Pieces are not
        /// trimmed, so "fr, de" gives " de", and a repeat of the first entry is kept.
        /// </summary>
        public List<string> GetSupportedLanguages() {
            ConstantData constant = FindByPK(SUPPORTED_LANGUAGES_KEY);

            if (constant == null || constant.Value == null) {
                return SUPPORTED_DEFAULT;
            }

            var languages = new List<string>();
            languages.Add(LocalizationManager.language_abbr[0]);
            languages.AddRange(constant.Value.Split(','));
            return languages;
        }

        /// <summary>
        /// The constant is a format string whose {0} becomes language, e.g. "lang_{0}" with "de"
        /// gives "lang_de"; a missing row or value gives null.
        /// </summary>
        public string GetSupportedLanguageFile(string language) {
            ConstantData constant = FindByPK(SUPPORTED_LANGUAGES_FILE_PATTERN);

            if (constant == null || constant.Value == null) {
                return null;
            }
            
            return string.Format(constant.Value, language);
        }

        public double GetEnergyRecoverMinutes() {
            return GetDoubleConstant("energy_recover_minutes", 0);
        }

        public double GetGemToEssencesConversionRate() {
            return GetDoubleConstant("essence_conversion", 0);
        }

        /// <summary>
        /// Zero, negative, missing or unparseable values all fall back to 4 slots.
        /// </summary>
        public int GetMaxPVPChestSlots() {
            int value = GetIntConstant("max_pvp_chest_slots", 0);
            if (value <= 0) {
                value = 4;
            }

            return value;
        }

        public string GetRevivePotionProductId() {
            return GetStringConstant("revive_product_01");
        }

        public string GetRevivePotionBundleId() {
            return GetStringConstant("revive_product_10");
        }

        public string GetRevivePotionItemId() {
            return GetStringConstant("revive_item_id");
        }

        public string GetRainbowRoadRevivePotionItemId() {
            return GetStringConstant("rainbow_road_revive");
        }

        public string GetReviveUpsellProductId() {
            return GetStringConstant("revive_upsell_product");
        }

        public string GetPVERefillItemId() {
            return GetStringConstant("energy_pve_refill_item_id");
        }

        public string GetPVERefillProductId() {
            return GetStringConstant("energy_pve_refill_upsell_product");
        }

        public string GetFinalFTEID() {
            return GetStringConstant("final_fte_id");
        }

        public string GetGachaPullFTEID() {
            return GetStringConstant("fte_gacha_pull_id");
        }

        public string GetCompanionUnlockFTEID() {
            return GetStringConstant("fte_companion_unlock_id");
        }

        public string GetPVPNameFTEID() {
            return GetStringConstant("fte_pvpname_id");
        }

        public string GetGemcraftingFTEGem() {
            return GetStringConstant("fte_gemcrafting_gem");
        }

        public string GetPVPBattleLoadingTooltip() {
            return GetStringConstant("tooltip_pvp_battle_loading");
        }
        
        public string GetNormalBattleLoadingTooltip() {
            return GetStringConstant("tooltip_normal_battle_loading");
        }

        public string GetPVPChestTokenId() {
            return GetStringConstant("PVP_CHEST_TIMER_TOKEN_ID");
        }

        public string GetStarChestTokenId() {
            return GetStringConstant("PVP_STAR_TIMER_TOKEN_ID");
        }

        public string GetPVPStarChestRecipe() {
            return GetStringConstant("pvp_star_chest_recipe");
        }

        public string GetFreeTreeSub() {
            return GetStringConstant("free_tree_subscription_product_id");
        }

        public string GetPaidTreeSub() {
            return GetStringConstant("paid_tree_subscription_product_id");
        }

        public string GetPVPChestRecipePrefix() {
            return GetStringConstant("pvp_chest_recipes_prefix");
        }

        /// <summary>
        /// These count and length getters have no fallback, so a missing or unparseable key comes
        /// back as 0.
        /// </summary>
        public int GetStarChestRequiredCount() {
            return GetIntConstant("pvp_star_chest_required_count", 0);
        }

        public int GetMaxChatMessageLength() {
            return GetIntConstant("max_chat_message_length", 0);
        }

        public int GetGuildCreationEssenceCost() {
            return GetIntConstant("guild_essence_create_cost", 0);
        }

        public string GetGuildNameRegexExpression() {
            return GetStringConstant("guild_regex_csharp");
        }

        public string GetUsernameRegexExpression() {
            return GetStringConstant("nickname_regex_csharp");
        }

        public string GetCardDonationTimerTokenId() {
            return GetStringConstant("DONATION_TIMER_TOKEN_ID");
        }

        public int GetDonationRequestHighestRarity() {
            return GetIntConstant("donation_request_highest_rarity", 0);
        }

        public int GetUsernameMinLength() {
            return GetIntConstant("nickname_min_length", 0);
        }

        public int GetUsernameMaxLength() {
            return GetIntConstant("nickname_max_length", 0);
        }

        public int GetGuildNameMinLength() {
            return GetIntConstant("guild_min_name_size", 0);
        }

        public int GetGuildNameMaxLength() {
            return GetIntConstant("guild_max_name_size", 0);
        }

        /// <summary>
        /// Zero, negative, missing or unparseable values give 40 seconds.
        /// </summary>
        public int GetPVPMatchSendAsyncTimeoutSeconds() {
            int value = GetIntConstant("match_request_max_timeout_seconds", 0);
            if (value <= 0) {
                return 40;
            }
            return value;
        }

        /// <summary>
        /// Zero, negative, missing or unparseable values give 60 seconds.
        /// </summary>
        public int GetPVPFriendlyBattleTimeout() {
            int value = GetIntConstant("friendly_match_request_max_timeout_seconds", 0);
            if (value <= 0) {
                return 60;
            }
            return value;
        }

        /// <summary>
        /// Only exactly 0, which includes a missing or unparseable key, becomes 10; a negative
        /// configured value is returned unchanged.
        /// </summary>
        public int GetPrismShopBuyMultipleAmount() {
            int value = GetIntConstant("prism_shop_multi_qty", 0);
            if (value == 0) {
                value = 10;
            }
            return value;
        }

        /// <summary>
        /// Same rule as the quantity above: only 0 becomes 30, and negatives pass through.
        /// </summary>
        public int GetPrismShopBuyMultipleDiscount() {
            int value = GetIntConstant("prism_shop_multi_discount_percentage", 0);
            if (value == 0) {
                value = 30;
            }
            return value;
        }

        /// <summary>
        /// Only 0 is replaced here: by 24, as the next two getters replace it by 6 and 90.
        /// </summary>
        public int GetRMATimerAmount() {
            int value = GetIntConstant("rma_timer", 0);
            return value == 0 ? 24 : value;
        }

        public int GetRMALevelRequirement() {
            int value = GetIntConstant("rma_lvl_req", 0);
            return value == 0 ? 6 : value;
        }

        /// <summary>
        /// Any positive integer enables; 0, negatives, a missing key or non-integer text such as
        /// "true" all disable.
        /// </summary>
        public bool IsRMAEnabled() {
            int value = GetIntConstant("rma_enabled", 0);
            return value > 0 ? true : false;
        }

        public int GetHeartbeatTimeout() {
            int value = GetIntConstant("heartbeat_timeout", 0);
            return value == 0 ? 90 : value;
        }

        /// <summary>
        /// Returns null for a missing key, but otherwise the stored Value, which may itself be
        /// null.
        /// </summary>
        public string GetStringConstant(string key) {
            ConstantData constant = FindByPK (key);
            if (constant == null) {
                return null;
            }

            string value = constant.Value;

            return value;
        }

        /// <summary>
        /// TryParse overwrites value with 0 when it fails, so the explicit reset is what makes null
        /// or bad text yield defaultValue. Decimals such as "1.5" are rejected and also give the
        /// default.
        /// </summary>
        public int GetIntConstant(string key, int defaultValue = 0) {
            ConstantData constant = FindByPK (key);
            if (constant == null) {
                return defaultValue;
            }

            string valueStr = constant.Value;
            int value = defaultValue;
            if (!int.TryParse(valueStr, out value)) {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// float and double parsing here follow the device's current culture, so the same text can
        /// parse to different numbers under different locales.
        /// </summary>
        public float GetFloatConstant(string key, float defaultValue = 0.0f) {
            ConstantData constant = FindByPK (key);
            if (constant == null) {
                return defaultValue;
            }

            string valueStr = constant.Value;
            float value = defaultValue;
            if (!float.TryParse(valueStr, out value)) {
                value = defaultValue;
            }

            return value;
        }

        public double GetDoubleConstant(string key, double defaultValue = 0.0) {
            ConstantData constant = FindByPK (key);
            if (constant == null) {
                return defaultValue;
            }

            string valueStr = constant.Value;
            double value = defaultValue;
            if (!double.TryParse(valueStr, out value)) {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Matches "true" or "false" in any letter case, ignoring surrounding whitespace; "1" or
        /// "yes" give the default.
        /// </summary>
        public bool GetBoolConstant(string key, bool defaultValue = false) {
            ConstantData constant = FindByPK (key);
            if (constant == null) {
                return defaultValue;
            }

            string valueStr = constant.Value;
            bool value = defaultValue;
            if (!bool.TryParse(valueStr, out value)) {
                value = defaultValue;
            }

            return value;
        }
    }

    /// <summary>
    /// Both fields are strings, so numeric and boolean constants are parsed again on every read by
    /// the getters above.
    /// </summary>
    public class ConstantData {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("value")]
        public string Value;
    }
}
