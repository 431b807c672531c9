/*
 * Owns the game client's connection to the backend and the login sequence that runs before
 * gameplay. Connect resolves the server address, builds the Client, hooks the socket, adds request
 * and response middlewares, creates every service, and then logs in. The login chain is strictly
 * ordered: authenticate, log in by stored or guest token, wait for billing, then download
 * gamedata, localization, inventory, settings and products, each step started from the previous
 * step's callback. The response middleware is the single place where user, stat, token, inventory,
 * cards and server time are written back. The class also tracks server time, heartbeats, pause and
 * resume, push registration and socket event forwarding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using Facebook.Unity;
using Hail;
using Hail.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BELNEZA.Events;
using BELNEZA.Telemetry;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using BELNEZA.Client.Model;
using BELNEZA.Client.Gamedata;

using DebugLib;

namespace BELNEZA.Client
{
    public class ClientManager : MonoBehaviour, Keystone.Services.IUserStatProvider, Keystone.Services.IUserProvider, Keystone.Services.ITimeProvider
    {

        #region Client Config
        /// <summary>
        /// Keys into EncryptedPlayerPrefs; each setter further down calls Save right after writing,
        /// so a stored value survives a crash.
        /// </summary>
        public static string CYCLONE_USER_ID_KEY = "__user_id__";
        public static string CYCLONE_ACCESS_TOKEN_KEY = "__access_token__";
        //GUEST_ACOUNT UPGRaDE
        public static string CYCLONE_GUEST_USER_TOKEN_KEY = "__guest_acount_token__";
        /// <summary>
        /// UpgradeUserAccount copies the guest token here before it deletes the live guest key, so
        /// the previous guest identity stays on disk.
        /// </summary>
        public static string CYCLONE_GUEST_USER_TOKEN_BACKUP_KEY = "__guest_acount_token_backup__";
        /// <summary>
        /// Response header names. When a response carries them, the after-response middleware
        /// copies their values into the billing setup or into the two static fields below, which
        /// BootFyber reads later.
        /// </summary>
        private static string ANDROID_KEY = "android-key";
        private static string FYBER_APP_ID_HEADER = "fyber-app-id";
        private static string FYBER_CLIENT_KEY_HEADER = "fyber-client-key";
        private static string FYBER_APP_ID = string.Empty;
        private static string FYBER_CLIENT_KEY = string.Empty;
        /// <summary>
        /// Static, so it outlives any single ClientManager instance; Logout sets it to true.
        /// </summary>
        public static bool registerUser = true;
        public static bool _loggingOut = false;
        /// <summary>
        /// Value of Time.realtimeSinceStartup taken when the app is paused; OnApplicationPause uses
        /// it on resume to measure how long the pause lasted.
        /// </summary>
        public static double pauseStartTime = 0;

        /// <summary>
        /// Current connection state; it is only written through SetState, which can push the new
        /// value to every registered subsystem.
        /// </summary>
        private ConnectionState _state;
        private Client _client;
        private User _user;
        private string _socialUserId;
        private UserStat _stat;
        /// <summary>
        /// Session token from the latest response's "token" header. Once a user is known, the
        /// before-request middleware prefers it over the token stored in prefs.
        /// </summary>
        private string _token;
        /// <summary>
        /// Largest server timestamp seen so far. The time helpers divide it by 1000, so it is
        /// handled as milliseconds.
        /// </summary>
        private double _serverTs;
        /// <summary>
        /// Value of Time.realtimeSinceStartup taken when _serverTs last moved forward; subtracting
        /// it from the current real time gives the seconds elapsed since that server stamp.
        /// </summary>
        private double _deltaTs;
        private string _userEmail;
        /// <summary>
        /// Gamedata descriptor from the latest response. DownloadGamedata reads its url, hash and
        /// version, and DownloadLocalization derives the localization file path from its url.
        /// </summary>
        private ResponseGameData _serverGamedata;

        /// <summary>
        /// Every service is created again on each SetupClient, so references fetched through the
        /// getters before a reconnect point at the previous instances.
        /// </summary>
        private UserService _userService;
        private UserStatService _userStatService;
        private UserSettingsService _userSettingsService;
        private UserInventoryService _userInventoryService;
        private ProductService _productService;
        private AchievementService _achievementService;
        private GiftService _giftService;
        private PVPService _pvpService;
        private EventService _eventService;
        private ChatService _chatService;
        private GuildService _guildService;
        private HailPVPService _hailPVPService;
        private CardService _cardService;
        private SpectateService _spectateService;

        private FyberPlugin.Settings _fyberSettings;

        /// <summary>
        /// Singleton reference, set in Awake and cleared in OnDestroy.
        /// </summary>
        private static ClientManager _this = null;

        /// <summary>
        /// Seconds spent waiting on requests. Update adds unscaled time to it while any request is
        /// active, and the timer helpers reset it to zero.
        /// </summary>
        private float _requestTimer = 0;
        private int _requestAttempt = 0;
        private bool _slowConnectionTelemetrySent = false;

        /// <summary>
        /// Current heartbeat coroutine. StartHeartbeatCoroutine replaces it on every cycle, so
        /// StopHeartbeat always stops the one that is running.
        /// </summary>
        private IEnumerator _heartbeatCoroutine;

        private int _googlePlayLoginAttempt = 0;
        private string _androidGCMRegistrationId;

        /// <summary>
        /// Listeners told about every connection state change through SetState;
        /// AreAllSubsystemsReady waits until all of them report CONNECTED.
        /// </summary>
        public List<ClientListener>  subSystems = new List<ClientListener>();
        private bool _hasClientDatadownloaded = false;
        private bool _showingSlowConnectionThrobber = false;

        /// <summary>
        /// One callback per socket event id. ClientEventCallback dispatches incoming packets
        /// through this map by event name.
        /// </summary>
        private Dictionary<string, ClientEvent> clientEventList = new Dictionary<string, ClientEvent>();

        // Push registration.
        private System.Action<ResponseError> _pushRegisterCallback;
        /// <summary>
        /// Response ids already handled. The after-response middleware skips any response whose id
        /// appears here, so a repeated delivery is applied only once.
        /// </summary>
        private List<string> _receivedMessages = new List<string>();
        /// <summary>
        /// WaitForPush checks for the device token while its counter stays at or below this value;
        /// with 15 that is 16 polls 0.2 s apart, about 3.2 s.
        /// </summary>
        private int maxPushAttempts = 15;

        public  ResponseGameData GamedataInfo
        {
            get { return _serverGamedata; }
        }

        public ConnectionState State
        {
            get { return _state; }
        }

        public FyberPlugin.Settings FyberSettings
        {
            get { return _fyberSettings; }
        }
        public UserService UserService
        {
            get { return _userService; }
        }

        public UserStatService UserStatService
        {
            get { return _userStatService; }
        }
        
        public UserSettingsService UserSettingsService
        {
            get { return _userSettingsService; }
        }

        public UserInventoryService UserInventoryService
        {
            get { return _userInventoryService; }
        }

        public ProductService ProductService
        {
            get { return _productService; }
        }

        public AchievementService AchievementService
        {
            get { return _achievementService; }
        }

        public GiftService GiftService
        {
            get { return _giftService; }
        }

        public PVPService PVPService
        {
            get { return _pvpService; }
        }

        public EventService EventService
        {
            get { return _eventService; }
        }

        public ChatService ChatService
        {
            get { return _chatService; }
        }

        public GuildService GuildService
        {
            get { return _guildService; }
        }
        public HailPVPService HailPVPService 
        {
            get { return _hailPVPService; }
        }

        public CardService CardService 
        {
            get { return _cardService; }
        }

        public SpectateService SpectateService 
        {
            get { return _spectateService; }
        }

        public Client Client
        {
            get { return _client; }
        }
        /// <summary>
        /// The current User instance conected to the socket
        /// </summary>
        public User User
        {
            get { return _user; }
        }
        /// <summary>
        /// Represents UserStat instance with User's current state
        /// </summary>
        public UserStat UserStat
        {
            get { return _stat; }
        }
        /// <summary>
        /// UTC TimeStamp from server (In seconds)
        /// </summary>
        public double ServerTS
        {
            get { return _serverTs; }
        }
        /// <summary>
        /// Delta Seconds from the last TS stamped after login (in seconds)
        /// </summary>
        public double DeltaTS
        {
            get { return _deltaTs; }
        }
        /// <summary>
        /// Has the same value as IsClientReady and HasClientDataDownloaded; all three read the one
        /// flag.
        /// </summary>
        public bool Initialized
        {
            get { return IsClientReady; }
        }

        public UserStat PreviousUserStat { get; set; }

        /// <summary>
        /// Takes a copy through UserStat.Clone so later stat updates do not change the snapshot in
        /// PreviousUserStat.
        /// </summary>
        public void StoreCurrentUserStat()
        {
           PreviousUserStat = UserStat.Clone(_stat);
        }

        public bool IsClientReady
        {
            get { return HasClientDataDownloaded; }
        }

        public bool HasClientDataDownloaded
        {
            get { return _hasClientDatadownloaded; }
            // Setting the flag to true also sends "OnClientDataDownloaded" to the components on
            // this GameObject; setting it to false sends nothing. DontRequireReceiver means no
            // error is raised when nothing handles it.
            private set
            {
                _hasClientDatadownloaded = value;
                if (value) gameObject.SendMessage("OnClientDataDownloaded", SendMessageOptions.DontRequireReceiver);
            }
        }

        public static ClientManager Instance
        {
            get { return _this; }
        }

        /// <summary>
        /// Builds a fresh settings object on each call, carrying the safe int and float converters.
        /// </summary>
        public static Newtonsoft.Json.JsonSerializerSettings JsonDotNetSettings()
        {
            return new JsonSerializerSettings()
            {
                Converters = new List<Newtonsoft.Json.JsonConverter>() {new SafeIntJsonConverter(), new SafeFloatJsonConverter()}
            };
        }

        #endregion

        /// <summary>
        /// Safe to call with no heartbeat running, because of the null check.
        /// </summary>
        public void StopHeartbeat()
        {
            if (_heartbeatCoroutine != null)
            {
                StopCoroutine(_heartbeatCoroutine);
                _heartbeatCoroutine = null;
            }
        }

        #region Unity Delegates
        /// <summary>
        /// Registers the singleton before anything else runs, starts in DISCONNECTED and tells
        /// subsystems so, then activates Google Play Games. Nothing connects until Connect is
        /// called.
        /// </summary>
        void Awake()
        {
            _this = this;
            gameObject.name = "ClientManager";
            SetState(ConnectionState.DISCONNECTED, true);
            SetupPlayGames();
        }

        /// <summary>
        /// ActivateApp and the deferred deep-link fetch need an initialized SDK, so when FB is not
        /// ready yet they are deferred to the Init callback.
        /// </summary>
        private void InitializeFB()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
                }, null);
            }
        }

        /// <summary>
        /// A link URL is sent as user attribution only when it is non-empty and the user service
        /// exists.
        /// </summary>
        private void DeepLinkCallback(IAppLinkResult result)
        {
            if (!string.IsNullOrEmpty(result.Url) && _userService != null)
            {
                _userService.SetUserAttribution(result.Url);
            }
        }

        public void SetupPlayGames()
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// The handler is attached before Initialize, so a registration id that arrives during
        /// initialization still reaches SendRegistrationId. Any pending local notifications are
        /// cancelled as well.
        /// </summary>
        private void InitGCM()
        {
            UTNotifications.Manager manager = UTNotifications.Manager.Instance;
            manager.OnSendRegistrationId += SendRegistrationId;
            bool b = manager.Initialize(false, 0, false);
            ClearLocalNotification();
        }

        /// <summary>
        /// Stores the push id that DeviceToken returns later. Once it is set, SetupClient skips
        /// InitGCM.
        /// </summary>
        protected void SendRegistrationId(string providerName, string registrationId)
        {
            _androidGCMRegistrationId = registrationId;
        }

        #endregion

        #region URIs & Config
        /// <summary>
        /// The fields are mutable statics, so ResetLocalAddress exists to put LOCAL back to its
        /// default.
        /// </summary>
        public class Servers
        {
            public static string LOCAL = "http://localhost:3000";
            public static string DEV_1 = "https://dev-01.example";
            public static string DEV_2 = "https://dev-02.example";
            public static string STAGING = "https://staging.example";
            public static string LOADTEST = "https://loadtest.example";
            public static string PRODUCTION_GREEN = "https://prod-green.example";
            public static string PRODUCTION_GREEN_INACTIVE = "https://prod-green-inactive.example";
            public static string PRODUCTION_BLUE = "https://prod-blue.example";
            public static string PRODUCTION_BLUE_INACTIVE = "https://prod-blue-inactive.example";
        }
        /// <summary>
        /// The active server address. It starts as DEV_1 and GetServerURI overwrites it before
        /// SetupClient builds the Client.
        /// </summary>
        private static string _URI = Servers.DEV_1;
        
        public static void ResetLocalAddress()
        {
            Servers.LOCAL = "http://localhost:3000";
        }

        public static void SetURI(string uri)
        {
            _URI = uri;
        }

        public static string GetURI()
        {
            return _URI;
        }
        #endregion

        #region Connection

        /// <summary>
        /// Resets everything before reconnecting: it clears the downloaded flag, stops the request
        /// timer, tears down the old client and sets CONNECTING. The client is only built once the
        /// server address has been resolved, because SetupClient reads _URI.
        /// </summary>
        public void Connect()
        {
            HasClientDataDownloaded = false;
            StopRequestTimer();
            Disconnect(true);
            SetState(ConnectionState.CONNECTING, true);

            WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            GetServerURI( () => 
            {
                WindowsManager.HideLoading( LoadingViewType.SERVER );
                SetupClient();
            } );
        }

        /// <summary>
        /// Only sets the static flag and disconnects; the default reconnect=true also puts the
        /// state back to CONNECTING.
        /// </summary>
        public void Logout()
		{
            _loggingOut = true;
            Disconnect(true);
        }

        public void Close() 
        {
            if (_client != null)
            {
                _client.Close();
            }
        }

        /// <summary>
        /// Has effect only when a client exists. The user is cleared so middleware and heartbeat
        /// stop treating the session as logged in. With reconnect=true the data flag is cleared and
        /// the state becomes CONNECTING. The chat connection is reset even when there is no client.
        /// </summary>
        public void Disconnect(bool reconnect = true)
		{
            if (_client != null)
            {
                 // When the gamedata constant force_stream_close equals 1, every pooled HTTP
                 // connection is closed before the socket disconnects.
                 if(IsForceCloseSocketEnabled()) {
                     BestHTTP.HTTPManager.CloseAllConnections();
                 }
                _client.Disconnect();
				_user = null;
                StopRequestTimer();
				if (reconnect)
				{
					HasClientDataDownloaded = false;
					SetState(ConnectionState.CONNECTING, true);
				}
			}

			if (ChatManager.Instance != null)
            {
                ChatManager.Instance.ResetChatConnection();
			}
        }

        #endregion

        #region Client Setup

        /// <summary>
        /// Runs after the server address has been resolved. The error manager component is added
        /// only if it is missing, so repeated connects do not stack copies of it.
        /// </summary>
        private void SetupClient()
        {
            if (string.IsNullOrEmpty(_androidGCMRegistrationId))
            {
                InitGCM();
            }

            ClientErrorManager errorMgr = GetComponent<ClientErrorManager>();
            if (errorMgr == null)
			{
				gameObject.AddComponent<ClientErrorManager>();
			}

            _client = new Client(_URI);

            // In forced-HTTP mode no socket is opened, and the socket event handlers are never
            // attached.
            if ( !Setup.ForceHTTP ) 
            {
                SocketConnect();
            }

            // The header and response middleware is registered before the request-timer
            // middleware.
            SetupMiddlewares();

            //Then the WindowManager middleware
            SetupWindowManagerMiddleware();

            _userService = new UserService();
            _userStatService = new UserStatService();
            _userSettingsService = new UserSettingsService();
            _userInventoryService = new UserInventoryService();
            _productService = new ProductService();
            _achievementService = new AchievementService();
            _giftService = new GiftService();
            _pvpService = new PVPService();
            _eventService = new EventService();
            _chatService = new ChatService();
            _guildService = new GuildService();
            _hailPVPService = new HailPVPService();
            _cardService = new CardService();
            _spectateService = new SpectateService();

            // When HTTP is forced, or socket.io is not required, the manager marks itself
            // connected and logs in at once. Otherwise login waits for the socket's connect event,
            // which reaches SocketConnected.
            if ( Setup.ForceHTTP || !Setup.ForceSocketIO ) 
            {
                SetState( ConnectionState.CONNECTED, true );
                Login();
            }
        }

        /// <summary>
        /// Connect is started first and the handlers are attached right after. The method is called
        /// again after a failed reconnect and after a forced socket reset, and each call attaches
        /// the handlers again.
        /// </summary>
        void SocketConnect() 
        {
            if (_client != null) {
                _client.Connect(null);
                _client.OnConnect(OnConnected);
                _client.OnDisconnect(OnDisconnected);
                _client.OnError(OnError);
                _client.OnReconnecting(OnReconnecting);
                _client.OnReconnectFailed(OnReconnectFailed);
            }
        }
        
        /// <summary>
        /// Each event is unsubscribed before it is subscribed, so calling this again on every
        /// socket reconnect leaves only one handler per event.
        /// </summary>
        private void SetupDefaultMessages()
        {
            _client.Off("achievementReceived");
            _client.On<AchievementsWrapper>("achievementReceived", ( err, res ) =>
            {
                if ( err != null ) 
                {
                    return;
                }

                // For each received achievement: update it with the value 100, record a QUESTS
                // notification, and record either a DAILY_QUESTS notification (ResetFreq equal to
                // "DAILY") or a STORY_QUESTS notification for any other or empty frequency.
                for ( int i = 0; i < res.Achievements.Count; i++ ) 
                {
                    var achievement = res.Achievements[i].GetAchievementData();
                    AchievementsManager.Instance.UpdateAchievement( achievement, 100 );
                    NotificationsManager.Instance.StoreNewNotification(NotificationType.QUESTS, achievement.Id);

                    if (!string.IsNullOrEmpty(achievement.ResetFreq) && achievement.ResetFreq.Equals("DAILY"))
                    {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.DAILY_QUESTS, achievement.Id);
                    }
                    else
                    {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.STORY_QUESTS, achievement.Id);
                    }
                }

                // Broadcasts once per message, not once per achievement, and only when the list
                // was not empty.
                if (res.Achievements.Count > 0)
                {
                    BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("QUEST_RECEIVED");
                }

            } );

            _client.Off("achievementUpdate");
            _client.On<AchievementsQuestsResponse>("achievementUpdate", ( err, res ) =>
            {

                if ( err != null ) 
                {
                    return;
                }

                // Only the first quest in the update is passed to the quest manager.
                if (res.Quests != null && res.Quests.Count > 0)
                {
                    if (Hail.QuestManager.Instance != null)
                    {
                        Hail.QuestManager.Instance.UpdateActiveQuest(res.Quests[0]);
                    }
                    
                    BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("QUEST_UPDATED");
                }
            
            } );

        }

        #endregion

        #region Timeout Helpers
        /// <summary>
        /// Called only for the first attempt of a foreground request. It restarts the
        /// slow-connection clock from zero.
        /// </summary>
        private void StartRequestTimer(int attempt)
        {
            _requestTimer = 0;
            _requestAttempt = attempt;
        }

        /// <summary>
        /// Clears the timer, the attempt count and the telemetry flag, and hides the
        /// slow-connection throbber if it is showing.
        /// </summary>
        public void StopRequestTimer()
        {
            _requestTimer = 0;
            _requestAttempt = 0;
            _slowConnectionTelemetrySent = false;

            TryToHideSlowConnectionThrobber();
        }
        #endregion

        #region Middlewares

        /// <summary>
        /// Retries (Attempt &gt; 0) and background requests do not restart the timer. Any response
        /// ends the timer unless it belongs to a background request.
        /// </summary>
        public void SetupWindowManagerMiddleware()
        {
            _client.Middleware.BeforeRequest(( RequestBuilder req ) =>
            {
                if ( req.Attempt > 0 ) 
                {
                    return;
                }

                if ( !req.IsBackground ) 
                {
                    StartRequestTimer( req.Attempt );
                }
            } );

            _client.Middleware.AfterResponse( ( ResponseError err, BaseResponseWrapper res ) => 
            {
                if ( res != null &&  res.OriginalRequest != null && res.OriginalRequest.IsBackground ) 
                {
                    return;
                }
                StopRequestTimer();
			} );
        }

        /// <summary>
        /// Adds the auth and device headers to every request and, after every response, handles
        /// errors and writes the returned user, stat, token, inventory, cards, time and config back
        /// into the manager.
        /// </summary>
        private void SetupMiddlewares()
        {
            _client.Middleware.BeforeRequest(( RequestBuilder req ) =>
			{
                string tokenToApply = null;
                
                //Lets check if we have a stored token
                string storedToken = GetAccessToken();
                // Starts with the token saved in prefs. Once a user and session token exist, the
                // live session token replaces it and a "userId-requestId" request id is also sent;
                // for example user "u7" and request 12 give "u7-12".
                if(!string.IsNullOrEmpty(storedToken))
                {
                    tokenToApply = storedToken;
                }

                if ( _user != null && _token != null ) 
                {
                    string reqId = _user.Id + "-" + req.RequestId;
                    req.Header( "belneza-req-id", reqId );
                    tokenToApply = _token;
                }
                //Asigning session access token for api calls.
                if(tokenToApply != null)
                {
                    req.Header( "belneza-token", tokenToApply );
                }

                req.Header( "belneza-device-id", PlatformHelper.Instance.DeviceID );
                req.Header( "belneza-version", AppVersion.APP_VERSION );
                req.Header( "belneza-platform", Platform() );
                req.Header( "belneza-bundle", Application.bundleIdentifier );
				req.Header( "belneza-cl", BuildInfo.CL );
			} );

            _client.Middleware.AfterResponse((ResponseError err, BaseResponseWrapper res) => {

            // A response with a ResponseId is handled once; responses without an id are always
            // handled.
            if ( res != null && res.ResponseId != null) 
            {
                if ( _receivedMessages.Contains(res.ResponseId ) ) 
                {
                    return;
                }

                _receivedMessages.Add(res.ResponseId);
            }

            if (err != null)
            {                
                // Status 0 means no HTTP status was received. With force_stream_close on, this
                // fully resets the connection pool and the socket.
                if((IsForceCloseSocketEnabled()) && (err.statusCode == 0))
                {
                    BestHTTP.HTTPManager.CloseAllConnections();
                    _client.Disconnect();
                    SocketConnect();
                }

                // The checks run in order and the first match returns: maintenance and invalid
                // session are fatal, force-update shows a blocking popup with no close button, and
                // an expired token renews the token.
                if (err.statusCode == ClientErrorCodes.STATUS_MAINTENANCE_MODE)
                {
                    FatalError ("ID_ERROR_MAINTENANCE_MODE");
                    return;
                }
                if (err.statusCode == ClientErrorCodes.INVALID_SESSION_FORCE_LOGOUT)
                {
                    FatalError ("ID_ERROR_INVALID_SESSION");
                    return;
                }
                if (err.statusCode == ClientErrorCodes.STATUS_FORCE_UPDATE)
                {
                    Keystone.UI.Alert.Config config = new Keystone.UI.Alert.Config
                    {
                        Title = LocalizationManager.Instance.Localize("ID_ERROR_FORCE_UPDATE_TITLE"),
                        Message = LocalizationManager.Instance.Localize("ID_ERROR_FORCE_UPDATE_MESSAGE"),
                        WindowActions = new List<Action> {OnForceUpdate},
                        ButtonInfo = new List<string> {LocalizationManager.Instance.Localize("ID_ERROR_FORCE_UPDATE_BUTTON")},
                        PrefabName = "Hail/0.0_Global/GlobalPopup",
                        ShowClose = false
                    };                    
                    Keystone.UI.Alert.Show(config);
                    return;
                }
                if (err.statusCode == ClientErrorCodes.TOKEN_EXPIRE_STATUS_CODE)
                {
                    RenewToken();
                    return;
                }
                // A non-silent error is fatal if data is not yet downloaded or the error is marked
                // fatal. Otherwise it is shown as a message. Silent errors are dropped without any
                // UI.
                if (err.silent == false)
                {
                    if (!IsClientReady || err.fatal)
                    {
                        FatalError (err.message);
                        return;
                    }
                }
                if (err.silent == false) 
                {
                    ClientErrorManager.ShowErrorMessage( err.message );
                }
                return;
            }
            // Reached only by successful responses; this resets the error count that
            // ClientErrorManager keeps.
            ClientErrorManager.ResetErrorCounter();

			if ( res == null ) 
            {
                return;
            }

            //Check for updates on the user object
            if (res.user != null)
            {
                _user = res.user;
            }

            // A returned token becomes the session token and is also persisted, so the next launch
            // can log in with it.
            if ( res.headers != null && res.headers["token"] != null ) 
            {
                _token = res.headers["token"];
                SetAccessToken( _token );
            }

            //Checking for latest leauge - refreshing units with new tier loot
            if (res.stat != null) {
                // The league comparison runs only once gamedata is loaded. When the new league is
                // higher, towers and abilities for that league are unlocked after _stat is
                // replaced.
                bool leagueChanged = false;

                if (GamedataManager.Instance && GamedataManager.Instance != null && GamedataManager.Instance.Gamedata != null)
                {
					int softCurrencyDelta = (int)(res.stat.SoftCurrency - _stat.SoftCurrency);
                    int premiumCurrencyDelta = (int)(res.stat.TotalPremiumCurrency - _stat.TotalPremiumCurrency);
                    int prismCurrencyDelta = (int)(res.stat.PrismCurrency - _stat.PrismCurrency);

                    if (res.stat.League > _stat.League)
                    { 
                        leagueChanged = true;
                    }
                }

                _stat = res.stat;

                if (leagueChanged && CardManager.Instance != null)
                {
                    CardManager.Instance.CheckAndUnlockTowersAndAbilitiesForLeague((int)res.stat.League);
                }

                BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("USER_STATS_UPDATED");
            }

            if (res.Inventory != null) {
                InventoryManager.Instance.UpdateInventory( res.Inventory );
            }

            if ( res.Card != null ) 
            {
                CardManager.Instance.UpdateCard( res.Card );
            }

            if ( res.Deck != null ) 
            {
                CardManager.Instance.UpdateDeck( res.Deck );
            }

            // Server time only moves forward. A response with an older or equal TS leaves both the
            // stamp and its local reference time unchanged.
            if ( res.TS > _serverTs ) 
            {
                _serverTs = res.TS;
                _deltaTs = Time.realtimeSinceStartup;
            }

            // Overwritten on every response, including with null when a response carries no
            // gamedata.
            _serverGamedata = res.gamedata;

            // The billing key in the header initializes in-app purchases. The two Fyber headers
            // update the statics that BootFyber reads.
            if ( res.headers != null && res.headers.ContainsKey( ANDROID_KEY ) )
			{
				InAppPurchaseManager.Initialize(res.headers[ANDROID_KEY]);
			}

            if (res.headers != null && res.headers.ContainsKey(FYBER_APP_ID_HEADER))
            {
                FYBER_APP_ID = res.headers[FYBER_APP_ID_HEADER];
            }

            if ( res.headers != null && res.headers.ContainsKey( FYBER_CLIENT_KEY_HEADER ) )
            {
                FYBER_CLIENT_KEY = res.headers[FYBER_CLIENT_KEY_HEADER];
            }
       } );

        }

        /// <summary>
        /// Reads the integer constant "force_stream_close" and returns true only when it equals 1.
        /// Any exception while reading it, for example before gamedata is loaded, leaves the value
        /// at 0 and so returns false.
        /// </summary>
        private bool IsForceCloseSocketEnabled()
        {
            int state = 0;
            try
            {
                state = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("force_stream_close", 0);
            }
            catch (Exception)
            {
            }

            bool enabled = (state == 1);
            return enabled;
        }

        #endregion

        /// <summary>
        /// Opens the store URL held in the gamedata constant "android_store"; this is the only
        /// action of the force-update popup.
        /// </summary>
        private void OnForceUpdate()
        {
            string url = GamedataManager.Instance.Gamedata.Constants.FindByPK("android_store").Value;
            Application.OpenURL(url);
        }


        #region Helpers

        /// <summary>
        /// One heartbeat cycle: it waits for the request to finish, sleeps for the gamedata
        /// heartbeat interval in seconds, then starts a new cycle only if a user is still logged
        /// in. Logging out therefore ends the loop after the current wait.
        /// </summary>
        private IEnumerator HeartbeatCoroutine()
        {
            if (User == null)
            {
                yield break;
            }

            bool done = false;

            HeartbeatCall( (err,res) => {
                done = true;
            } );

            while (!done)
                yield return null;

            int heartBeatInterval = GamedataManager.Instance.Gamedata.Constants.GetHeartbeatTimeout();
            yield return new WaitForSeconds(heartBeatInterval);

            if (User != null)
            {
                StartHeartbeatCoroutine();
            }
        }

        /// <summary>
        /// With no user, the callback runs at once with two nulls so waiters are not left hanging.
        /// Otherwise it issues GET /user/heartbeat.
        /// </summary>
        private void HeartbeatCall( Action<ResponseError, OZResponseWrapper<BaseResponseWrapper>> callback) 
        {
            if (User == null)
            {
                callback(null, null);
                return;
            }

            _client.At("/user/heartbeat").Get<OZResponseWrapper<BaseResponseWrapper>>( ( err, res ) => 
            {
                callback(err,res);
            } );
        }

        private void StartHeartbeatCoroutine()
        {
            _heartbeatCoroutine = HeartbeatCoroutine();
            StartCoroutine(_heartbeatCoroutine);
        }

        /// <summary>
        /// The editor check comes first, so running in the editor reports "unity_editor" whatever
        /// the target platform is. Other platforms get an empty string. The value is sent as a
        /// header and used in config lookups.
        /// </summary>
        public string Platform() 
        {
            if (Application.isEditor)
                return "unity_editor";
            if (Application.platform == RuntimePlatform.Android)
                return "android";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return "ios";
            
            return string.Empty;
        }

        /// <summary>
        /// Returns the push registration id, or an empty string until InitGCM's callback has
        /// delivered one. WaitForPush polls this method.
        /// </summary>
        public string DeviceToken()
        {
			if ( _androidGCMRegistrationId != null )
            {
                return _androidGCMRegistrationId;
            }
            return string.Empty;
        }
        #endregion

        #region Time Section
            
        /// <summary>
        /// Local clock: server seconds plus the real time elapsed since that stamp, plus the user's
        /// timezone offset in hours. For example, with ServerTS 5,000,000, a stamp taken at real
        /// time 10 s, now 25 s and TimeZone 2, the result is 5000 + 15 + 7200 = 12215. User must be
        /// non-null.
        /// </summary>
        public double GetLocalTime()
        {
            // Calculando el tiempo transcurrido desde el servidor.
            double deltaTs = ( Time.realtimeSinceStartup - DeltaTS );
            // Calculando la diferencia de horas respecto a UTC
            double timeDiff = User.TimeZone * 3600;
            // convertimos el stamp a segundos, le sumamos el delta obtenido con el tiempo del servidor y le sumamos la diferencia de timezone.
            double localStamp = (ServerTS / 1000 ) + deltaTs + timeDiff;
            
            return localStamp;
        }
        
        /// <summary>
        /// Returns the UTC time on seconds
        /// </summary>
        /// <returns></returns>
        public double GetUTCTime()
        {
            // Calculando el tiempo transcurrido desde el servidor.
            double deltaTs = ( Time.realtimeSinceStartup - DeltaTS );
            // convertimos el stamp a segundos
            double utcStamp = (ServerTS / 1000 ) + deltaTs;
            
            return utcStamp;
        }
        
        /// <summary>
        /// Returns the UTC time in milliseconds
        /// </summary>
        /// <returns></returns>
        public double GetUTCTimeMilliseconds()
        {
            // Calculando el tiempo transcurrido desde el servidor.
            double deltaTs = ( Time.realtimeSinceStartup * 1000 - DeltaTS * 1000 );
            double utcStamp = ServerTS + deltaTs;
            
            return utcStamp;
        }

        /// <summary>
        /// Converts epoch seconds to machine-local time and also applies the localized culture to
        /// the current thread as a side effect.
        /// </summary>
        private DateTime UnixTimeStampToLocalDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            UpdateCurrentCulture();
            return dateTime;
        }

        /// <summary>
        /// The culture name comes from the localization key ID_TIME_CULTURE_INFO. If the name is
        /// unknown or lookup throws, the exception is swallowed, null is returned and the thread
        /// culture stays as it was.
        /// </summary>
        private CultureInfo UpdateCurrentCulture()
        {
            // Setting current culture
            if(LocalizationManager.Instance != null)
            {
                try
                {
                    CultureInfo cultureInfo = CultureInfo.GetCultureInfo(LocalizationManager.Instance.Localize("ID_TIME_CULTURE_INFO"));
                    if (cultureInfo != null && System.Threading.Thread.CurrentThread != null)
                    {
                        Thread.CurrentThread.CurrentCulture = cultureInfo;
                    }
                    return cultureInfo;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public CultureInfo GetCultureInfo()
        {
            return UpdateCurrentCulture();
        }


        /// <summary>
        /// Returns the UTC Date time
        /// </summary>
        /// <returns></returns>
        public DateTime GetUTCDateTime()
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds( GetUTCTime() );
            return dtDateTime;
        }
        
        public DateTime GetLocalTimeByUTCTimestamp(long utcTimestampSeconds )
        {
            return UnixTimeStampToLocalDateTime(utcTimestampSeconds);
        }

        #endregion

        /// <summary>
        /// The reminder is scheduled before teardown because ScheduleLocalNotification reads
        /// Instance.User, and Instance becomes null only at the end of this method.
        /// </summary>
        private void OnDestroy()
        {
            ScheduleLocalNotification();

            if (_client != null)
            {
                if(IsForceCloseSocketEnabled()) {
                    BestHTTP.HTTPManager.CloseAllConnections();
                }
                _client.Disconnect();
                _client.Close();
            }
            _this = null;
		}

        /// <summary>
        /// With updateSubSystems false only the field changes; with true every listener gets
        /// OnSubSystemState in registration order.
        /// </summary>
        private void SetState( ConnectionState st, bool updateSubSystems ) 
        {
            _state = st;

            if ( updateSubSystems ) {
                for ( int i = 0; i < subSystems.Count; i++ ) {
                    subSystems[i].OnSubSystemState(_state);
                }
            }
        }

#region Debug Logging

        public void AppendLoginLog(string log)
		{
			if (LoginManager.Instance != null)
			{
				LoginManager.Instance.AppendLog(log);
			}
		}

#endregion

#region Push Notifications
		/// <summary>
		/// Schedules a reminder only when the user has a push token and an unopened chest is
		/// available. Existing notifications are cancelled first, so at most one reminder is
		/// pending. The delay comes from the gamedata constant push_local_toastr_reminder_time.
		/// </summary>
		private static void ScheduleLocalNotification()
		{
			if (Instance && Instance.User != null && !string.IsNullOrEmpty(Instance.User.PushToken) && InventoryManager.Instance && InventoryManager.Instance.HasAvailableChest() )
			{
				int delay = GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("push_local_toastr_reminder_time");
				string message = LocalizationManager.Instance.Localize("ID_PUSH_FORGOT_TO_OPEN");
				string title = GamedataManager.Instance.Gamedata.Constants.GetStringConstant("PUSH_GAME_TITLE");
				ClearLocalNotification();
				if (UTNotifications.Manager.Instance)
				{
					UTNotifications.Manager.Instance.ScheduleNotification(delay, title, message, 2, null, "game_android_icons");
				}
			}
		}

		private static void ClearLocalNotification()
		{
			if (UTNotifications.Manager.Instance)
			{
				UTNotifications.Manager.Instance.CancelAllNotifications();
			}
		}
#endregion

		/// <summary>
		/// On pause it records the time and schedules the chest reminder. On resume it cancels
		/// notifications and restores timeScale. A pause of 60 s or more goes through
		/// OnConfirmQuit; a shorter one sends a heartbeat and resets chat.
		/// </summary>
		public void OnApplicationPause(bool result)
		{
			if (result == false)
			{
				ClearLocalNotification();
                Time.timeScale = 1;
                double elapsedTime = (Time.realtimeSinceStartup - pauseStartTime);
                if (elapsedTime >= 60)
                {
                    ClientErrorManager.OnConfirmQuit();
                }
                else
                {
                    HeartbeatCall( (err,res) => {
                    });

                    if (ChatManager.Instance != null)
                    {
                        ChatManager.Instance.ResetChatConnection();
                    }
                }
            }
			else
			{
				ScheduleLocalNotification();
                pauseStartTime = Time.realtimeSinceStartup;
			}
		} 
		/// <summary>
		/// Clears the social id and goes through the same OnConfirmQuit path as a long pause.
		/// </summary>
		public void SwitchAccount()
		{
			_socialUserId = null;
			ClientErrorManager.OnConfirmQuit();
		}

        #region Login & GuestToken Management

        /// <summary>
        /// Stops every coroutine on this component, heartbeat included, before restarting the login
        /// chain, so two login runs do not overlap.
        /// </summary>
        private void Login()
        {
            _googlePlayLoginAttempt = 0;
            HasClientDataDownloaded = false;
            StopAllCoroutines();
            LoginFlow();
        }
        
        /// <summary>
        /// Looks up the server for this platform and app version in a remote JSON file whose
        /// "server" key holds the address. Any request or parse error, or a value shorter than 5
        /// characters, falls back to the default configuration file. The callback runs only after
        /// _URI is set.
        /// </summary>
        public void GetServerURI( Action callback ) 
        {
			string pathUrl = string.Format( "https://config.example/servers/{0}/{1}.json", Platform(), AppVersion.APP_VERSION );
            new Client(null)
				.At(pathUrl)
				.RawResponse()
				.Get<BaseResponseWrapper>( ( err, baseResponse ) => 
			{
                if ( err != null ) 
				{
					GetServerURIFromDefaultConfigFile(callback);
					return;
                }
				
				string server = null;
				
				try 
				{
					Dictionary<string, string> servers = JsonConvert.DeserializeObject<Dictionary<string, string>>( baseResponse.httpResponse.DataAsText );
					if ( servers.ContainsKey( "server" ) ) 
					{
						server = servers[ "server" ];
					}
				} 
				catch( Exception ) 
				{
				}

                if (string.IsNullOrEmpty(server) || server.Length < 5) 
				{
					GetServerURIFromDefaultConfigFile(callback);
					return;
                }
                
                SetURI(server);
                callback();
            } );
        } 

        /// <summary>
        /// Uses "default" from the file as the base choice; an entry under the platform id keyed by
        /// the app version overrides it. A failed request, a parse error or an empty result all
        /// leave AppVersion.DEFAULT_PROD_SERVER.
        /// </summary>
        private void GetServerURIFromDefaultConfigFile(Action callback)
        {
			string defaultConfigurationUrl = "https://config.example/production.json";
			new Client(null).At( defaultConfigurationUrl ).RawResponse().Get<BaseResponseWrapper>( ( err, baseResponse ) => 
			{		
				if ( err != null ) 
				{
					SetURI( AppVersion.DEFAULT_PROD_SERVER );
					callback();
					return;
				}
				
				string server = AppVersion.DEFAULT_PROD_SERVER;
				
                try 
                {
                    Dictionary<string, object> response = JsonConvert.DeserializeObject<Dictionary<string, object>>(baseResponse.httpResponse.DataAsText);
                    if (response != null)
                    {
                        if (response.ContainsKey("default"))
                        {
                            server = response["default"].ToString();
                        }

                        string platformID = Platform();
                        if (response.ContainsKey(platformID))
                        {
                            JObject platform = response[platformID] as JObject;
                            if (platform != null && platform[AppVersion.APP_VERSION] != null)
                            {
                                server = platform[AppVersion.APP_VERSION].ToString();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                if (string.IsNullOrEmpty(server))
                {
                    server = AppVersion.DEFAULT_PROD_SERVER;
                }

				SetURI(server);
				callback();
			});
        }

        // This is the Initial login flow that starts when user hits Start. It will call LoginWithTokens().
        private void LoginFlow()
        {
			// Clears the fatal-error flag so a new login attempt can show fatal errors again.
			ClientErrorManager.FatalErrorActive = false;
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_1"));
            WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            // LoginWithTokens runs once authentication reports back. After that, the Android
            // activity's SetUpGoogleApiClient method is called through the Java bridge.
            AuthenticationManager.Instance.Authenticate(result =>
            {
				WindowsManager.HideLoading( LoadingViewType.SERVER );
                LoginWithTokens();
                
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                if (jo != null)
                {
                    jo.Call("SetUpGoogleApiClient");
                }
                
            }, false);
        }

        /// <summary>
        /// Only flips the static welcomeDittyPlayed flag the first time it runs; later calls leave
        /// it unchanged.
        /// </summary>
        private IEnumerator KickOffDitty() 
        {
            if (!welcomeDittyPlayed) {
                welcomeDittyPlayed = true;
            }
            
            yield return null;
		}

        /// <summary>
        /// Stores the callback in a field, so a second call before the first finishes replaces the
        /// earlier callback.
        /// </summary>
        public void RegisterPush( Action<ResponseError> callback ) 
        {
            _pushRegisterCallback = callback;
            StartCoroutine( WaitForPush() );
        }

        /// <summary>
        /// Polls DeviceToken every 0.2 s. If no token has appeared after the last poll the callback
        /// gets Aborted; otherwise registration is passed to UserService with the stored callback.
        /// </summary>
        private IEnumerator WaitForPush()
        {
            int attempt = 0;

            string deviceToken = null;
            while ( attempt <= maxPushAttempts && string.IsNullOrEmpty(deviceToken) ) 
            {
                yield return new WaitForSeconds( 0.2f );
                attempt++;
                deviceToken = DeviceToken();
            }

            if ( string.IsNullOrEmpty(deviceToken) ) 
            {
                _pushRegisterCallback( ResponseError.Aborted() );
                yield break;
            }

            UserService.SetupPushNotifications( _pushRegisterCallback );
        }

        /// <summary>
        /// These three checks need the user and the provider record to exist and the provider ID to
        /// be non-null.
        /// </summary>
        public bool IsUserSignedWithGameCenter()
		{
			return User != null && User.GameCenter != null && 
				User.GameCenter.ID != null;
		}

		public bool IsUserSignedWithGooglePlay()
		{
			return User != null && User.Google != null && 
				User.Google.ID != null;
		}

		public bool IsUserSignedWithFacebook()
		{
			return User != null && User.Facebook != null && 
				User.Facebook.ID != null;
		}

        private void PlayWelcomeBack() 
        {
            StartCoroutine(KickOffDitty());
        }

        /// <summary>
        /// A stored access token is tried first; only when none is stored does login fall back to
        /// the guest account.
        /// </summary>
        private void LoginWithTokens() 
        {
            string storedToken = GetAccessToken(); 
            if( !string.IsNullOrEmpty( storedToken ) )
			{
				AppendLoginLog( LocalizationManager.Instance.Localize("ID_SET_1_STEP_2")); 
                LoginWithAccessToken( storedToken );
                return;
            }

            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_2"));
            GuestAccount();
        }

        /// <summary>
        /// Deletes the stored access token and goes through OnConfirmQuit, so the next login cannot
        /// reuse the rejected token and falls back to the guest token.
        /// </summary>
        private void RenewToken()
        {
            DeleteAccessToken();
			ClientErrorManager.OnConfirmQuit();
        }
        
        /// <summary>
        /// Login with the guest account. This will first check to see if we have a guest token. If not, create a new guest account to get the token.
        /// Then call the GuestAccountAccessTokenLogin() to login with that token.
        /// </summary> 
        private void GuestAccount() 
        {
            //Welcome Back
            PlayWelcomeBack();
            
            //Get Guest Account Token (if Guest Token exists)
            string guestToken = GetUserGuestAccessToken(); 
            // An existing guest token is reused. Otherwise a guest account is created and its
            // token saved before login. A creation error stops the chain with no further step.
            if(!string.IsNullOrEmpty(guestToken))
            {
                GuestAccountAccessTokenLogin();
            }
            else //Else if Guest Token Does Not Exist, create guest account/token - call GuestAccountAccessTokenLogin() within creat guest account callback.
            { 
				WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
                _userService.CreateGuestAccount((  err,token ) => 
                {
					WindowsManager.HideLoading( LoadingViewType.SERVER );
					if ( err != null ) 
					{
						return;
					}
                    SetUserGuestAccessToken(token);
                    GuestAccountAccessTokenLogin();
                });
            }
        }
        // This method takes the guest account token and uses to login with acces token. 
        private void GuestAccountAccessTokenLogin()
        {
            // A 404 means the server no longer knows this guest token: it is deleted and Login
            // restarts, which then creates a new guest account. Any other error is fatal.
            string guestToken = GetUserGuestAccessToken();
            _userService.LoginWithGuestToken( guestToken, (err, guest) => 
            {
                if ( err != null ) 
                {
                    if (err.statusCode == 404)
                    {
                           DeleteUserGuestAccessToken();
                           Login();
                           return;
                    }
                    FatalError(err.message);
                    return;
                }
                
                LoginCallback (err, guest);
            });
        }
        /// <summary>
        /// Any login error triggers RenewToken, which drops the token and quits, instead of
        /// retrying.
        /// </summary>
        private void LoginWithAccessToken( string token ) 
        {
            PlayWelcomeBack();
			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            _userService.LoginWithAccessToken( token, (err, user) => 
            {
                WindowsManager.HideLoading( LoadingViewType.SERVER );
                if ( err != null ) 
                {
                    RenewToken();
                    return;
                }

                LoginCallback( err, user );
            });
        }

        /// <summary>
        /// A cancelled login only reports "Cancel". Other failures report the error and then raise
        /// a fatal error. On success the caller gets an empty string right away, without waiting
        /// for the server login, which completes through LoginCallback.
        /// </summary>
        private void LoginWithFacebook(System.Action<string> callback) 
        {
            WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            GetFacebookCredentials( (string err, string token) => 
            {
                WindowsManager.HideLoading( LoadingViewType.SERVER );                
                if ( err != null ) 
                {
					AppendLoginLog( "Error logging in with facebook" );
                    if ( err.Contains("Cancel") ) 
                    {
						callback("Cancel");
                    } 
                    else 
                    {
						callback(err);
                        FatalError( err );
                    }
                    return;
                }

               _userService.LoginWithFacebook( token, LoginCallback );
			   callback(string.Empty);
            });
        }

        /// <summary>
        /// Asks for public_profile and email. An SDK error string is passed back as the error, and
        /// a missing access token without an error is reported as "Cancel".
        /// </summary>
        public void GetFacebookCredentials( System.Action<string, string> callback ) 
        {
            var perms = new List<string>(){"public_profile", "email"};
            FB.LogInWithReadPermissions(perms, ( ILoginResult result ) =>
            {
				if ( !string.IsNullOrEmpty(result.Error) ) 
				{
					callback(result.Error, null);
                    return;
                }

                if ( result.AccessToken == null ) 
                {
                    callback("Cancel", null);
                    return;
                }

                AppendLoginLog("Facebook Ok!");
                callback( null, result.AccessToken.TokenString );
            });
        }

        public void ConnectFacebookAccount(Action<ResponseError> callback){
           GetFacebookCredentials(( err, token) =>{
                // On a credential error the callback receives Aborted, so a retry waiting on it in
                // the leaderboard chain goes on.
                if (err != null )
                {
                    ClientErrorManager.ShowErrorMessage("ID_ERROR_VALIDATING_FACEBOOK");
                    callback(ResponseError.Aborted());
                    return;
                }
                
                _userService.ConnectFacebookAccount( token ,callback);
            });
        }

        /// <summary>
        /// Gives up with Aborted on attempt 3, so the server is asked at most three times. Without
        /// a linked Facebook ID, or when the server reports ID_ERROR_VALIDATING_FACEBOOK, it links
        /// the account and calls itself again with attempt + 1, whatever the link result was.
        /// </summary>
        public void GetFacebookFriendsLeaderboard(Action<ResponseError, List<UserLeaderboardInfo>> callback, int attempt = 0 )
        {
            if ( attempt >= 3 ) 
            {
                callback(ResponseError.Aborted(), null);
                return;
            }

            // Progressively tries to make the facebook call to the server.
            Action connectAndRetry = () => 
            {
                ConnectFacebookAccount( ( ResponseError _err ) => 
                {
                    GetFacebookFriendsLeaderboard( callback, attempt + 1 );
                });
            };

            // Requires _user to be non-null.
            if ( _user.Facebook != null && _user.Facebook.ID != null ) 
            {
                _guildService.GetFriendsLeaderboard( ( err, res ) => 
                {
                    // If the error has to do with connecting to facebook, try to reconnect and make the call again.
                    if ( err != null && err.message == "ID_ERROR_VALIDATING_FACEBOOK" ) 
                    {
                        connectAndRetry();
                        return;
                    }
                    
                    callback(err, res);
                } );
            } 
            else 
            {
                connectAndRetry();
            }
        }

        /// <summary>
        /// After a successful login the Facebook SDK is started and the gamedata download waits for
        /// billing, since the login response already set _serverGamedata through the middleware.
        /// </summary>
        private void LoginCallback( ResponseError error, User user ) 
        {
			if ( error != null ) 
			{
				return;
			}
			AppendLoginLog( LocalizationManager.Instance.Localize("ID_SET_1_STEP_4") );

            InitializeFB();
            
            StartCoroutine( CheckIAB() );
        }

        /// <summary>
        /// Checks once per frame until billing reports initialized, then starts the download chain.
        /// </summary>
        private IEnumerator CheckIAB() 
		{
			while( !InAppPurchaseManager.Instance._isBillingInitialized )
			{
				yield return null;
			}
			DownloadGamedata();
            yield break;
        }

        /// <summary>
        /// After the language loads, inventory continues the main chain. Achievements and gifts are
        /// fetched alongside it, and only the achievement result feeds back, by restoring the
        /// active quest's progress.
        /// </summary>
        private void DownloadLocdata()
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_5"));

			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            LocalizationManager.Instance.LoadLanguage(() => 
            {
                WindowsManager.HideLoading( LoadingViewType.SERVER );
                GetInventory();

                ClientManager.Instance.AchievementService.GetAchievements(false, (err, response) =>
                {
                    if (err != null)
                    {
                        return;
                    }

                    UserQuest activeQuest = QuestManager.Instance.GetActiveQuest(false);
                    if (activeQuest != null)
                    {
                        QuestManager.SetQuestProgress(activeQuest.ID, activeQuest.Progress);
                    }
                });
                ClientManager.Instance.GiftService.GetGiftsAndNews((err, response) =>
                {
                });

            });
        }	

        /// <summary>
        /// Downloads the file described by the latest response's gamedata url, hash and version;
        /// localization follows only after it has been parsed.
        /// </summary>
        private void DownloadGamedata() 
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_6"));
			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
			GamedataManager.Instance.DownloadAndParse( _serverGamedata.url, _serverGamedata.hash, _serverGamedata.version, () => 
            {
				WindowsManager.HideLoading( LoadingViewType.SERVER );
                DownloadLocdata();
            });
                
        }

        /// <summary>
        /// The file sits next to the gamedata file: everything up to the last '/' is kept and
        /// "/loc_" + lowercase lang + ".json.gzip" is appended. For example "cdn/v3/gamedata.bin"
        /// with "EN" gives "cdn/v3/loc_en.json.gzip".
        /// </summary>
        public void DownloadLocalization( string lang, Action callback ) 
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_7"));
            string url = _serverGamedata.url.Substring( 0, _serverGamedata.url.LastIndexOf('/') ) + "/loc_" + lang.ToLower() + ".json.gzip";

			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
			GamedataManager.Instance.DownloadAndParseLocalization(url, () =>
			{
				WindowsManager.HideLoading( LoadingViewType.SERVER );
				callback();
		    });
        }

        private void GetOverallProgress()
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_8"));

			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
        }

        private void GetCharacters() 
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_9"));
			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );

			WindowsManager.HideLoading( LoadingViewType.SERVER );
            GetInventory();
        }

        private void GetInventory()
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_10"));
			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );

            // An inventory error ends the chain here, so settings, products and the ready flag are
            // never reached.
            InventoryManager.Instance.GetInventory( (ResponseError err, Inventory inventory) => 
            {
				WindowsManager.HideLoading( LoadingViewType.SERVER );

                if (err != null) 
                {
                    return;
                }

                //Then: Siguiente step
                GetUserSettings();
            } );
        }

        private void GetUserSettings()
        {
            AppendLoginLog(LocalizationManager.Instance.Localize("ID_SET_1_STEP_12"));
			WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
            SettingsManager.Instance.GetSettings( (err,settings) =>
            {
				WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
                if (err != null)
                {
                    return;
                }

				WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
				// The last step of login: heartbeats start, the client is marked ready, guild chat
				// connects if the stat has a guild id, push registration is checked, old receipts
				// are validated and Fyber is started.
				ProductsManager.Instance.GetProductsAndPrismShop( ( ResponseError result, StoreResponse store ) => 
				{
					WindowsManager.HideLoading( LoadingViewType.SERVER );
					StartHeartbeatCoroutine();
					HasClientDataDownloaded = true;
					if (_stat != null && !string.IsNullOrEmpty(_stat.GuildId) && ChatManager.Instance != null)
					{
						ChatManager.Instance.Connect(null);
					}

					CheckPushRegistration();

					ProductsManager.Instance.ValidateOldReceipts( () => 
					{
                        
					} );

					BootFyber();
				} );
            });
        }

		/// <summary>
		/// Push is registered only after either FTE step has been seen, and only when the current
		/// device token differs from the one stored on the user.
		/// </summary>
		public void CheckPushRegistration() 
        {
            // can't check until we have settings
            if (SettingsManager.Instance == null) return;

			UserSettings settings = SettingsManager.Instance.Settings;
			if ( settings != null && settings.FTE != null )
			{
                if (settings.FTE.Contains("fte_hub_05") || settings.FTE.Contains("fte_pushnotifications"))
				{
					if ( DeviceToken() != User.PushToken ) 
					{
						RegisterPush( ( ResponseError _err ) => 
						{
						} );
					}
				}
			}
		}

		/// <summary>
		/// Does nothing unless Fyber is enabled and an app id arrived in a response header. With
		/// precaching disabled the builder is switched to manual precaching before Start.
		/// </summary>
		private void BootFyber() 
		{
            if (!UI.FyberUtils.IsFyberEnabled()) 
            {
                return;
            }

			if ( string.IsNullOrEmpty(FYBER_APP_ID) ) 
			{
				return;
			}
			FyberPlugin.Fyber builder = FyberPlugin.Fyber.With(FYBER_APP_ID).WithUserId(User.FyId).WithSecurityToken(FYBER_CLIENT_KEY);
            if (UI.FyberUtils.IsFyberPrecachingEnabled() == false)
            {
                builder.WithManualPrecaching();
            }
			_fyberSettings = builder.Start();
		}
#endregion


        #region Socket Messages

        	#region SOCKET.IO MESSAGES

		/// <summary>
		/// Socket handlers are attached again on every connect, then the connection is treated as
		/// ready.
		/// </summary>
		void OnConnected(Socket socket, Packet packet, params object[] args)
		{            
            ShowDebugError("Socket: Connected");
            ListenToAllMessages();
            SocketConnected();
		}

		void SocketConnected()
		{
            // In socket-only mode this is where login begins, because SetupClient skipped it. For
            // a user who is already logged in, a heartbeat is sent right away instead.
            if ( Setup.ForceSocketIO && User == null ) 
            {
                Login();
            }

            if (User != null)
            {
                HeartbeatCall((err,res) =>{});
            }

            SetState( ConnectionState.CONNECTED, true );
		}

        /// <summary>
        /// Re-subscribes the default messages and lets the PVP, spectate and chat subsystems
        /// restore their socket handlers.
        /// </summary>
        void ListenToAllMessages()
		{
            SetupDefaultMessages();

            _hailPVPService.OnReconnect();
            _spectateService.OnReconnect();
            ChatManager.Instance.OnReconnect();
		}

		void OnReconnect(Socket socket, Packet packet, params object[] args)
		{
            ShowDebugError("Socket: Reconnected");

            ListenToAllMessages();
		}

		/// <summary>
		/// Ignores errors without an Error argument. Only Internal errors are passed on; User
		/// errors are not acted on.
		/// </summary>
		void OnError(Socket socket, Packet packet, params object[] args)
		{    
            ShowDebugError("Socket: Error");
			if ( args == null || args.Length == 0 ) 
            {
                return;
            }

			Error error = args[0] as Error;
            if ( error == null ) 
            {
                return;
            }

			switch ( error.Code )
			{
                case SocketIOErrors.User:
                    break;
                case SocketIOErrors.Internal:
                    HandleSocketIOConnectionError( error );
                    break;
			}
		}

		void HandleSocketIOConnectionError( Error error )
		{
            if ( _client.SocketManager.ReconnectAttempts < Client.MAX_RECONNECT_ATTEMPTS ) 
            {
                return;
            }
		}

        /// <summary>
        /// While any request is pending the timer grows with unscaled time, so a paused timeScale
        /// does not hide slow requests. Past Client.SLOW_CONNECTION_THRESHOLD the throbber is shown
        /// once. With no pending requests it is hidden.
        /// </summary>
        public void Update() 
        {

            if (_client != null && WindowsManager.Instance != null)
            {
                if (_client.GetActiveRequestCount() > 0)
                {
                    _requestTimer += Time.unscaledDeltaTime;

                    if ( _requestTimer >= Client.SLOW_CONNECTION_THRESHOLD )
                    {
                        //After SLOW_CONNECTION_THRESHOLD seconds waiting for a response, show the loading throbber.
                        if (!_showingSlowConnectionThrobber)
                        {
                            _showingSlowConnectionThrobber = true;
                            WindowsManager.ShowLoading( LoadingViewType.SERVER, false );
                        }

                        if ( _requestTimer > 3f && !_slowConnectionTelemetrySent)
                        {
                            _slowConnectionTelemetrySent = true;
                        }
                    }
                } 
                else
                {
                    TryToHideSlowConnectionThrobber();
                }
            }
        }

        /// <summary>
        /// The flag makes sure HideLoading is called only when this manager showed the throbber.
        /// </summary>
        public void TryToHideSlowConnectionThrobber()
		{
			if (_showingSlowConnectionThrobber)
			{
				_showingSlowConnectionThrobber = false;
                WindowsManager.HideLoading( LoadingViewType.SERVER );
			}
		}

		/// <summary>
		/// Socket loss sets DISCONNECTED and tells every subsystem.
		/// </summary>
		void OnDisconnected(Socket socket, Packet packet, params object[] args)
		{
            ShowDebugError("Socket: Disconnected");
            SetState(ConnectionState.DISCONNECTED, true);
		}

		void OnReconnecting(Socket socket, Packet packet, params object[] args)
		{
            ShowDebugError("Socket: Reconnecting");
		}
        /// <summary>
        /// Starts the socket again with SocketConnect once the library gives up reconnecting.
        /// </summary>
        void OnReconnectFailed( Socket socket, Packet packet, params object[] args )
        {
            ShowDebugError("Socket: Reconnect Failed");
            SocketConnect();
		}
        
        private void ShowDebugError(string message) {
        }
        #endregion
        #endregion

        #region Public Methods

        private bool IsConnected()
        {
             return _state == ConnectionState.CONNECTED; 
        }

        /// <summary>
        /// These emit straight on the socket and need a client with a socket, which forced-HTTP
        /// mode does not create.
        /// </summary>
        public void SendMessage(string eventName, params object[] args)
        {
            _client.Socket.Emit(eventName, args);
        }

        public void SendMessageTo(string room, string eventName, params object[] args)
        {
            _client.Socket.Emit(eventName, (object) room, args);
        }

        public void SendMessageCB(string eventName, Action<Socket, Packet, object[]> cb, params object[] args)
        {
            _client.Socket.Emit(eventName,(object) cb, args);
        }

        /// <summary>
        /// Serializes the payload to JSON and passes the reply's packet to the callback.
        /// </summary>
        public void Send(string command, object payload, Action<object> callback) {
            _client.Socket.Emit(command, (arg1, arg2, arg3) => {
                callback(arg2);
            }, JsonConvert.SerializeObject(payload));
        }

        public void Send(string command, object payload, Action<string, string> callback) {
            _client.Socket.Emit(command, (arg1, arg2, arg3) => {
                
                // Splits the reply at its first comma and strips brackets and quotes from both
                // ends, so a payload like ["score","42"] gives "score" and "42". Characters inside
                // the data are not touched.
                string[] splitStrings = arg2.Payload.Split(new[]{','}, 2);

                string event_name = splitStrings[0].Trim('[', '\"', ']');
                string event_data = splitStrings[1].Trim('[', '\"', ']');

                callback(event_name, event_data);
            }, JsonConvert.SerializeObject(payload));
        }

        /// <summary>
        /// Sent as a background request, so it does not start the slow-connection timer, and the
        /// result is ignored.
        /// </summary>
        public void SendAnalytics(AnalyticsEvent obj) 
        {           
            if (_client != null)
            {
                _client.At("/analytics").Background().Body(obj).Post<BaseResponseWrapper>( (err, res) => 
                {
                });
            }
        }

        /// <summary>
        /// Only the first registration for an event id takes effect; a later call with the same id
        /// is ignored until it is unregistered.
        /// </summary>
        public void RegisterClientEventListener(string eventId, Action<object[]> callback)
        {
            if (!clientEventList.ContainsKey(eventId))
            {
                ClientEvent eventHandle = new ClientEvent();
                eventHandle.callback = callback;
                clientEventList.Add(eventId, eventHandle);
                _client.Socket.On(eventId, ClientEventCallback);
            }
        }

        public void UnRegisterClientEventListener(string eventId)
        {
            if (clientEventList.ContainsKey(eventId))
            {
                clientEventList.Remove(eventId);
                _client.Socket.Off(eventId);
            }
        }

        /// <summary>
        /// Every registered event goes through this handler, which looks up the callback by the
        /// packet's event name.
        /// </summary>
        private void ClientEventCallback(Socket socket, Packet packet, params object[] args)
        {
            if (clientEventList.ContainsKey(packet.EventName))
            {
                clientEventList[packet.EventName].callback(args);
            }
        }

        void OnStatsUpdate(Socket socket, Packet packet, params object[] args) 
        {
        }
        
        /// <summary>
        /// Yields each frame until every registered subsystem reports CONNECTED. With no
        /// subsystems, 0 equals 0 and it finishes at once.
        /// </summary>
        public IEnumerator AreAllSubsystemsReady()
        {
            while (true) 
			{
                int systemCount = subSystems.Count;
                int connectedCount = 0;

                for (int i = 0; i < systemCount; i++)
                {
                    if ( subSystems[i].SubSystemState == ConnectionState.CONNECTED )
                    {
                        connectedCount++;
                    }
				}

                if (connectedCount == systemCount)
                {
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Duplicates are ignored, so each listener gets state changes only once.
        /// </summary>
        public void RegisterSubsystem( ClientListener n ) 
        {
			string sname = n.GetType().Name;
            if ( !subSystems.Contains(n) ) 
            {
                subSystems.Add( n );
                return;
            }
        }

        public void UnRegisterSubsystem( ClientListener n ) 
        {
			string sname = n.GetType().Name;
            if ( subSystems.Contains(n) ) 
            {
                subSystems.Remove( n );
                return;
            }
        }

        #endregion

        #region Helper methods

        #region cyclone user id

        private string GetUserId()
        {
            return EncryptedPlayerPrefs.GetString( CYCLONE_USER_ID_KEY );
        }

        public void SetUserId(string userId)
        {
            EncryptedPlayerPrefs.SetString( CYCLONE_USER_ID_KEY, userId );
            EncryptedPlayerPrefs.Save();
        }

        private string GetAccessToken() 
        {
            return EncryptedPlayerPrefs.GetString( CYCLONE_ACCESS_TOKEN_KEY );
        }

        private void SetAccessToken(string token) 
        {
            EncryptedPlayerPrefs.SetString( CYCLONE_ACCESS_TOKEN_KEY, token );
            EncryptedPlayerPrefs.Save();
        }
        private void DeleteAccessToken() 
        {
            EncryptedPlayerPrefs.DeleteKey( CYCLONE_ACCESS_TOKEN_KEY );
            EncryptedPlayerPrefs.Save();
        }
        private void SetUserGuestAccessToken(string token)
        {
            EncryptedPlayerPrefs.SetString( CYCLONE_GUEST_USER_TOKEN_KEY, token);
            EncryptedPlayerPrefs.Save();
        }

        /// <summary>
        /// Moves the guest token to the backup key and clears the live key, so GuestAccount would
        /// create a new guest account next time.
        /// </summary>
        public void UpgradeUserAccount()
        {
            EncryptedPlayerPrefs.SetString( CYCLONE_GUEST_USER_TOKEN_BACKUP_KEY, GetUserGuestAccessToken());
            EncryptedPlayerPrefs.DeleteKey( CYCLONE_GUEST_USER_TOKEN_KEY );
            EncryptedPlayerPrefs.Save();
        }
        private string GetUserGuestAccessToken() 
        {
            return EncryptedPlayerPrefs.GetString(CYCLONE_GUEST_USER_TOKEN_KEY);
        }
        private void DeleteUserGuestAccessToken() 
        {
            EncryptedPlayerPrefs.DeleteKey(CYCLONE_GUEST_USER_TOKEN_KEY);
            EncryptedPlayerPrefs.Save();
        }
        private void DeleteAllEncryptedPlayerPrefs()
        {
        }

        #endregion

        public static bool welcomeDittyPlayed = false;

		/// <summary>
		/// Returns the SHA-256 of the UTF-8 bytes as lowercase hex, two characters per byte, 64
		/// characters in all.
		/// </summary>
		public string Hash256(string body)
        {
            var csp = SHA256.Create();
            byte[] rgbHash = csp.ComputeHash(Encoding.UTF8.GetBytes(body));            
			string retorno = string.Empty;
			foreach( byte hashResult in rgbHash )
			{
				retorno += hashResult.ToString("x2");
			}

            return retorno;
        }

        /// <summary>
        /// Static holders that let SwitchAccount_RestoreTokens put back the tokens saved by
        /// SwitchAccount_StoreTokens, even across manager instances.
        /// </summary>
        public static string _store_access_token = string.Empty;
        public static string _store_user_access_token = string.Empty;
        public void SwitchAccount_StoreTokens()
        {
            _store_access_token = GetAccessToken();
            _store_user_access_token = GetUserGuestAccessToken();
        }
        public void SwitchAccount_RestoreTokens()
        {
            SetAccessToken(_store_access_token);
            SetUserGuestAccessToken(_store_user_access_token);
        }

        #endregion

        /// <summary>
        /// All fatal paths in this class go through ClientErrorManager.HandleFatalError.
        /// </summary>
        private void FatalError(string error)
        {
            ClientErrorManager.HandleFatalError(error);
        }

        #region nested classes
        /// <summary>
        /// Holds the callback for one registered socket event id in clientEventList.
        /// </summary>
        private class ClientEvent
        {
            public System.Action<object[]> callback;
        }

        #endregion
    }
}
