/*
 * Sets up and launches a Hail match from a debug loadout: the level plus card, tower and ability
 * picks for both sides, kept in PlayerPrefs between runs. OpenDebug gathers the level and card
 * lists and adds a camera, then runs ReadSaveData and after it ValidateSaveData, which checks the
 * saved ids against those lists. LoadIntoGame saves the loadout and builds HailData from it. If
 * the match is PVP it waits for a match request, then passes the data to GameModeManager.
 * HailTickManager, below, turns AI tick events into fixed-step callbacks for subscribers such as
 * the keyframe animator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using DebugLib;

using BELNEZA;
using BELNEZA.FTE;
using BELNEZA.Simulation;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;

public class HailScreen : MonoBehaviour
{
    /// <summary>
    /// Level ids from LevelInfoList without the "MainMenu" entry; OpenDebug fills this list.
    /// </summary>
    private List<string> _levelList = new List<string>();

    private HailGame.PlayerTags _playerFocus;

    // Session setup
    private string _level;
    /// <summary>
    /// Sorted card ids from gamedata. ValidateSaveData rejects any saved card or tower id not found
    /// here, so this list must be filled before validation runs.
    /// </summary>
    private List<string> _availableCards = new List<string>();
    private List<CardModel> _allCardsSorted = new List<CardModel>();
    /// <summary>
    /// Eight card slots per side, with levels held in parallel arrays at the same index.
    /// ReadSaveData swaps in arrays made by splitting strings, whose length can differ until
    /// ValidateSaveData checks them.
    /// </summary>
    private string[] _selectedPlayerCards = new string[8];
    private string[] _selectedOpponentCards = new string[8];
    private int[] _selectedPlayerCardsLevel = new int[8];
    private int[] _selectedOpponentCardsLevel = new int[8];
    /// <summary>
    /// Three tower slots per side; each entry must contain the text "tower" to pass validation.
    /// </summary>
    private string[] _selectedPlayerTowers = new string[3];
    private string[] _selectedOpponentTowers = new string[3];
    /// <summary>
    /// One ability card id per side, which LoadIntoGame wraps as a single level-1 card.
    /// </summary>
    private string _selectedPlayerSpecial = string.Empty;
    private string _selectedOpponentSpecial = string.Empty;
    private int _regularLength = 180;
    private int _escalationTime = 60;
    private int _escalationMultiplier = 2;
    private int _overtimeLength = 60;

    // Replay stuff
    private string _matchId = string.Empty;
    private string _tickMin = string.Empty;
    private string _tickMax = string.Empty;
    private string _logAgentId = string.Empty;
    private List<MatchInfo> matches = new List<MatchInfo>();
    private bool _gameStarted = false;

    // Matches
    private HailMatchSimulator matchSimulator = new HailMatchSimulator();
    private HailMatchTester matchTester = new HailMatchTester();

    Vector2 _scroll = new Vector2();

#region General UI components

    /// <summary>
    /// The current debug menu page, switched through ChangeMenu.
    /// </summary>
    private ScreenMenus _menu = ScreenMenus.LANDING;

    // Data menu params
    private bool _useSorted;
    private int _cardIndex;
    private int _towerIndex;

    private bool _overrideTimer;

    #region Debug Landing Screen Settings
    public void OpenDebug()
    {
        // Copies the level keys and drops "MainMenu", so the random pick below cannot choose it.
        _levelList = LevelInfoList.Instance.levelInfoList.Keys.ToList().FindAll((obj) => { return obj != "MainMenu"; });
        _level = "sc_lvl_pirate_merged";
        // The fixed level just assigned is replaced by a random pick from the filtered list.
        _level = _levelList[UnityEngine.Random.Range(0, _levelList.Count() - 1)];

        // Load up all card data from gamedata
        _availableCards = GamedataManager.Instance.Gamedata.Cards.GetKeys();
        _availableCards.Sort();

        _allCardsSorted = GamedataManager.Instance.Gamedata.Cards.Items.OrderBy(x => x.ID).ToList();

        // Every slot starts at level 1; ReadSaveData overwrites these when levels are stored.
        for (int i = 0; i < 8; ++i)
        {
            _selectedPlayerCardsLevel[i] = 1;
            _selectedOpponentCardsLevel[i] = 1;
        }

        _selectedPlayerTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };
        _selectedOpponentTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };

        // A child camera that clears to solid black; because it is parented here, it is destroyed
        // along with this object.
        GameObject newCamera = new GameObject("screen_cam");
        Camera ncScript = newCamera.AddComponent<Camera>();
        ncScript.backgroundColor = Color.black;
        ncScript.clearFlags = CameraClearFlags.SolidColor;
        newCamera.transform.SetParent(this.transform);

        // Load up previous data
        ReadSaveData();
        ValidateSaveData();
    }

    /// <summary>
    /// Creates its own GameObject and goes straight to LoadIntoGame in menu-flow mode without
    /// OpenDebug, so the session fields keep their initial values (null ids, level 0) unless the
    /// flow replaces them.
    /// </summary>
    public static void Open()
    {
        GameObject _hailGO = new GameObject("HailGame");
        HailScreen _hailScreen = _hailGO.AddComponent<HailScreen>();
        _hailScreen.LoadIntoGame(true);
    }

    public static bool SandboxMenu = false;

    /// <summary>
    /// IMGUI sizes computed from the current screen each time they are read, each less 4 pixels. At
    /// 1920x1080, WidthHalf is 956 and WidthQuarter 476. Height uses integer division, so 1080 / 18
    /// = 60 gives 56, and HeightNarrow gets 1080 / 36 = 30, giving 26.
    /// </summary>
    public static class DebugVector
    {
        public static float WidthHalf
        {
            get { return UnityEngine.Screen.width * .5f - 4; }
        }
        public static float WidthQuarter
        {
            get { return UnityEngine.Screen.width * .25f - 4; }
        }
        public static float WidthFifth
        {
            get { return UnityEngine.Screen.width * .2f - 4; }
        }
        public static float WidthNarrow
        {
            get { return UnityEngine.Screen.width * .1f - 4; }
        }
        public static float WidthButton
        {
            get { return UnityEngine.Screen.width * .4f - 4; }
        }
        public static float Height
        {
            get { return UnityEngine.Screen.height / 18 - 4; }
        }
        public static float HeightNarrow
        {
            get { return UnityEngine.Screen.height / 36 - 4; }
        }
    }
#endregion

    private static BELNEZA.Client.Gamedata.BattleModesData _modeData;
    public static BattleModesData GetModeData()
    {
        return _modeData;
    }

    /// <summary>
    /// The button stretches vertically with at least 60 pixels of height and returns true on the
    /// GUI pass in which it is clicked.
    /// </summary>
    public bool DrawButton(string txt)
    {
        return GUILayout.Button(txt, GUILayout.ExpandHeight(true), GUILayout.MinHeight(60));
    }

    /// <summary>
    /// Saves the current loadout first, then builds HailData from the selections and hands it to
    /// GameModeManager through onReady, either at once or after a PVP match request returns.
    /// </summary>
    public void LoadIntoGame(
        bool menuFlow = false,
        bool sandbox = false,
        bool pvp = false,
        bool random = false)
    {
        WriteSaveData();
        _gameStarted = true;
        HailMode.HailData data = new HailMode.HailData
        {
            GameType = pvp ? HailGame.GameTypes.PVP : HailGame.GameTypes.PVE,
            LevelID = _level,
            PlayerCards = new List<UserCard>(),
            OpponentCards = new List<UserCard>()
        };

        // Caps each side at eight hand cards even if a longer array was loaded; each card's level
        // is read at the same index.
        for (int i = 0; i < _selectedPlayerCards.Length; ++i)
        {
            if (i >= 8)
            {
                break;
            }
            data.PlayerCards.Add(new UserCard() { ID = _selectedPlayerCards[i], Level = _selectedPlayerCardsLevel[i] });
        }

        // With random set, the opponent takes a whole deck from PvpDecksData with every card at
        // level 1, and the selected opponent cards are ignored.
        if (random)
        {
            int pvpDecks = GamedataManager.Instance.Gamedata.PvpDecksData.Items.Count();
            PvpDecksData enemyDeck = GamedataManager.Instance.Gamedata.PvpDecksData.Items[UnityEngine.Random.Range(0, pvpDecks - 1)];
            for(int i = 0; i < enemyDeck.Cards.Count; i++)
            {
                data.OpponentCards.Add(new UserCard() { ID = enemyDeck.Cards[i], Level = 1 });
            }
        }
        else
        {
            for (int i = 0; i < _selectedOpponentCards.Length; ++i)
            {
                if (i >= 8)
                {
                    break;
                }
                data.OpponentCards.Add(new UserCard() { ID = _selectedOpponentCards[i], Level = _selectedOpponentCardsLevel[i] });
            }
        }

        // Towers and the ability card are added at level 1, since they have no per-slot level.
        for (int i = 0; i < _selectedPlayerTowers.Length; ++i)
        {
            data.PlayerTowerCards.Add(new UserCard { ID = _selectedPlayerTowers[i], Level = 1 });
        }

        for (int i = 0; i < _selectedOpponentTowers.Length; ++i)
        {
            data.OpponentTowerCards.Add(new UserCard { ID = _selectedOpponentTowers[i], Level = 1 });
        }

        data.PlayerAbilityCards = new List<UserCard>
        {
            new UserCard {ID = _selectedPlayerSpecial, Level = 1}
        };

        data.OpponentAbilityCards = new List<UserCard>
        {
            new UserCard {ID = _selectedOpponentSpecial, Level = 1}
        };

        data.SandboxMode = sandbox;

        // Deferred hand-off: in menu flow it either starts the first tutorial battle or opens the
        // menu mode; otherwise it starts HailMode with the prepared data.
        Action onReady = () =>
        {
            if (menuFlow)
            {
                Setup.menuFlow = true;             
                // When the fte_battle_01 sequence starts, a match request is sent and its reply
                // replaces both sides. The opponent's cards, towers and abilities come from the
                // server, the player's come from CardManager's equipped set, the level comes from
                // the player's league, and the battle mode comes from FTE battle key 1.
                if (FtueManager.CheckAndStartSequence("fte_battle_01", false))
                {                    
                    ClientManager.Instance.HailPVPService.SendMatchRequest((err, res) =>
                    {
                        // This battle is forced to PVE whatever the pvp flag was.
                        data.GameType = HailGame.GameTypes.PVE;
                        data.MatchId = res.match_id;
                        data.OpponentCards = res.opponent.Cards;
                        data.OpponentTowerCards = res.opponent.Towers;
                        data.OpponentAbilityCards = res.opponent.Abilities;
                        data.PlayerCards = CardManager.Instance.GetEquippedCards();
                        data.PlayerTowerCards = CardManager.Instance.GetEquippedTowers();
                        data.PlayerAbilityCards = CardManager.Instance.GetEquippedAbilities();
                        data.LevelID = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetPlayerLeague().LevelId;

                        FTEBattleData battle = GamedataManager.Instance.Gamedata.FTEBattles.FindByPK(1);
                        data.BattleMode = battle.GameMode;
                        
                        GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, data);
                    }, CardManager.Instance.GetEquippedTowers(), CardManager.Instance.GetEquippedAbilities(), CardManager.Instance.GetEquippedCards());
                }
                else
                {
                    // Without the tutorial, the prepared data goes to the menu mode with LoggingIn
                    // set, and no battle starts.
                    HailMenuMode.Config configData = new HailMenuMode.Config 
                    { 
                        HailData = data,
                        LoggingIn = true
                    };
                    GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMenuMode, configData);
                }
            }
            else
            {
                GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, data);
            }
        };

        // PVP waits for the server's match id before calling onReady; an asynchronous match is
        // played as PVE.
        if(pvp)
        {
            ClientManager.Instance.HailPVPService.SendMatchRequest((arg1, response) =>
            {
                if(response.IsAsync)
                {
                    data.GameType = HailGame.GameTypes.PVE;
                }
                data.MatchId = response.match_id;
                onReady();
            }, CardManager.Instance.GetEquippedTowers(), CardManager.Instance.GetEquippedAbilities(), CardManager.Instance.GetEquippedCards());
        }
        else
        {
            onReady();
        }
    }

    /// <summary>
    /// Linear search using string equality; an empty array gives false.
    /// </summary>
    private bool ContainsString(string s, string[] arr)
    {
        for (int i = 0; i < arr.Length; ++i)
        {
            if (arr[i] == s)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Setting the page already shown does nothing.
    /// </summary>
    private void ChangeMenu(ScreenMenus menu)
    {
        if (menu == _menu) { return; }
        _menu = menu;
    }

    private const string SAVE_FILE_DIR = "/Resources/Gamedata/savedata.json";

    /// <summary>
    /// PlayerPrefs keys shared by WriteSaveData and ReadSaveData; changing one leaves values saved
    /// under the old key unread.
    /// </summary>
    private const string PLAYER_DEBUG_LOADOUT_PREF = "hailscreen_player_loadout_pref";
    private const string OPPONENT_DEBUG_LOADOUT_PREF = "hailscreen_opponenet_loadout_pref";
    private const string PLAYER_DEBUG_LOADOUT_LEVEL_PREF = "hailscreen_player_loadout_level_pref";
    private const string OPPONENT_DEBUG_LOADOUT_LEVEL_PREF = "hailscreen_opponenet_loadout_level_pref";

    private const string PLAYER_DEBUG_TOWER_LOADOUT_PREF = "hailscreen_player_tower_loadout_pref";
    private const string OPPONENT_DEBUG_TOWER_LOADOUT_PREF = "hailscreen_opponent_tower_loadout_pref";

    private const string PLAYER_DEBUG_SPECIAL_LOADOUT_PREF = "hailscreen_player_special_loadout_pref";
    private const string OPPONENT_DEBUG_SPECIAL_LOADOUT_PREF = "hailscreen_opponent_special_loadout_pref";

    private const string INITIAL_CARDS_ID = "initial_cards";

    /// <summary>
    /// Joins with commas and leaves no trailing separator, which is the format ReadSaveData splits
    /// apart. For example, {"a", "b", "c"} gives "a,b,c", and an empty array gives an empty string.
    /// </summary>
    private string ArrayToString(string[] array)
    {
        string str = string.Empty;

        for (int i = 0; i < array.Length; ++i)
        {
            if (i == 0)
            {
                str = array[i];
            }
            else
            {
                str += "," + array[i];
            }
        }

        return str;
    }

    /// <summary>
    /// The same format for levels: {2, 1, 3} gives "2,1,3".
    /// </summary>
    private string ArrayToString(int[] array)
    {
        string str = string.Empty;

        for (int i = 0; i < array.Length; ++i)
        {
            if (i == 0)
            {
                str = array[i].ToString();
            }
            else
            {
                str += "," + array[i];
            }
        }

        return str;
    }

    /// <summary>
    /// Stores every loadout field as a comma-joined string. LoadIntoGame calls it first, so the
    /// next OpenDebug restores the last launched setup.
    /// </summary>
    private void WriteSaveData()
    {
        PlayerPrefs.SetString(PLAYER_DEBUG_LOADOUT_PREF, this.ArrayToString(_selectedPlayerCards));
        PlayerPrefs.SetString(OPPONENT_DEBUG_LOADOUT_PREF, this.ArrayToString(_selectedOpponentCards));
        PlayerPrefs.SetString(PLAYER_DEBUG_LOADOUT_LEVEL_PREF, this.ArrayToString(_selectedPlayerCardsLevel));
        PlayerPrefs.SetString(OPPONENT_DEBUG_LOADOUT_LEVEL_PREF, this.ArrayToString(_selectedOpponentCardsLevel));
        PlayerPrefs.SetString(PLAYER_DEBUG_TOWER_LOADOUT_PREF, this.ArrayToString(_selectedPlayerTowers));
        PlayerPrefs.SetString(OPPONENT_DEBUG_TOWER_LOADOUT_PREF, this.ArrayToString(_selectedOpponentTowers));
        PlayerPrefs.SetString(PLAYER_DEBUG_SPECIAL_LOADOUT_PREF, _selectedPlayerSpecial);
        PlayerPrefs.SetString(OPPONENT_DEBUG_SPECIAL_LOADOUT_PREF, _selectedOpponentSpecial);
    }

    // Ensure save data exists; if not, default
    private void ValidateSaveData()
    {
        // Each loop stops at the first bad slot: a null or empty id, an id missing from
        // _availableCards, or for towers an id without "tower" in it.
        bool invalidPlayerCards = false;
        bool invalidPlayerTowers = false;
        bool invalidOpponentCards = false;
        bool invalidOpponentTowers = false;

        for (int i = 0; i < _selectedPlayerCards.Length; ++i)
        {
            if (string.IsNullOrEmpty(_selectedPlayerCards[i]) || !_availableCards.Contains(_selectedPlayerCards[i]))
            {
                invalidPlayerCards = true;
                break;
            }
        }

        for (int i = 0; i < _selectedPlayerTowers.Length; ++i)
        {
            if (string.IsNullOrEmpty(_selectedPlayerTowers[i]) || !_availableCards.Contains(_selectedPlayerTowers[i]) || !_selectedPlayerTowers[i].Contains("tower"))
            {
                invalidPlayerTowers = true;
                break;
            }
        }

        for (int i = 0; i < _selectedOpponentCards.Length; ++i)
        {
            if (string.IsNullOrEmpty(_selectedOpponentCards[i]) || !_availableCards.Contains(_selectedOpponentCards[i]))
            {
                invalidOpponentCards = true;
                break;
            }
        }

        for (int i = 0; i < _selectedOpponentTowers.Length; ++i)
        {
            if (string.IsNullOrEmpty(_selectedOpponentTowers[i]) || !_availableCards.Contains(_selectedOpponentTowers[i]) || !_selectedOpponentTowers[i].Contains("tower"))
            {
                invalidOpponentTowers = true;
                break;
            }
        }

        // A bad or wrong-length hand resets both ids and levels. For example, a saved
        // "card_a,card_b" splits to length 2 and falls back to the gamedata default with every
        // level at 1. Levels are never checked on their own.
        if (invalidPlayerCards || _selectedPlayerCards.Length != 8)
        {
            _selectedPlayerCards = LoadGameDataDefault();
            _selectedPlayerCardsLevel = new int[8] { 1, 1, 1, 1, 1, 1, 1, 1 };
        }

        if (invalidOpponentCards || _selectedOpponentCards.Length != 8)
        {
            _selectedOpponentCards = LoadGameDataDefault();
            _selectedOpponentCardsLevel = new int[8] { 1, 1, 1, 1, 1, 1, 1, 1 };
        }

        // Bad towers fall back to one king tower and two arena towers.
        if (invalidPlayerTowers || _selectedPlayerTowers.Length != 3)
        {
            _selectedPlayerTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };
        }

        if (invalidOpponentTowers || _selectedOpponentTowers.Length != 3)
        {
            _selectedOpponentTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };
        }
    }

    /// <summary>
    /// Reads the debug_default_loadout constant as a comma-separated id list; its length is not
    /// checked here.
    /// </summary>
    private string[] LoadGameDataDefault()
    {
        return GamedataManager.Instance.Gamedata.Constants.GetConstantByID("debug_default_loadout").Split(',');
    }

    /// <summary>
    /// Each field comes from PlayerPrefs when its key exists. Otherwise it gets a default: the
    /// gamedata loadout for cards, level 1 for levels, the king and two arena towers, or
    /// card_tidalwave for abilities.
    /// </summary>
    private void ReadSaveData()
    {
        if (PlayerPrefs.HasKey(PLAYER_DEBUG_LOADOUT_PREF))
        {
            _selectedPlayerCards = PlayerPrefs.GetString(PLAYER_DEBUG_LOADOUT_PREF).Split(',');
        }
        else
        {
            _selectedPlayerCards = LoadGameDataDefault();
        }

        if (PlayerPrefs.HasKey(OPPONENT_DEBUG_LOADOUT_PREF))
        {
            _selectedOpponentCards = PlayerPrefs.GetString(OPPONENT_DEBUG_LOADOUT_PREF).Split(',');
        }
        else
        {
            _selectedOpponentCards = LoadGameDataDefault();
        }

        if (PlayerPrefs.HasKey(PLAYER_DEBUG_LOADOUT_LEVEL_PREF))
        {
            // Levels are parsed into a fresh eight-slot array, and entries that fail to parse stay
            // 0; for example, "2,3,x" gives {2, 3, 0, 0, 0, 0, 0, 0}.
            _selectedPlayerCardsLevel = new int[8];
            string[] playerLevels = PlayerPrefs.GetString(PLAYER_DEBUG_LOADOUT_LEVEL_PREF).Split(',');
            for (int i = 0; i < playerLevels.Length; ++i)
            {
                int level = 1;
                if (int.TryParse(playerLevels[i], out level))
                {
                    _selectedPlayerCardsLevel[i] = level;
                }
            }
        }
        else
        {
            _selectedPlayerCardsLevel = new int[8] { 1, 1, 1, 1, 1, 1, 1, 1 };
        }

        if (PlayerPrefs.HasKey(OPPONENT_DEBUG_LOADOUT_LEVEL_PREF))
        {
            _selectedOpponentCardsLevel = new int[8];
            string[] opponentLevels = PlayerPrefs.GetString(OPPONENT_DEBUG_LOADOUT_LEVEL_PREF).Split(',');
            for (int i = 0; i < opponentLevels.Length; ++i)
            {
                int level = 1;
                if (int.TryParse(opponentLevels[i], out level))
                {
                    _selectedOpponentCardsLevel[i] = level;
                }
            }
        }
        else
        {
            _selectedOpponentCardsLevel = new int[8] { 1, 1, 1, 1, 1, 1, 1, 1 };
        }

        // Split results are stored as they are; ValidateSaveData checks their length and content
        // afterwards.
        if (PlayerPrefs.HasKey(PLAYER_DEBUG_TOWER_LOADOUT_PREF))
        {
            _selectedPlayerTowers = PlayerPrefs.GetString(PLAYER_DEBUG_TOWER_LOADOUT_PREF).Split(',');
        }
        else
        {
            _selectedPlayerTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };
        }

        if (PlayerPrefs.HasKey(OPPONENT_DEBUG_TOWER_LOADOUT_PREF))
        {
            _selectedOpponentTowers = PlayerPrefs.GetString(OPPONENT_DEBUG_TOWER_LOADOUT_PREF).Split(',');
        }
        else
        {
            _selectedOpponentTowers = new string[3] { "card_tower_king", "card_tower_arena", "card_tower_arena" };
        }

        if (PlayerPrefs.HasKey(PLAYER_DEBUG_SPECIAL_LOADOUT_PREF))
        {
            _selectedPlayerSpecial = PlayerPrefs.GetString(PLAYER_DEBUG_SPECIAL_LOADOUT_PREF);
        }
        else
        {
            _selectedPlayerSpecial = "card_tidalwave";
        }

        if (PlayerPrefs.HasKey(OPPONENT_DEBUG_SPECIAL_LOADOUT_PREF))
        {
            _selectedOpponentSpecial = PlayerPrefs.GetString(OPPONENT_DEBUG_SPECIAL_LOADOUT_PREF);
        }
        else
        {
            _selectedOpponentSpecial = "card_tidalwave";
        }
    }

    #endregion

    /// <summary>
    /// Pages of the debug screen held in _menu; LANDING is the starting page.
    /// </summary>
    public enum ScreenMenus
    {
        LANDING,
        CARD_SELECT,
        MAP_SELECT,
        TOWER_SELECT,
        TIME_SELECT,
        REPLAY_SELECT,
        SPECIAL_SELECT
    }
}

/// <summary>
/// Turns AI TICK events into calls to every registered TickUpdate with a fixed step of 1 /
/// AISystem.FRAMES_PER_SECOND, so subscribers move with the simulation and not with the render
/// frame rate.
/// </summary>
public class HailTickManager : MonoBehaviour, BELNEZA.Simulation.IAIEventListener
{
	public delegate void TickUpdate(float dt);

	public static HailTickManager Instance { get; private set; }

	void Awake()
	{
		// The last instance to wake becomes Instance; HailKeyframeAnimator registers and
		// unregisters its updates through it.
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		// Subscribes to every AI event; OnAIEvent then keeps only ticks.
		AIEventManager.Instance.RegisterForAllEvents(this);
    }

	
    /// <summary>
    /// A multicast delegate: registering the same handler twice makes it run twice per tick, and
    /// each unregister call removes one copy.
    /// </summary>
    private event TickUpdate TickUpdateEvents;
	
    public void RegisterTickUpdate(TickUpdate e)
    {
        TickUpdateEvents += e;
    }

    public void UnregisterTickUpdate(TickUpdate e)
    {
        TickUpdateEvents -= e;
    }

    public void OnDestroy()
    {
        // Drops every subscriber at once, so no handler is called through this manager after it is
        // destroyed.
        TickUpdateEvents = null;
    }

    public void OnAIEvent(AIEvent e)
    {
        if (e == null) { return; }
        switch (e.EventType)
        {
            case AIEvent.AIEventTypes.TICK:
                // The event is null when nothing has subscribed, and invoking it then would throw.
                if(TickUpdateEvents != null)
                    TickUpdateEvents(1f / AISystem.FRAMES_PER_SECOND);
                break;
            default:
                break;
        }
    }
}
