/*
 * A string-keyed publish/subscribe hub with two channels: parameterless Action listeners and
 * Action<object> listeners that receive a payload. GameEventsConstants supplies the ids, and
 * GameEventsManager is a lazily created plain singleton whose two dictionaries map each id to its
 * listener list. Registering the same delegate twice has no further effect. Broadcasting copies
 * the list first, so callbacks may register or unregister during a pass. A parameterless broadcast
 * for an id with no parameterless list falls through to the payload channel with a null payload.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

namespace BELNEZA.Events
{
    public class GameEventsConstants
    {
        // Events
        public const string PLAYER_LEVEL_UP                     = "PLAYER_LEVEL_UP";
        public const string USER_STATS_UPDATED                  = "USER_STATS_UPDATED";
        public const string BACK_BUTTON_PRESSED                 = "BACK_BUTTON_PRESSED";
        public const string NOTIFICATIONS_UPDATED               = "NOTIFICATIONS_UPDATED";
        public const string ACCOUNT_UPDATED                     = "ACCOUNT_UPDATED";
        public const string PRISM_SHOP_PREFIX                   = "PRISM_SHOP_";
        public const string GUILD_MESSAGE_RECEIVED              = "GUILD_MESSAGE_RECEIVED";
        public const string QUEST_RECEIVED                      = "QUEST_RECEIVED";
        public const string QUEST_UPDATED                       = "QUEST_UPDATED";
        public const string ON_CHAT_CONNECTED                   = "ON_CHAT_CONNECTED";
        public const string ON_CARD_DONATED                     = "ON_CARD_DONATED";
        public const string ON_GUILD_FRIENDLY_BATTLE_MESSAGE    = "ON_GUILD_FRIENDLY_BATTLE_MESSAGE";
        public const string ON_GUILD_PLAYER_GUILD_CHANGE        = "ON_GUILD_PLAYER_GUILD_CHANGE";
        public const string ON_CURRENT_GUILD_UPDATED            = "ON_CURRENT_GUILD_UPDATED";
        public const string ON_GUILD_TAB_BECAME_ACTIVE          = "ON_GUILD_TAB_BECAME_ACTIVE";
        public const string ON_GUILD_XP_UPDATE                  = "ON_GUILD_XP_UPDATE";
        public const string ON_GUILD_LEVEL_UP                   = "ON_GUILD_LEVEL_UP";
        public const string ON_GUILD_CHECK_ICON                 = "ON_GUILD_CHECK_ICON";
        public const string ON_GUILD_SHOULD_CALL_SERVER         = "ON_GUILD_SHOULD_CALL_SERVER";
        public const string ON_GUILD_MEMBER_MATCH_STATUS        = "ON_GUILD_MEMBER_MATCH_STATUS";
        public const string PRODUCT_PURCHASE_SUCCESSFUL         = "PRODUCT_PURCHASE_SUCCESSFUL";
        public const string PRODUCT_PURCHASE_FAILED             = "PRODUCT_PURCHASE_FAILED";
        public const string FTE_EVENT                           = "FTE_EVENT";
        public const string CLICKABLE_CHEST_READY               = "CLICKABLE_CHEST_READY";
        public const string REFRESH_CHEST_SLOTS                 = "REFRESH_CHEST_SLOTS";
        public const string ON_MAIN_MODE_FADE_IN                = "ON_MAIN_MODE_FADE_IN";
        public const string ON_MANA_CHANGED                     = "ON_MANA_CHANGED";
        public const string ANDROID_VIDEO_CAPTURE_OVERLAY_STATE_CHANGED = "ANDROID_VIDEO_CAPTURE_OVERLAY_STATE_CHANGED";
        public const string ON_CARD_COLLECTION_UPDATED          = "ON_CARD_COLLECTION_UPDATED";
        public const string ON_DECKS_UPDATED                    = "ON_DECKS_UPDATED";
        public const string ON_CARD_UPGRADED                    = "ON_CARD_UPGRADED";
        public const string ON_GAME_MODE_READY                  = "ON_GAME_MODE_READY";
        public const string ON_HAIL_MENU_FADE_IN_COMPLETE       = "ON_HAIL_MENU_FADE_IN_COMPLETE";
        public const string ON_HAIL_MENU_FADE_OUT_COMPLETE      = "ON_HAIL_MENU_FADE_OUT_COMPLETE";
        public const string ON_MESSAGING_UPDATE                 = "ON_MESSAGING_UPDATE";

        /// <summary>
        /// GetFields() without flags returns public fields, consts included, so every constant
        /// above is listed. Field names equal the values for all of them except PRISM_SHOP_PREFIX,
        /// whose name differs from its value "PRISM_SHOP_".
        /// </summary>
        public static List<string> GetAllConstants()
        {
            FieldInfo[] fields = typeof(GameEventsConstants).GetFields();
            
            List<string> list = new List<string>();
            for (int i = 0; i < fields.Length; i++)
            {
                list.Add(fields[i].Name);
            }
            
            return list;
        }
    }

    public class GameEventsManager
    {
        /// <summary>
        /// Parameterless listeners per event id.
        /// </summary>
        private Dictionary<string, List<Action>> _actions = new Dictionary<string, List<Action>>();
        /// <summary>
        /// Payload listeners per event id, kept apart so one id can have listeners of both kinds.
        /// </summary>
        private Dictionary<string, List<Action<object>>> _configActions = new Dictionary<string, List<Action<object>>>();

        #region Singleton Object
        private static GameEventsManager _instance = null;
        /// <summary>
        /// Created on first access; every caller shares this one instance and its listener tables.
        /// </summary>
        public static GameEventsManager Instance
        {
            get
            {
                if( _instance == null)
                {
                    _instance = new GameEventsManager();
                }
                return _instance;
            }
        }
        #endregion

        public void RegisterListener( string id, Action action)
        {
            if( !_actions.ContainsKey( id))
            {
                List<Action> list = new List<Action>();
                _actions.Add( id, list);
            }
            // Replaces a null list stored under an existing key before anything is added to it.
            if( null == _actions[ id]) _actions[ id] = new List<Action>();
            // Delegates compare by target and method, so passing the same method group again finds
            // the earlier delegate and adds nothing.
            if( !_actions[ id].Contains( action))
            {
                _actions[ id].Add( action);
            }
        }

        public void RegisterListener( string id, Action<object> action)
        {
            if( !_configActions.ContainsKey( id))
            {
                List<Action<object>> list = new List<Action<object>>();
                _configActions.Add( id, list);
            }
            if( null == _configActions[ id]) _configActions[ id] = new List<Action<object>>();
            if( !_configActions[ id].Contains( action))
            {
                _configActions[ id].Add( action);
            }
        }

        public void UnregisterListener( string id, Action action)
        {
            if( !_actions.ContainsKey( id))
            {
                return;
            }
            // An unknown id or an unlisted delegate is ignored. Removing the last listener leaves
            // an empty list under the key.
            if( _actions[ id] == null || !_actions[ id].Contains( action))
            {
                return;
            }
            _actions[ id].Remove( action);
        }

        public void UnregisterListener( string id, Action<object> action)
        {
            if( !_configActions.ContainsKey( id))
            {
                return;
            }
            if( _configActions[ id] == null || !_configActions[ id].Contains( action))
            {
                return;
            }
            _configActions[ id].Remove( action);
        }

        public void BroadcastMessage( string id)
        {
            if( !_actions.ContainsKey( id))
            {
                // No parameterless list exists for this id, so payload listeners are called with
                // null. Example: NotificationsManager broadcasts NOTIFICATIONS_UPDATED without a
                // payload, and NotificationsListenerController registers
                // UpdateNotification(object), so the call reaches it through this branch. Once a
                // parameterless listener has been registered for an id, the key stays, and this
                // fallback no longer runs even after that listener unregisters.
                BroadcastMessage( id, null);
                return;
            }
            if( _actions[ id] == null)
            {
                BroadcastMessage( id, null);
                return;
            }

            // A snapshot keeps indices stable if a callback adds or removes listeners. A listener
            // removed during the pass is still called in this pass.
            List<Action> callbackList = new List<Action>();
            for (int i = 0; i < _actions[id].Count; ++i)
            {
                callbackList.Add(_actions[id][i]);
            }
            for ( int i = 0; i < callbackList.Count; ++i )
            	{ if ( callbackList[i] != null ) { callbackList[i].Invoke(); } }
        }

        /// <summary>
        /// Calls only payload listeners; there is no fallback to parameterless ones.
        /// </summary>
        public void BroadcastMessage( string id, object config)
        {
            if( !_configActions.ContainsKey( id))
            {
                return;
            }
            if( _configActions[ id] == null)
            {
                return;
            }

            List<Action<object>> callbackList = new List<Action<object>>();
            for (int i = 0; i < _configActions[id].Count; ++i)
            {
                callbackList.Add(_configActions[id][i]);
            }
            for ( int i = 0; i < callbackList.Count; ++i )
            	{ if ( callbackList[i] != null ) { callbackList[i].Invoke( config); } }
        }
    }
}
