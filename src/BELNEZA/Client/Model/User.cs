/*
 * User carries the account identity, login credentials and device details that the client sends to
 * the server. Each constructor or static login factory sets one kind of credential and then calls
 * UpdateUserInfo, which stamps time zone, platform, push token, locale and hardware details.
 * UserStat mirrors the player's server-side stats, storing most numbers as SafeInt through
 * SafeIntJsonConverter, and exposes derived values such as the combined premium balance and a
 * clamped win streak. Energy is stored as a recovery timestamp and a maximum. EnergyInfo turns
 * those into current energy by comparing them with ClientManager's UTC time and the recovery
 * interval from game data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Client.Service;
using UnityEngine;

namespace BELNEZA.Client.Model{
    public class User {
        // Where an account signs in from.
        public enum AccountSource
        {
            GOOGLE_PLAY,
        }

        [JsonProperty("_id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("nickname")]
        public string Nickname;
        [JsonProperty("sel_chr")]
        public string SelectedCharacter;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("password")]
        public string Password;
        [JsonProperty("tz")]                // Time Zone, important for when to reset a user's daily stats
        public int TimeZone;
        [JsonProperty("platform")]
        public string Platform;
        [JsonProperty("push_token")]
        public string PushToken;
        [JsonProperty("lang")]
        public string Language;
        [JsonProperty("country")]
        public string Country;
        [JsonProperty("tags")]
        public List<string> Tags;

        [JsonProperty("facebook")]          // Auth data (OAuth) from Facebook
        public UserAuthService Facebook;
        [JsonProperty("gamecenter")]        // Auth data from Game Center
        public UserAuthService GameCenter;
        [JsonProperty("google")]            // Auth data from Google
        public UserAuthService Google;

        [JsonProperty("device_config")]     // Device configuration information
        public DeviceConfig DeviceConfig;

        [JsonProperty("guest")]
        public bool Guest;

        [JsonProperty("created_at")]
        public int CreatedAt;

        [JsonProperty("fy_id")]             // FyberSDK
        public string FyId;

        [JsonProperty("monthly_logins")]
        public int MonthlyLogins;

        [JsonProperty("total_daily_logins")]
        public int TotalDailyLogins;

        [JsonProperty("shash")]
        public string ShortHash;
        /// <summary>
        /// JsonIgnore keeps this out of serialized JSON, so it lives only on the client. The
        /// access-token constructor sets it.
        /// </summary>
        [JsonIgnore]
        public string GuestToken;

        [JsonProperty("push_reward")]
        public bool PushRewarded;

        public int _expireTokenMin;

        /// <summary>
        /// GameCenterLogin and GooglePlayLogin fill these two fields. They are plain fields, unlike
        /// the Facebook credential, which is held in a UserAuthService.
        /// </summary>
        public GameCenterInfo _gcInfo;
        public string _gpToken;

        /// <summary>
        /// Used by JSON deserialization and by the static factories. Unlike the other two
        /// constructors, it does not call UpdateUserInfo, so device fields stay empty until a
        /// factory does.
        /// </summary>
        public User(){}

        public User( string email, string password ){
            Email = email;
            Password = password;
            UpdateUserInfo();
        }

        public User( string accessToken ){
            GuestToken = accessToken;
            UpdateUserInfo();
        }

        /// <summary>
        /// Returns the part before the first '#'. "Ace#1234" gives "Ace", "#77" gives an empty
        /// string, and null or empty input comes back unchanged.
        /// </summary>
        public static string GetDisplayName( string nickname ){
            if(!string.IsNullOrEmpty( nickname )){
                string[] splitName = nickname.Split('#');
                if(splitName.Length > 0){
                    nickname = splitName[0];
                }
            }
            return nickname;
        }

        protected void UpdateUserInfo(){
            // The full name System.TimeZone is needed because this class's own TimeZone field
            // hides the type name. The int cast cuts the offset to whole hours, so +5:30 becomes 5
            // and -3:30 becomes -3.
            TimeZone = (int)System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
            Platform = ClientManager.Instance.Platform();
            PushToken = ClientManager.Instance.DeviceToken();
            Language = LocalizationManager.Locale;
            Country = LocalizationManager.Instance.GetCountryCode();
            // A new DeviceConfig replaces any earlier one on each call, and Pixels is not
            // assigned, so it reads 0 afterwards.
            DeviceConfig = new DeviceConfig();
            DeviceConfig.Model = SystemInfo.deviceModel;
            DeviceConfig.OS = Keystone.Utils.GetOperatingSystem(); // since you could have a Mac processor running Windows we need to specify here
            DeviceConfig.Ram = SystemInfo.systemMemorySize;
            DeviceConfig.GPU = SystemInfo.graphicsDeviceName;
            DeviceConfig.CPU = SystemInfo.processorType;

            // _expireTokenMin changes only when this debug flag is on; otherwise it keeps its
            // current value.
            if(Setup.ServerDebugSlowAndErrorsEnabled){
                _expireTokenMin = 7; // change to 7 sec when testing
            }
        }

        /// <summary>
        /// Each factory starts from the parameterless constructor, sets only its own credential,
        /// and then calls UpdateUserInfo. GuestUser sets no credential at all.
        /// </summary>
        public static User FacebookLogin( string accessToken ){
            User user = new User();
            user.Facebook = new UserAuthService();
            user.Facebook.Token = accessToken;
            user.UpdateUserInfo();
            return user;
        }

        public static User GameCenterLogin( GameCenterInfo info ){
            User user = new User();
            user._gcInfo = info;
            user.UpdateUserInfo();
            return user;
        }

        /// <summary>
        /// This is the only factory that also sets Name.
        /// </summary>
        public static User GooglePlayLogin( string token, string name ){
            User user = new User();
            user.Name = name;
            user._gpToken = token;
            user.UpdateUserInfo();
            return user;
        }

        public static User GuestUser(){
            User user = new User();
            user.UpdateUserInfo();
            return user;
        }
    }

    public class UserAuthService {
        [JsonProperty("id")]
        public string ID;
        [JsonProperty("token")]
        public string Token;

        public UserAuthService(){ }
    }

    public class DeviceConfig{
        [JsonProperty("model")]
        public string Model;
        [JsonProperty("gpu")]
        public string GPU;
        [JsonProperty("cpu")]
        public string CPU;
        [JsonProperty("os")]
        public string OS;
        [JsonProperty("ram")]
        public int Ram;
        [JsonProperty("pixels")]    // Screen pixel count (width * height)
        public int Pixels;
    }

    public class UserSettings{
        [JsonProperty("lang")]
        public string Language;
        [JsonProperty("fte")]
        public List<string> FTE;
        [JsonProperty( "rate" )]
        public bool RateMyAppComplete;

        /// <summary>
        /// Starts as a new Options, so every volume is 1 when the server sends no "options" key.
        /// </summary>
        [JsonProperty("options")]
        public Options Options = new Options();
    }

    public class Options{
        [JsonProperty("music")]
        public float musicVol = 1f;
        [JsonProperty("sfx")]
        public float sfxVol = 1f;
        [JsonProperty("ambience")]
        public float ambienceVol = 1f;
    }

    /// <summary>
    /// Numeric stats go through SafeIntJsonConverter, which runs int.Parse on the token's text, so
    /// a fractional value such as 3.5 throws FormatException. Field initializers such as Trophies,
    /// League and GuildLevel at 1 stay in place when the server omits their keys.
    /// </summary>
    public class UserStat{
        [JsonProperty("level")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt Level;
        [JsonProperty("xp")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt XP;
        [JsonProperty("soft")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt SoftCurrency = 0;
        [JsonProperty("premium")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt PremiumCurrency = 0;
        [JsonProperty("iap")]       // Currency purchased with real money (not earned).
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt IAPCurrency = 0;
        [JsonProperty("prism")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt PrismCurrency;
        [JsonProperty("v_pts")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt VIPPoints;
        // Energy Info
        [JsonProperty("energy_pvp_recover")]
        public double _pvpRecover;
        [JsonProperty("energy_pvp_max")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt _pvpMax;
        /// <summary>
        /// Both recover values are the times at which that energy pool reaches its maximum.
        /// EnergyInfo compares them with ClientManager's UTC time.
        /// </summary>
        [JsonProperty("energy_pve_recover")]
        public double _pveRecover;
        [JsonProperty("energy_pve_max")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt _pveMax;
        [JsonProperty("guild_id")]                  //If this user is a member of a guild we track this
        public string GuildId;
        [JsonProperty("guild_name")]
        public string GuildName;
        [JsonProperty("guild_icon")]
        public string GuildIcon;
        [JsonProperty("guild_status")]      // Should only really ever query the value below vs. this server numeric value
        public int _guildUserStatus;
        [JsonProperty("guild_level")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt GuildLevel = 1;
        [JsonProperty("guild_join")]
        public int GuildJoinAtSeconds;
        [JsonProperty("total_wins")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt TotalWins = 0;
        [JsonProperty("total_three_stars_wins")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt TotalThreeStarWins = 0;
        [JsonProperty("trophies")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt Trophies = 1;
        [JsonProperty("donations")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt Donations = 1;
        [JsonProperty("league")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt League = 1;

        [JsonProperty("highest_league")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt HighestLeague = 0;

        [JsonProperty("pve_energy_extra")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt _pveEnergyExtra = 0;

        [JsonProperty("last_iap")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt LastIAP = 0;

        [JsonProperty("pvp_streak")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt PVPStreak = 0;

        public UserStat(){ }

        /// <summary>
        /// Copies the listed fields into a new UserStat. The energy fields, GuildJoinAtSeconds,
        /// TotalThreeStarWins and _pveEnergyExtra are not listed, so the copy keeps their initial
        /// values, for instance 0 for TotalThreeStarWins.
        /// </summary>
        public static UserStat Clone( UserStat source ){
            UserStat us = new UserStat{
                Level = source.Level,
                XP = source.XP,
                SoftCurrency = source.SoftCurrency,
                PremiumCurrency = source.PremiumCurrency,
                IAPCurrency = source.IAPCurrency,
                PrismCurrency = source.PrismCurrency,
                VIPPoints = source.VIPPoints,
                GuildId = source.GuildId,
                GuildName = source.GuildName,
                GuildIcon = source.GuildIcon,
                _guildUserStatus = source._guildUserStatus,
                GuildLevel = source.GuildLevel,
                TotalWins = source.TotalWins,
                Trophies = source.Trophies,
                Donations = source.Donations,
                League = source.League,
                HighestLeague = source.HighestLeague,
                LastIAP = source.LastIAP,
                PVPStreak = source.PVPStreak,
            };
            return us;
        }

        //adjust for not allowing negative streaks
        public int WinStreak{
            get{
                // A streak of -3 reads as 0 here and 4 reads as 4. PVPStreak itself keeps the
                // negative value.
                if( PVPStreak < 0 )
                    return 0;
            
                return PVPStreak;
            }
        }
        public EnergyInfo PVP{
            get{
                // Each access builds a new snapshot. PVP passes 0 extra energy, while PVE adds
                // _pveEnergyExtra on top of the free amount.
                return new EnergyInfo( _pvpRecover, (int)_pvpMax, 0 );
            }
        }
        public EnergyInfo PVE{
            get{
                return new EnergyInfo( _pveRecover, (int)_pveMax, (int)_pveEnergyExtra );
            }
        }

        public GuildUserStatus GuildUserStatus{ // Get the user status as an enum
            get{
                return (GuildUserStatus)_guildUserStatus;
            }
        }

        public int TotalPremiumCurrency {
            // Earned premium plus purchased IAP currency; for example, 40 + 15 = 55.
            get { return PremiumCurrency + IAPCurrency; }
        }

        public int GetCurrency( int currencyType ){
            int currency = 0;
            // For an int-based enum, GetHashCode returns the member's integer value, so each test
            // compares the caller's integer with that number. Hard currency maps to the combined
            // premium balance, and any other type returns 0.
            if( currencyType == Consumables.Types.SoftCurrency.GetHashCode() ) {
                currency = SoftCurrency;
            } else if( currencyType == Consumables.Types.HardCurrency.GetHashCode() ) {
                currency = TotalPremiumCurrency;
            } else if( currencyType == Consumables.Types.PrismCurrency.GetHashCode() ) {
                currency = PrismCurrency;
            }
            return currency;
        }
    }

    /// <summary>
    /// The stored values are fixed at construction, but the current time is read again on every
    /// call, so results change as time passes.
    /// </summary>
    public class EnergyInfo{
        private double _recover;
        private int _max;
        private int _extra;

        public EnergyInfo( double recover, int max, int extra ){
            _recover = recover;
            _max = max;
            _extra = extra;
        }
        public int EnergyLeft(){
            // Extra energy is added on top of the free amount and can push the total above _max.
            return FreeEnergyAvailable() + _extra;
        }
        public int FreeEnergyAvailable(){
            double diff = TimeLeft();
            if( diff <= 0 )
                return _max;

            // value is the number of recovery intervals still outstanding. With _max 10, a
            // 300-second interval and 650 seconds left, value is 2.17 and the result is
            // floor(7.83) = 7. Once the recover time has passed, the full _max is returned.
            double value = diff / RecoverSeconds();
            return Mathf.FloorToInt( (float)(_max - value) );
        }
        public double TimeLeft(){
            // Positive while recovery is still running. It is read as seconds because
            // RecoverSeconds is the game-data minutes times 60.
            return _recover - ClientManager.Instance.GetUTCTime();
        }
        public double RecoverSeconds(){
            return GamedataManager.Instance.Gamedata.Constants.GetEnergyRecoverMinutes() * 60;
        }
        public double GetTimeForNextEnergyPoint(){
            int current = EnergyLeft();
            // EnergyLeft includes extra energy, so extra energy can make this return 0 while free
            // energy is still below _max.
            if( current >= _max ) return 0;

            // The remainder of the outstanding time over one interval. With 650 seconds left and a
            // 300-second interval, 50 seconds remain until the next point.
            return TimeLeft() % RecoverSeconds();
        }
        public int MaxEnergy(){
            return _max;
        }
    }
}
