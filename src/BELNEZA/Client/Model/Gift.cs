/*
 * Models the gifts, claim results and news the server sends. Gift's display properties turn fields
 * starting with "ID_" into localized text and return the raw value otherwise. Message also fills
 * format placeholders from the payload's msg_args. GiftItem implements IConsumable by keeping only
 * a key and quantity; each other member looks the key up again through Consumables.FindItemByKey
 * and forwards to the matching item or card.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using System;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// This is a llist of gifts including Heroes and inventory for a single user.
    /// </summary>
    public class Gift
    {
        [JsonProperty("_id")]
        public string ID;

        [JsonProperty("_uid")]
        public string UID;

        [JsonProperty("subject")]
        public string _subject;

        [JsonProperty("from")]
        public string _from;

        [JsonProperty("message")]
        public string _message;

        [JsonProperty("orig_items")]
        public List<GiftItem> Items;

        [JsonProperty("timestamp")]
        public long TimeStamp;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("payload")]
        public GiftMessagePayload Payload;

        public string Subject
        {
            get
            {
                // Null, empty or non-key subjects are returned unchanged; From and Message follow
                // the same rule.
                if (!string.IsNullOrEmpty(_subject)
                    && _subject.StartsWith("ID_"))
                    return LocalizationManager.Instance.Localize(_subject);

                return _subject;
            }
        }

        public string From
        {
            get
            {
                if (!string.IsNullOrEmpty(_from)
                    && _from.StartsWith("ID_"))
                    return LocalizationManager.Instance.Localize(_from);

                return _from;
            }
        }

        public string Message
        {
            get
            {
                if (!string.IsNullOrEmpty(_message)
                    && _message.StartsWith("ID_"))
                {
                    // A placeholder with no matching argument throws here and falls back to the
                    // raw message key; a null payload or MsgArgs means no arguments.
                    try
                    {
                        List<object> values = new List<object>();
                        if (Payload != null && Payload.MsgArgs != null)
                            for (int i = 0; i < Payload.MsgArgs.Count; i++)
                                values.Add(Payload.MsgArgs[i]);

                        String str = LocalizationManager.Instance.Localize(_message);
                        // For example, if the key localizes to "Won {0} gems" and MsgArgs is
                        // ["3"], the result is "Won 3 gems". Extra arguments are ignored by
                        // String.Format.
                        return String.Format(str, values.ToArray());
                    }
                    catch (Exception) { }
                }

                return _message;
            }
        }

        public string FormattedTimestamp()
        {
            // "F" is the current culture's full date and long time pattern, applied to the local
            // time converted from the UTC stamp.
            return ClientManager.Instance.GetLocalTimeByUTCTimestamp(TimeStamp).ToString("F");
        }

        public bool IsGuildGift()
        {
            // Exact, case-sensitive match on the server type string; the null check avoids calling
            // Equals on null. The two methods below work the same way.
            return (!string.IsNullOrEmpty(Type) && Type.Equals("guild_offer"));
        }

        public bool IsRainbowRoadGift()
        {
            return (!string.IsNullOrEmpty(Type) && Type.Equals("rainbow_road"));
        }

        public bool IsPvpSeasonGift()
        {
            return (!string.IsNullOrEmpty(Type) && Type.Equals("pvp_seasons"));
        }
    }

    public class GiftItem : IConsumable
    {
        [JsonProperty("k")]
        public string Key;

        [JsonProperty("v")]
        public int Quantity;

        public string GetID()
        {
            return Key;
        }

        public Consumables.Types ConsumableType()
        {
            // Key must name a known item or card, because the lookup result is dereferenced
            // directly here and in the members below.
            return Consumables.FindItemByKey(Key).ConsumableType();
        }

        public string GetIcon()
        {
            return Consumables.FindItemByKey(Key).GetIcon();
        }

        public int GetQuantity()
        {
            return Quantity;
        }

        public string GetLocalizedName()
        {
            return Consumables.FindItemByKey(Key).GetLocalizedName();
        }

        public string GetLocalizedDescription()
        {
            return Consumables.FindItemByKey(Key).GetLocalizedDescription();
        }

        public int GetSellValue()
        {
            return Consumables.FindItemByKey(Key).GetSellValue();
        }
    }

    public class ClaimGiftResponse
    {
        /// <summary>
        /// IDs of the gifts the server reports as claimed.
        /// </summary>
        [JsonProperty("gift_uid")]
        public List<string> giftsClaimed;
    }

    public class GetGiftsResponse
    {
        [JsonProperty("gifts")]
        public List<Gift> Gifts;

        [JsonProperty("news")]
        public List<NewsData> NewsData;

    }

    /// <summary>
    /// Details about gifts ['seasons', 'rainbow_road', 'guild']
    /// </summary>
    public class GiftMessagePayload
    {
        [JsonProperty("user_rank")]
        public int UserRank;

        [JsonProperty("guild_rank")]
        public int GuildRank;

        [JsonProperty("season")]
        public int PvpSeason;

        [JsonProperty("product_id")]
        public string ProductId;

        [JsonProperty("msg_args")]
        public List<string> MsgArgs;
    }
}
