/*
 * A debug launcher screen drawn with Unity's immediate-mode GUI. Start restores earlier choices
 * from PlayerPrefs into the static Setup flags, ClientManager's local address and the selected
 * server, then points the client at that server's URI. OnGUI rebuilds the whole screen on every
 * GUI event: buttons flip static flags, pick a server and save it, or edit the local address. The
 * HAIL button copies the nickname into Setup, saves the selections and loads the Boot scene. The
 * static Setup fields are how the chosen mode reaches the next scene.
 */
using BELNEZA.Client;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectorMenu : MonoBehaviour
{
    /// <summary>
    /// Values are saved to PlayerPrefs as their int and cast back in Start, and buttons are drawn
    /// in declaration order, so reordering or inserting members changes what a saved choice means
    /// and where its button appears.
    /// </summary>
    enum SelectedServer
    {
        DEV_1,
        DEV_2,
        STAGING,
        LOCAL,
        PROD_GREEN,
        PROD_GREEN_INACTIVE
    }

    /// <summary>
    /// Starts as DEV_1, the member with value 0, until Start finds a saved selection.
    /// </summary>
    SelectedServer currentServer;

    bool _gameplaySettings;
    bool _locSettings;
    bool _devServerSettings;

    /// <summary>
    /// Button width as a fraction of screen width, and also the ratio of font size to button height
    /// in OnGUI.
    /// </summary>
    const float BUTTON_WIDTH_MOD = 0.3f;
    const float BUTTON_HEIGHT_MOD = 0.06f;
    /// <summary>
    /// PlayerPrefs key names; renaming one makes any value already saved under the old name
    /// unreachable.
    /// </summary>
    const string AI_JSON_SOURCE_PREF = "ai_json_source_pref";
    const string GAMEDATA_PREF = "gamedata_pref";
    const string COOLDOWN_PREF = "cooldown_pref";
    const string ABILITIES_USE_COOLDOWN_PREF = "abilities_use_cooldown_pref";
    const string LOSE_SPECIAL_PREF = "lose_special_pref";
    const string LOSE_MANA_PREF = "lose_mana_pref";
    const string RANDOM_CARDS_PREF = "random_cards_pref";
    const string PLAYER_AI_PREF = "player_ai_pref";
    const string GFX_SETTING = "gfx_setting";
    const string DEBUG_USER_PREFS = "debug_user";
    const string SELECTED_SERVER_PREF = "server_pref";
    const string ALL_INVINCIBLE_PREF = "all_invincible_pref";
    const string EVO_OVERRIDE_PREF = "evo_override_pref";
    const string FTE_ENABLED_PREF = "fte_enabled_pref";
    const string LOCAL_HOST_PREF = "local_host_pref";
    const string DEBUG_TOKEN_EXPIRE_PREF = "debug_token_expire";
    const string RECONNECT_PREF = "reconnect_pref";
    const string HOT_FIX_PROGRAM_PREF = "hot_fix_program_pref";
    const string INACTIVE_ENV_PREF = "inactive_env_pref";
    const string ENV_PREF = "env_pref";
    const string FORCE_FX_TRACKS_SETTING = "force_fx_tracks_setting";
    string _username = string.Empty;

    const bool DEFAULT_COOLDOWN_SELECTION = false;

    Vector2 _locScrollView = new Vector2();
    Vector2 _devServerScrollView = new Vector2();

	void Awake () {

    }

    // Use this for initialization
    public void Start ()
    {
        Setup.fromSelector = true;
        BELNEZA.Debug.Initialize();
        Camera.main.backgroundColor = Color.black;
        // Each pref is applied only when its key exists, so on a first run or after DEL Data the
        // existing in-memory defaults stay untouched.
        if (PlayerPrefs.HasKey(DEBUG_USER_PREFS))
        {
            _username = PlayerPrefs.GetString(DEBUG_USER_PREFS);
        }

        if (PlayerPrefs.HasKey(FTE_ENABLED_PREF))
        {
            Setup.FTEEnabled = PlayerPrefs.GetInt(FTE_ENABLED_PREF) == 1;
        }

        if (PlayerPrefs.HasKey(LOCAL_HOST_PREF))
        {
            ClientManager.Servers.LOCAL = PlayerPrefs.GetString(LOCAL_HOST_PREF);
        }

        // Set unconditionally every time this screen starts, not restored from prefs.
        RenderProfileManager.gfxQualitySetting = RenderProfileManager.GFXQualitySetting.SERVER;

        if (PlayerPrefs.HasKey(SELECTED_SERVER_PREF))
        {
            // The cast does no range check; a stored int outside the enum reaches the default
            // branch of GetServerURI and gives an empty URI.
            currentServer = (SelectedServer)PlayerPrefs.GetInt(SELECTED_SERVER_PREF);
        }

        // Only the presence of the key counts, not its value, which matches ToggleInactive adding
        // or deleting the key.
        if (PlayerPrefs.HasKey(INACTIVE_ENV_PREF))
        {
            Setup.inactiveEnvironment = true;
        }

        if (PlayerPrefs.HasKey(ENV_PREF))
        {
            // True only for a stored 1; any other stored number gives false.
            Setup.isPointingToGreenEnv = (PlayerPrefs.GetInt(ENV_PREF) == 1) ? true : false;
        }
        if (PlayerPrefs.HasKey(AI_JSON_SOURCE_PREF))
        {
            LocalAIProgramReader.ReadLocalJSON = (PlayerPrefs.GetInt(AI_JSON_SOURCE_PREF) == 1) ? true : false;
        }

        // Called after the LOCAL override above, because GetServerURI reads
        // ClientManager.Servers.LOCAL at call time; a saved LOCAL selection therefore gets the
        // saved host.
        ClientManager.SetURI(GetServerURI(currentServer));
    }

    /// <summary>
    /// Reads the ClientManager.Servers strings fresh on each call, so edits to LOCAL made in the
    /// text field show up straight away.
    /// </summary>
    string GetServerURI(SelectedServer s)
    {
        switch (s)
        {
            case SelectedServer.DEV_1:
                return ClientManager.Servers.DEV_1;
            case SelectedServer.DEV_2:
                return ClientManager.Servers.DEV_2;
            case SelectedServer.STAGING:
                return ClientManager.Servers.STAGING;
            case SelectedServer.LOCAL:
                return ClientManager.Servers.LOCAL;
            case SelectedServer.PROD_GREEN:
                return ClientManager.Servers.PRODUCTION_GREEN;
            case SelectedServer.PROD_GREEN_INACTIVE:
                return ClientManager.Servers.PRODUCTION_GREEN_INACTIVE;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Flips the flag and persists it through the key's presence, but does not call
    /// PlayerPrefs.Save itself.
    /// </summary>
    void ToggleInactive()
    {
        if (PlayerPrefs.HasKey(INACTIVE_ENV_PREF))
        {
            Setup.inactiveEnvironment = false;
            PlayerPrefs.DeleteKey(INACTIVE_ENV_PREF);
        }
        else
        {
            Setup.inactiveEnvironment = true;
            PlayerPrefs.SetInt(INACTIVE_ENV_PREF, 1);
        }
    }

    /// <summary>
    /// Picks one of four production URIs: the green-or-blue flag decides first, then the inactive
    /// flag; for example, not green and inactive gives PRODUCTION_BLUE_INACTIVE.
    /// </summary>
    string GetProductionServerURI()
    {
        if (Setup.isPointingToGreenEnv)
        {
            if (!Setup.inactiveEnvironment)
                return ClientManager.Servers.PRODUCTION_GREEN;
            return ClientManager.Servers.PRODUCTION_GREEN_INACTIVE;
        }
        else
        {
            if (!Setup.inactiveEnvironment)
                return ClientManager.Servers.PRODUCTION_BLUE;
            return ClientManager.Servers.PRODUCTION_BLUE_INACTIVE;
        }
    }

    /// <summary>
    /// Sizes scale with the screen. On 1920x1080, h = 1080 * 0.06 = 64.8 and w = 1920 * 0.3 = 576.
    /// Fonts become (int)(64.8 * 0.3) = 19.
    /// </summary>
    void OnGUI()
    {
        BELNEZA.Keystone.Utils.DebugFontUpdate();
        float h = Screen.height * BUTTON_HEIGHT_MOD;
        float w = Screen.width * BUTTON_WIDTH_MOD;
        // Only the button size is remembered. At the end the button, text field and label sizes
        // are all set back to this one value, and label alignment is set to MiddleLeft.
        int originalFontSize = GUI.skin.button.fontSize;
        GUI.skin.button.fontSize = (int)(h * BUTTON_WIDTH_MOD);
        GUI.skin.textField.fontSize = (int)(h * BUTTON_WIDTH_MOD);
        GUI.skin.label.fontSize = (int)(h * BUTTON_WIDTH_MOD);
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        
        // The FlexibleSpace calls at the top and bottom centre the content vertically. The pairs
        // on each side of a row centre that row horizontally.
        GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));

        GUILayout.FlexibleSpace();

        GUI.color = Color.white;
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Your Nick Name:", new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * BUTTON_WIDTH_MOD) });
        // The returned text is kept in memory each event and is only written to prefs when HAIL is
        // pressed.
        _username = GUILayout.TextField(_username, new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * 0.65f) });
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Label("\n");

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Deletes every saved key, including the server and local host, but in-memory state such
        // as currentServer keeps its value until the next Start.
        if (GUILayout.Button("DEL\nData", new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(w) }))
            DeleteData();

        // GUI.color tints every control drawn after it, so green marks FTE as on.
        if (Setup.FTEEnabled)
            GUI.color = Color.green;
        else
            GUI.color = Color.white;

        if (GUILayout.Button("FTE", new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(w) }))
        {
            Setup.FTEEnabled = !Setup.FTEEnabled;
            // Saved as 1 or 0 to match the == 1 check in Start.
            PlayerPrefs.SetInt(FTE_ENABLED_PREF, Setup.FTEEnabled ? 1 : 0);
            PlayerPrefs.Save();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // After the third button the row is closed and a new one opened. With six members this
        // gives two rows of three, while any members past six would all join the second row.
        int buttonCount = 0;
        foreach (SelectedServer s in System.Enum.GetValues(typeof(SelectedServer)))
        {
            if (s == currentServer)
                GUI.color = Color.green;
            else
                GUI.color = Color.white;

            if (GUILayout.Button(s.ToString(), new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(w) }))
            {
                currentServer = s;
                // Applies the URI and persists the choice immediately, so a restart restores it
                // even if HAIL is never pressed.
                ClientManager.SetURI(GetServerURI(currentServer));
                PlayerPrefs.SetInt(SELECTED_SERVER_PREF, (int)currentServer);
                PlayerPrefs.Save();
            }
            // Reset so the next server button is not left green.
            GUI.color = Color.white;
            ++buttonCount;
            if (buttonCount == 3)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Label(string.Empty);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUI.color = Color.green;
        // Drawn at twice the height and width of the other buttons.
        if (GUILayout.Button("HAIL", new GUILayoutOption[] { GUILayout.Height(h * 2f), GUILayout.Width(w * 2f) }))
        {
            // Order matters: the URI is applied again to pick up local address edits made since
            // the server was chosen, the selections are saved before the scene load, and only
            // DEV_2 asks for the legacy AI program.
            Setup.DebugUser = _username;
            ClientManager.SetURI(GetServerURI(currentServer));
            SaveCurrentSelections();
            StartHail(currentServer == SelectedServer.DEV_2);
        }
        GUI.color = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Label(string.Empty);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // These three toggles flip static fields in memory only. Nothing writes them to
        // PlayerPrefs, so Start does not restore them.
        if (GUILayout.Button("Force skinned\n mesh: " + HailKeyframeManager.forceSkinnedOnly, new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * BUTTON_WIDTH_MOD) }))
        {
            HailKeyframeManager.forceSkinnedOnly = !HailKeyframeManager.forceSkinnedOnly;
        }
        if (GUILayout.Button("Use Pooling: " + FXManager.usePooling, new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * BUTTON_WIDTH_MOD) }))
        {
            FXManager.usePooling = !FXManager.usePooling;
        }
        
        if (GUILayout.Button("Snapshots: " + ActorManager._takeSnapshots, new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * BUTTON_WIDTH_MOD) }))
        {
            ActorManager._takeSnapshots = !ActorManager._takeSnapshots;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Label(string.Empty);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // A non-empty debug locale takes precedence; otherwise the localization manager's locale
        // is shown.
        string language = string.IsNullOrEmpty(Setup.DebugLocale) ? LocalizationManager.Locale : Setup.DebugLocale;
        if (GUILayout.Button("LANGUAGE : " + language, new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * 0.35f) }))
        {
            _locSettings = true;
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();


        GUI.color = Color.white;

        GUILayout.Label(string.Empty);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Local Address", new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.25f), GUILayout.Height(h) });
        // The old value is captured before the text field, so prefs are written only on events
        // where the address actually changed, not on every GUI pass.
        string origLocal = ClientManager.Servers.LOCAL;
        ClientManager.Servers.LOCAL = GUILayout.TextField(ClientManager.Servers.LOCAL, new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.6f), GUILayout.Height(h) });
        if (GUILayout.Button("X", new GUILayoutOption[] { GUILayout.Height(h), GUILayout.Width(Screen.width * 0.07f) }))
        {
            // Runs after the text field, so a reset value differs from origLocal and is saved by
            // the check below, unless it equals the old address.
            ClientManager.ResetLocalAddress();
        }

        if (origLocal != ClientManager.Servers.LOCAL)
        {
            PlayerPrefs.SetString(LOCAL_HOST_PREF, ClientManager.Servers.LOCAL);
            PlayerPrefs.Save();
        }
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.Label(string.Format("CL {0}", BuildInfo.CL), new GUILayoutOption[] { GUILayout.Height(h) });

        GUILayout.Label("SELECTED SERVER URI", new GUILayoutOption[] { GUILayout.Height(h) });
        // Recomputed every event, so it shows the URI HAIL would use, or an empty line for an
        // out-of-range saved server.
        GUILayout.Label(GetServerURI(currentServer), new GUILayoutOption[] { GUILayout.Height(h) });
        GUILayout.FlexibleSpace();

        GUILayout.EndArea();

        // Restores the shared skin so other GUI code drawn later does not inherit the enlarged
        // fonts.
        GUI.skin.button.fontSize = originalFontSize;
        GUI.skin.textField.fontSize = originalFontSize;
        GUI.skin.label.fontSize = originalFontSize;
        GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    }

    /// <summary>
    /// Each launcher below sets static Setup flags and then calls this. Those flags survive the
    /// scene load because they are static, and Boot must be a scene included in the build for the
    /// load by name to work.
    /// </summary>
    static void StartGame()
    {
        SceneManager.LoadScene("Boot");
    }


    static void StartPrototype()
    {
        Setup.LoadPrototypeOnStart = true;
        StartGame();
    }

    static void StartBattleSim()
    {
        // Battle sim and demo also switch to offline mode; prototype, arena and hail do not set it
        // here.
        Setup.OfflineMode = true;
        Setup.LoadBattleSim = true;
        StartGame();
    }

    static void StartArena()
    {
        Setup.LoadPrototypeArena = true;
        StartGame();
    }

    static void StartDemo()
    {
        Setup.OfflineMode = true;
        Setup.LoadDemo = true;
        StartGame();
    }


    /// <summary>
    /// Wipes prefs first, then registers a HailReplayManager in the service locator in demo mode
    /// before loading, so it already exists when Boot runs.
    /// </summary>
    public void StartAutomation()
    {
        DeleteData();

        HailReplayManager hrm = new HailReplayManager();
        BELNEZA.Keystone.Services.ServiceLocator.Register<HailReplayManager>(hrm);
        hrm.InDemoMode = true;
        Setup.LoadAutomation = true;
        StartGame();
    }

    /// <summary>
    /// Writes the nickname, server, FTE and reconnect flag, then flushes once with a single Save.
    /// </summary>
    void SaveCurrentSelections()
    {
        PlayerPrefs.SetString(DEBUG_USER_PREFS, _username);
        PlayerPrefs.SetInt(SELECTED_SERVER_PREF, (int)currentServer);
        PlayerPrefs.SetInt(FTE_ENABLED_PREF, (Setup.FTEEnabled) ? 1 : 0);
        PlayerPrefs.SetInt(RECONNECT_PREF, Setup.ReconnectMatch ? 1 : 0);

        PlayerPrefs.Save();
    }

    static void StartQuickStart()
    {
        // FTE is turned off in memory only; the saved FTE pref is not changed.
        Setup.FTEEnabled = false;
        Setup.LoadQuickStart = true;
        StartGame();
    }
     
    /// <summary>
    /// Clears LoadPrototypeOnStart so an earlier prototype choice in this session does not carry
    /// over, and passes the legacy choice to the AI program helper.
    /// </summary>
    static void StartHail(bool useLegacy = false)
    {
        Setup.fromMenu = true;
        Setup.LoadPrototypeOnStart = false;
        Setup.LoadHail = true;

        BELNEZA.Simulation.AIProgramHelper.UseLegacyProgram = useLegacy;
        StartGame();
    }



    /// <summary>
    /// DeleteAll removes every PlayerPrefs key for the application, not just the keys named in this
    /// class; Save then flushes the change.
    /// </summary>
    static void DeleteData()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();   
    }
}
