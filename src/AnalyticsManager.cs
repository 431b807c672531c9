/*
 * Collects player analytics events as key/value dictionaries and reports purchases to the Tune and
 * Facebook SDKs. A single instance registers itself as Instance in Awake. SetupUserId has to run
 * before any Report method does anything, because each one returns early when the stored user id
 * is empty or when Setup.ShouldCallServer is false. Most Report methods fill event-specific keys
 * and then call AddCommonEvents. That method appends shared fields such as game data version,
 * currency balances, per-gem totals from GetGemBalance, social group and player level.
 */
using System;
using System.Collections.Generic;


using BELNEZA.Client;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Each field is copied by ReportRankEvent into the event key of the same name; rank_type
    /// defaults to "placeholder".
    /// </summary>
    public class RankInfo
    {
        public string rank_type = "placeholder";
        public int rank_minor_change = 0;
        public int rank_major_change = 0;
        public int rank_minor_balance = 0;
        public int rank_major_balance = 0;
    }

    /// <summary>
    /// Holds one battle's results. ReportBattleResultsEvent copies every field except c_loadout
    /// under a key of the same name, and joins c_loadout into a single string.
    /// </summary>
    public class BattleResultInfo
    {
        public string battle_type = string.Empty;
        public string battle_target = string.Empty;
        public string battle_target_player_id = "placeholder";
        public bool result_is_win = false;
        public int result_value = 0;
        public int result_duration = 0;
        public int c_character_might = 0;
        public int c_character_gems = 0;
        public int c_character_level = 0;
        public string c_character = string.Empty;
        public List<string> c_loadout = new List<string>();
        public int c_innate_abilities_used = 0;
        public int c_other_abilities_used = 0;
        public int c_revives_used = 0;
        public float c_average_framerate = 0.0f;
        public int c_mana_used = 0;
        public int c_energy_gained = 0;
        public int c_waves_cleared = 0;
        public int c_campaign_energy = 0;
        public int c_player_went_first = 0;
    }

    public static AnalyticsManager Instance
    {
        get { return _instance; }
    }

    private static AnalyticsManager _instance;
    string userId = string.Empty;
    string battleId = string.Empty;

    /// <summary>
    /// Each Awake overwrites the static reference, so when several instances exist, Instance
    /// returns the most recently awakened one.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    #region external functions related to analytics

    /// <summary>
    /// Until this runs, userId stays empty and every Report method returns without building an
    /// event.
    /// </summary>
    public void SetupUserId()
    {
        userId = BELNEZA.Client.ClientManager.Instance.User.Id;
    }

    /// <summary>
    /// PVP and PVE battles use the service's match id. Other game types build an id from the user
    /// id and the current UTC time; for example, user id u1 gives "u1-" followed by the time's
    /// ToString output. This relies on SetupUserId having run first, otherwise the id starts with
    /// "-".
    /// </summary>
    public void SetupUserBattleId()
    {
        switch (HailGame.Instance.GameType)
        {
            case HailGame.GameTypes.PVP:
            case HailGame.GameTypes.PVE:
                battleId = BELNEZA.Client.ClientManager.Instance.PVPService.MatchID;
                break;
            default:
                battleId = userId + "-" + BELNEZA.Client.ClientManager.Instance.GetUTCTime().ToString();
                break;
        }
    }

    public void ReportActivityEvent(string action, string target)
    {
        if (!Setup.ShouldCallServer())
            return;

        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("action", action);
        eventSrc.Add("target", target);

        AddCommonEvents(eventSrc);
    }

    public void ReportFunnelEvent(string id, string step, bool skipped = false)
    {
        if (!Setup.ShouldCallServer())
            return;
     
        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("funnel_id", id);
        eventSrc.Add("funnel_step", step);
        eventSrc.Add("c_skipped", skipped);

        AddCommonEvents(eventSrc);
    }

    public void ReportProgressionEvent(string id, int major_balance = 0, int minor_balance = 0
                                        , int major_advancement = 0, int minor_advancement = 0, string tgt = "")
    {
		if (!Setup.ShouldCallServer())
			return;
        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("prog_type", id);
        eventSrc.Add("developer_player_id", userId);
        // A null or empty target is reported as the literal "placeholder", so the prog_target key
        // is present in every progression event.
        if (!string.IsNullOrEmpty(tgt))
        {
            eventSrc.Add("prog_target", tgt);
        }
        else
        {
            eventSrc.Add("prog_target", "placeholder");
        }
        eventSrc.Add("prog_major_balance", major_balance);
        eventSrc.Add("prog_minor_balance", minor_balance);
        eventSrc.Add("prog_major_advancement", major_advancement);
        eventSrc.Add("prog_minor_advancement", minor_advancement);

        AddCommonEvents(eventSrc);
    }

    public void ReportRankEvent(RankInfo rankInfo)
    {
        if (!Setup.ShouldCallServer())
            return;

        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("rank_type", rankInfo.rank_type);
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("rank_minor_change", rankInfo.rank_minor_change);
        eventSrc.Add("rank_minor_balance", rankInfo.rank_minor_balance);
        eventSrc.Add("rank_major_change", rankInfo.rank_major_change);
        eventSrc.Add("rank_major_balance", rankInfo.rank_major_balance);

        AddCommonEvents(eventSrc);
    }

    void DisplayDebugInfo(string infoEvent, Dictionary<string, object> info)
    {
    }

    public void ReportBattleResultsEvent(BattleResultInfo battleResultInfo)
    {
        if (!Setup.ShouldCallServer())
            return;

        if (string.IsNullOrEmpty(userId))
        {
            return;
        }
        // Each card is followed by a semicolon, so ["a","b"] becomes "a;b;" and an empty loadout
        // becomes an empty string.
        string loadoutCards = string.Empty;
        for (int i = 0; i < battleResultInfo.c_loadout.Count; ++i)
        {
            loadoutCards += (battleResultInfo.c_loadout[i] + ";");
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("battle_id", battleId);
        eventSrc.Add("battle_type", battleResultInfo.battle_type);
        eventSrc.Add("battle_target", battleResultInfo.battle_target);
        eventSrc.Add("battle_target_player_id", battleResultInfo.battle_target_player_id);
        eventSrc.Add("result_is_win", battleResultInfo.result_is_win);
        eventSrc.Add("result_value", battleResultInfo.result_value);
        eventSrc.Add("result_duration", battleResultInfo.result_duration);
        eventSrc.Add("c_character", battleResultInfo.c_character);
        eventSrc.Add("c_loadout", loadoutCards);
        eventSrc.Add("c_character_level", battleResultInfo.c_character_level);
        eventSrc.Add("c_character_might", battleResultInfo.c_character_might);
        eventSrc.Add("c_character_gems", battleResultInfo.c_character_gems);
        eventSrc.Add("c_energy_gained", battleResultInfo.c_energy_gained);
        eventSrc.Add("c_waves_cleared", battleResultInfo.c_waves_cleared);
        eventSrc.Add("c_mana_used", battleResultInfo.c_mana_used);
        eventSrc.Add("c_campaign_energy", battleResultInfo.c_campaign_energy);
        eventSrc.Add("c_average_framerate", battleResultInfo.c_average_framerate);
        eventSrc.Add("c_revives_used", battleResultInfo.c_revives_used);
        eventSrc.Add("c_innate_abilities_used", battleResultInfo.c_innate_abilities_used);
        eventSrc.Add("c_other_abilities_used", battleResultInfo.c_other_abilities_used);
        eventSrc.Add("c_player_went_first", battleResultInfo.c_player_went_first);

        AddCommonEvents(eventSrc);
    }

    /// <summary>
    /// Sums the quantities of every inventory gem whose ID contains prefix anywhere, using a
    /// case-sensitive ordinal match. For example, two gems whose IDs contain "ruby" with quantities
    /// 3 and 2 give 5. A short prefix such as "dia" counts any ID containing those letters.
    /// </summary>
    public int GetGemBalance(string prefix)
    {
        List<BELNEZA.Client.Model.InventoryItem> gems = InventoryManager.Instance.Inventory.Gems;
        int balance = 0;
        for (int i = 0; i < gems.Count; ++i)
        {
            if (gems[i].ID.Contains(prefix))
            {
                balance += gems[i].Quantity;
            }
        }
        return balance;
    }

    /// <summary>
    /// Modifies src in place with Dictionary.Add. If a caller has already put one of these keys
    /// into src, the call throws ArgumentException; socialgroup_id is the exception because it is
    /// checked first.
    /// </summary>
    public void AddCommonEvents(Dictionary<string, object> src)
    {
        src.Add("c_gamedata_version", GamedataManager.Instance.Version);
        // LastIAP is cast to int before the float cast, which drops any fractional part: 12.7
        // becomes 12 and is stored as 12.0f.
        src.Add("c_last_iap_time", (float)((int)ClientManager.Instance.UserStat.LastIAP));
        src.Add("c_essence_balance", (int)ClientManager.Instance.UserStat.SoftCurrency);
        src.Add("c_emeralds_balance", ClientManager.Instance.UserStat.TotalPremiumCurrency);
        src.Add("c_gem_ruby_balance", GetGemBalance("ruby"));
        src.Add("c_gem_sapph_balance", GetGemBalance("sapph"));
        src.Add("c_gem_amet_balance", GetGemBalance("amet"));
        src.Add("c_gem_topaz_balance", GetGemBalance("topaz"));
        src.Add("c_gem_opal_balance", GetGemBalance("opal"));
        src.Add("c_gem_dia_balance", GetGemBalance("dia"));

        // The ContainsKey check lets a caller supply its own socialgroup_id. Otherwise the user's
        // guild id is used, or "placeholder" when that id is null or empty.
        if (!src.ContainsKey("socialgroup_id"))
        {
            if (string.IsNullOrEmpty(ClientManager.Instance.UserStat.GuildId))
            {
                src.Add("socialgroup_id", "placeholder");
            }
            else
            {
                src.Add("socialgroup_id", ClientManager.Instance.UserStat.GuildId);
            }
        }

        int uniqueCards = 0;

        src.Add("c_cards_owned", uniqueCards);
        src.Add("c_player_level", (int)ClientManager.Instance.UserStat.Level);
    }

    public void ReportUserEvent(string userName)
    {
        if (!Setup.ShouldCallServer())
            return;

        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("c_gamedata_version", GamedataManager.Instance.Version);
        eventSrc.Add("username", userName);
    }

    public void ReportChatEvent(string chatChannel, string guildId, int messageLength)
    {
        if (!Setup.ShouldCallServer())
            return;

        if (string.IsNullOrEmpty(userId))
        {
            return;
        }

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("chat_channel_type", chatChannel);
        eventSrc.Add("chat_length", messageLength);

        AddCommonEvents(eventSrc);
    }

    public void ReportGuildEvent()
    {
    }

    public void ReportRevenueEvent(BELNEZA.Client.Model.Product p, string receipt)
    {
		if (!Setup.ShouldCallServer())
			return;
		
		if (string.IsNullOrEmpty(userId))
		{
			return;
		}

        // The purchase is sent to the Tune and Facebook SDKs right away, with the product's price
        // and currency and an item count of 1. This happens only after both early-return guards
        // pass and before the analytics dictionary is built.
        TuneSDK.Tune.MeasureEvent(new TuneSDK.TuneEvent("purchase") { revenue = p.ProductInfo.price_val, currencyCode = p.ProductInfo.currency });
        Dictionary<string, object> @params = new Dictionary<string, object>();
        @params[Facebook.Unity.AppEventParameterName.NumItems] = 1;
        @params[Facebook.Unity.AppEventParameterName.ContentType] = "iap";
        @params[Facebook.Unity.AppEventParameterName.ContentID] = p.ProductInfo.id;
        @params[Facebook.Unity.AppEventParameterName.Currency] = p.ProductInfo.currency;
        Facebook.Unity.FB.LogPurchase((float)p.ProductInfo.price_val, p.ProductInfo.currency, @params);

        Dictionary<string, object> eventSrc = new Dictionary<string, object>();
        eventSrc.Add("developer_player_id", userId);
        eventSrc.Add("current_balance", ClientManager.Instance.UserStat.TotalPremiumCurrency);

        AddCommonEvents(eventSrc);
    }
    #endregion
}
