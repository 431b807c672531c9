/*
 * Deserialized guild summary plus display helpers. The guild type arrives as a raw int and is
 * exposed as a GuildTypes enum. Region and user status are turned into localization keys and
 * resolved through LocalizationManager.
 */
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// The main guild data structure.
    /// </summary>
    public class Guild
    {
        [JsonProperty("_id")] public string ID;
        [JsonProperty("name")] public string Name;
        [JsonProperty("trophies")] public string Trophies;
        [JsonProperty("leader")] public string LeaderNickname;
        [JsonProperty("g_type")] public int _guildType;
        [JsonProperty("max_users")] public int MaxUsers;
        [JsonProperty("tot_users")] public int TotalUsers;
        [JsonProperty("message")] public string Message;
        [JsonProperty("icon")] public string Icon;
        [JsonProperty("region")] public string Region;
        [JsonProperty("min_points")] public int MinPoints;
        [JsonProperty("online_users")] public int OnlineUsers;
        [JsonProperty("global_pos")] public int GlobalPosition;
        [JsonProperty("xp")] public int Xp;
        [JsonProperty("level")] public int Level;
        // weekly donations
        [JsonProperty("w_don")] public int WeeklyDonations;

        public GuildTypes GuildType
        {
            // The cast does no range check, so an unexpected number becomes an undefined
            // GuildTypes value instead of failing.
            get { return (GuildTypes) _guildType; }
        }

        public string GetLocalizedRegion()
        {
            var data = GamedataManager.Instance.Gamedata.GuildLocations.FindByPK(Region);
            // A null or unknown region code falls back to the ID_GUILD_REGION_CA text rather than
            // showing nothing.
            if (data == null)
                return LocalizationManager.Instance.Localize("ID_GUILD_REGION_CA");

            return LocalizationManager.Instance.Localize(data.Text);
        }
    }

    public class GuildsHelper
    {
        public static string GetLocalizedGuildUserStatus(GuildUserStatus status)
        {
            // The key is the prefix plus the enum member name, so renaming a GuildUserStatus
            // member changes the key looked up; an undefined value formats as its number.
            var id = "ID_GUILD_USER_STATUS_" + status.ToString();
            return LocalizationManager.Instance.Localize(id);
        }
    }
}
