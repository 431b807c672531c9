using UnityEngine;
using BELNEZA;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using Hail.UI;
using BELNEZA.Events;
using static GameplayCommon;
using FyberPlugin;
using static BELNEZA.Client.Consumables;


namespace UI {
    /// <summary>
    /// Static helpers that read rewarded video ad settings from gamedata constants and resolve
    /// their inventory tokens; every call reads the constant afresh, so server changes apply
    /// without a restart.
    /// </summary>
    public class FyberUtils
    {
		// =========================================================
		// Members
        // =========================================================
        private static bool _fyberDebugEnabled = true;

		// =========================================================
		// Public Methods
		// =========================================================

        /**
         * @method IsFyberEnabled
         * @public
         * @return bool
         * Determines the enabled state of Persistent Mediation (Fyber) based on the key "fyber_disable"
         */
        public static bool IsFyberEnabled() {
            // Only the exact value 1 disables; an unset key defaults to 0, so ads stay enabled
            // unless the server says otherwise.
            int value           = GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "fyber_disable", 0 );
            if( value == 1 ) {
                return false;
            }
            return true;
        }
        /**
         * @method IsFyberPrecachingEnabled
         * @public
         * @return bool
         * Determines the enabled state of Persistent Mediation (Fyber) Precaching based on the key "fyber_enable_precaching"
         */
        public static bool IsFyberPrecachingEnabled() {
            // Opt-in: precaching is on only when the key is exactly 1; any other value, including
            // unset, leaves it off.
            int value           = GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "fyber_enable_precaching", 0 );
            if( value == 1 ) {
                return true;
            }
            return false;
        }
        /**
         * @method GetFyberPrismShopResetToken
         * @public
         * @return InventoryToken
         * Returns the InventoryToken for the Fyber Video Ad Prism Shop refresh timer
         */
        public static InventoryToken GetFyberPrismShopResetToken() {
            // The constant holds a token id, not the token itself; the inventory lookup resolves
            // it to the player's current token.
            string tokenString  = GamedataManager.Instance.Gamedata.Constants.GetStringConstant( "fyber_prism_refresh_timer" );
            return InventoryManager.Instance.Inventory.GetToken( tokenString );
        }
        /**
         * @method GetFyberEmeraldProductToken
         * @public
         * @return InventoryToken
         * Returns the InventoryToken for the Fyber Video Ad Mountain of Emeralds product
         */
        public static InventoryToken GetFyberEmeraldProductToken() {
            string tokenString  = GamedataManager.Instance.Gamedata.Constants.GetStringConstant( "fyber_store_emeralds_token_id" );
            return InventoryManager.Instance.Inventory.GetToken( tokenString );
        }
        /**
         * @method GetFyberPVPChestTimerToken
         * @public
         * @return InventoryToken
         * Returns the InventoryToken for the Fyber Video Ad PVP chest timer
         */
        public static InventoryToken GetFyberPVPChestTimerToken() {
            string tokenString = GamedataManager.Instance.Gamedata.Constants.GetStringConstant( "fyber_pvp_chest_timer" );
            return InventoryManager.Instance.Inventory.GetToken( tokenString );
        }
        /**
		 * @method GetFyberPVPChestTimerDecreaseTime
		 * @public
		 * @return int
		 * Returns the value of the number of hours to decrease pvp chest timer countdown from Persistent Mediation ad view
		 */
        public static int GetFyberPVPChestTimerDecreaseTime() {
            // Unset returns 0 hours, so callers get no decrease unless the server supplies a
            // value.
            return GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "fyber_pvp_chest_timer_decrease_hours", 0 );
        }
        /**
         * @method IsOfferWallEnabled
         * @public
         * @return bool
         * Determines the enabled state of the offer wall based on the key "should_show_video_ad_on_store"
         */
        public static bool IsOfferWallEnabled() {
            // Inverted sense: the offer wall is enabled when the key is 0 or unset, and any
            // non-zero value turns it off.
            int value = GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "should_show_video_ad_on_store", 0 );
            return (value == 0);
        }
        
        public static void FyberDebug( string debug ) {
            if( _fyberDebugEnabled ) {
            }
        }

        public static bool IsOnCooldown( InventoryToken token )
        {
            // A null token counts as not on cooldown. Only a strictly positive time left until
            // ExpiresAt counts, so a token expiring exactly now is already off cooldown.
            return (token != null && (token.ExpiresAt - ClientManager.Instance.GetUTCTime()) > 0.0d);
        }

        public static void ShowFyberTransactionError()
        {
            ClientErrorManager.ShowErrorMessage( "ID_ERROR_PROCESSING_FYBER_REQUEST" );
        }
        /**
         * @method MaxServerAttempts
         * @public
         * @return int
         * Determines the maximum number of attempts to make to the server, based on the key "fyber_max_attempts" (5 when unset)
         */
        public static int MaxServerAttempts()
        {
            // Zero is treated as unset, so a server value of 0 can never mean zero attempts; it
            // becomes 5. Negative values pass through unchanged.
            int attempts = GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "fyber_max_attempts", 0);
            if( attempts == 0 ) {
                return 5;
            }
            return attempts;
        }
        /**
         * @method WaitSeconds
         * @public
         * @return int
         * Determines the number of seconds to wait between retries, based on the key "fyber_wait_retries" (5 when unset)
         */
        public static int WaitSeconds()
        {
            // As with attempts, 0 or unset falls back to 5 seconds, and negative values are
            // returned as is.
            int seconds = GamedataManager.Instance.Gamedata.Constants.GetIntConstant( "fyber_wait_retries", 0);
            if( seconds == 0 ) {
                return 5;
            }
            return seconds;
        }
	}



}
