//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;

using Hail.UI;
using TMPro;
using BELNEZA.Client;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using System;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildDonationsTooltipController
    ///-----------------------------------------------------------------------------
    public class GuildDonationsTooltipController : UIMonoBehaviour
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        TextMeshProUGUI _ValueDonated;
        [SerializeField]
        TextMeshProUGUI _ResetsTime;
        /// <summary>
        /// Read from the guild service on every access, so the value is current when Start formats
        /// it.
        /// </summary>
        int DailyDonations { get { return ClientManager.Instance.GuildService.DailyDonations; } }

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------

        void Start()
        {
            if(_ValueDonated != null)
            {
                // The allowed amount comes from the player's current PvP league, and the text
                // shows the amount donated against the amount allowed.
                int donationsAllowed = GamedataProvider.Gamedata.PvpLeaguesData.GetPlayerLeague().GuildMaxDailyDonationsAmount;
                _ValueDonated.text = string.Format(LocalizationProvider.Localize("ID_DONATION_VALUE_DONATED_FORMAT"), DailyDonations, donationsAllowed);
            }

            if(_ResetsTime != null)
            {
                // Server UTC seconds since the Unix epoch are turned into a date, one day is added
                // and the time of day is dropped, which gives the next UTC midnight. At 18:30 UTC,
                // for example, 5 hours 30 minutes remain.
                System.DateTime resetTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(ClientManager.Instance.GetUTCTime()).AddDays(1);
                resetTime = new System.DateTime(resetTime.Year, resetTime.Month, resetTime.Day, 0, 0, 0, System.DateTimeKind.Utc);
                System.TimeSpan leftToReset = resetTime.Subtract(ClientManager.Instance.GetUTCDateTime());

                // The text is built once in Start and is not updated while the tooltip stays open.
                _ResetsTime.text = string.Format(LocalizationProvider.Localize("ID_DONATION_RESETS_IN_FORMAT"), leftToReset.GetFormattedTime(2));
            }
        }
    }
}
