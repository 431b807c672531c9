/*
 * Runs one battle as a Unity component. Init is a coroutine that preloads UI prefabs, effects and
 * audio, builds the two HailPlayer objects and the AISystem simulation, and seeds it with tower
 * commands, recorded commands or spectated actions before running the first tick. StartIntro then
 * plays the camera intro; for PVP it sends the local command list and waits for the service's
 * ready flag, then moves to RUNNING. While the match runs, the simulation reports back through
 * OnAIEvent, which keeps loadouts, scores and HUD in step and ends the match on a king kill, a
 * sudden-death point or the timer. EndMatch freezes the field, and after the match-over callout
 * SendMatchComplete reports the result and posts BATTLE_END; CleanUp tears everything down and
 * switches game mode. Static helpers convert between world metres, grid cells and the
 * 1000-per-metre position space the simulation uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA;
using static BELNEZA.AssetManager;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Simulation;
using UI;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

public class HailGame : MonoBehaviour, IAIEventListener, AISystem.IAISystemProfiler
{
    public const int MAX_CARD_COUNT = 8; // 4 in hand, 4 made up of loadout (1 + queue) x 2 
    /// <summary>
    /// Bounds the tray scan in the RESET_LOADOUT case of OnAIEvent, which checks indices 0 to 3.
    /// </summary>
    public const int MAX_TRAY_COUNT = 4;
    public const int MAX_TOWER_COUNT = 3;
    public static bool saveGame = false;
    public enum GameResults { OPPONENT_WIN, PLAYER_WIN, DRAW };
    /// <summary>
    /// ChangeState moves through these: Init requests LOADING, StartIntro sets INTRO and then
    /// RUNNING (spectators skip straight to RUNNING), and EndMatch sets RESULTS.
    /// </summary>
    public enum GameStates { LOADING, INTRO, RUNNING, RESULTS, ENDING };
    public enum GameTypes { PVE, PVP, REPLAY, SPECTATE };
    public enum PlayerTags { PLAYER, OPPONENT };

    public const float GRID_PER_WORLD_UNITS = 100f;
    /// <summary>
    /// Expected length of the CardLevelOverride and CardLevelMax lists. GetOverrideLevelForRarity
    /// adds one to the rarity, so rarities -1 to 3 index entries 0 to 4.
    /// </summary>
    private const int OVERRIDE_LEVEL_SCHEMA = 5;

    public const string SAVE_FILE_DIR = "/Resources/GameSaveFiles/";
    public const string SAVE_FILE_NAME = "{0}_{1}_gamecommands.json";
    public const string SNAPSHOTS_FILE_NAME = "snapshots.json";
    public const string LOG_FILE_DIR = "/Resources/LogFiles/";
    public const string LOG_FILE_NAME = "{0}_{1}_updatelog.csv";

    /// <summary>
    /// Set in Awake to the most recently awoken component. Static helpers such as GetSpawnDelay
    /// read it and fall back to a default when it is null.
    /// </summary>
    public static HailGame Instance { get; private set; }

    /// <summary>
    /// Filled in the Inspector. Init runs each non-null manager's Init coroutine in array order and
    /// waits for one to finish before starting the next.
    /// </summary>
    public HailManager[] Managers = new HailManager[0];

    public HailMode.HailData GameData { get; private set; }
    public HailPlayer Player { get { return _player; } }
    public HailPlayer Opponent { get { return _opponent; } }
    public HailBot OpponentBot { get { return _opponentBot; } }
    /// <summary>
    /// Changed only through ChangeState, which posts GAME_STATE_CHANGE on every real change.
    /// </summary>
    public HailGame.GameStates GameState { get; private set; }
    public HailGame.GameTypes GameType { get; private set; }
    public BELNEZA.Client.Gamedata.DataBattleMode BattleModeType { get; private set; }
    public BELNEZA.Client.Gamedata.BattleModesData BattleModeData { get; private set; }
    public HailGame.GameResults GameResult { get; private set; }
    /// <summary>
    /// Set by StartOvertime on a tied score and cleared by Init. While it is true, the next scoring
    /// tower death in OnAIEvent ends the match.
    /// </summary>
    public bool InSuddenDeath { get; private set; }
    /// <summary>
    /// Reset to empty in Init and passed unchanged to the PVP service in SendMatchComplete. The
    /// public setter lets other code fill it before the report is sent.
    /// </summary>
    public string GameEndType { get; set; }
    public string Theme { get { return this._theme; } }
    /// <summary>
    /// Makes EndMatch run once. A later king kill, sudden-death point or timer event finds it true
    /// and returns early.
    /// </summary>
    public bool MatchEnded { get; private set; }
    public bool DisplayLogs { get; set; }

    private HailPlayer _player;
    private HailPlayer _opponent;
    private HailBot _opponentBot;

    /// <summary>
    /// Filled by the match-complete callback and handed to the menu config in ChangeGameMode. It
    /// stays null for replay and spectate, and also until the server reply arrives.
    /// </summary>
    private PVPMatchCompleteResponse _matchResponse;

    private List<AIAgent> kPlayertower;
    private List<AIAgent> leftPlayertower;
    private List<AIAgent> rightPlayertower;
    private List<AIAgent> kOpponentower;
    private List<AIAgent> leftOpponentower;
    private List<AIAgent> rightOpponentower;

    /// <summary>
    /// Simulation built in Init. Tower creation and command loading go through this reference, and
    /// most other calls go through AISystem.Instance.
    /// </summary>
    private AISystem aiSys;

    /// <summary>
    /// Registers the singleton and reads the spawn delay from game data, passing 30 as the fallback
    /// value. When no game data manager exists, the field keeps its initial 30.
    /// </summary>
    public void Awake()
    {
        Instance = this;
        if (GamedataManager.Instance != null)
        {
            _spawnDelayTicks = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("battle_spawn_delay_ticks", 30);
        }
    }

  

    /// <summary>
    /// Ticks added after a card's spawn tick. Both the PVP action and SendLocalAction carry this
    /// value with the card command.
    /// </summary>
    private int _spawnDelayTicks = 30;
    private string _theme = string.Empty;

    /// <summary>
    /// Takes the theme from the active scene name: after removing "_merged", the text after the
    /// last underscore becomes _theme. For example, a scene named "Battle_Arena_merged" becomes
    /// "Battle_Arena" and yields "Arena"; a name with no underscore yields the whole name.
    /// </summary>
    private void UpdateTheme()
    {
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        string sceneNameWithoutMergedString = sceneName.Replace("_merged", string.Empty);

        string[] subnames = sceneNameWithoutMergedString.Split('_');
        if (subnames.Length > 0)
        {
            _theme = subnames[subnames.Length - 1];
        }
        else
        {
            Debug.LogError("Scene name doesn't contain _ sections.  Scenename = " + sceneName);
        }
    }

   

    /// <summary>
    /// Must be started as a coroutine before StartIntro. The yields spread the loading across
    /// frames so the loading screen can advance between batches, and each currentLoadCount
    /// increment with Progress marks one loading step.
    /// </summary>
    public IEnumerator Init(HailMode.HailData data)
    {
        TitleScreenController.currentLoadCount++;
        LoadingScreenManager.Instance.Progress();
        yield return null;

        AudioManager.Instance.ResetCache();

        gameObject.AddComponent<HailKeyframeManager>();

        // All required scene assets MUST be loaded by preload list
        UpdateTheme();

        TitleScreenController.currentLoadCount++;
        LoadingScreenManager.Instance.Progress();
        yield return null;

        yield return null;
        // GameState starts at its default value, LOADING, so on a fresh component this call
        // returns early and posts no state-change event.
        ChangeState(GameStates.LOADING);

        // Loads the prefabs that the battle HUD, callouts and indicators use while the loading
        // screen is still up, rather than during the match.
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/unitplacementpreview", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/unitname", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/unitname", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/indicators/dropzone", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/manaused", false, false, false, false); // pool
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/indicators/spawntimer", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_60secs", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_30secs", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_finalcountdown", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_30secs", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/fx/uifxmanager", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_suddendeath", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_extratime", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_matchover", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/loading/gameplaydesyncthrobber", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/indicators/pf_ui_indicator_spell_base", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/hudtowerdestroyed", false, false, false, false); // pool
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/hudtowerdestroyed_enemy", false, false, false, false); // pool
        Hail.UI.UIPrefabsManager.Load("hail/0.0_Global/hudtextcallout", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/callouts/time_doubleenergy", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("hail/1.0_battle/battletextcallout", false, false, false, false);

        // We're loading a new batch of prefabs to be used for healthbars
        // The HealthBarCanvas was too big and slowed down GPU performance, causing it to lag and freeze from time to time. :(
        // which will be used on any unit/tower in-game and creates the individual character images per entity class. We do not need to create a canvas per scene, but per object.
        LoadingScreenManager.Instance.Progress();
        // Score displays and the three health-bar prefabs (tower, unit, king tower) are loaded in
        // the same way.
        Hail.UI.UIPrefabsManager.Load("Hail/1.0_Battle/Score_Enemy", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("Hail/1.0_Battle/Score_Player", false, false, false, false);

        Hail.UI.UIPrefabsManager.Load("Hail/1.0_Battle/HealthBars/HealthBarTower", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("Hail/1.0_Battle/HealthBars/HealthBarUnit", false, false, false, false);
        Hail.UI.UIPrefabsManager.Load("Hail/1.0_Battle/HealthBars/HealthBarKingTower", false, false, false, false);

        LoadingScreenManager.Instance.Progress();

        yield return null;

        // Load FX
        // Used for all towers
        FXManager.Instance.PreloadFX("ec_hit_small_default", AssetStorage.TEMPORARY);

        // Pulsing for enabled cards
        FXManager.Instance.PreloadFX("ec_pulse_red_default", AssetStorage.TEMPORARY);
        FXManager.Instance.PreloadFX("ec_pulse_white_default", AssetStorage.TEMPORARY);
        FXManager.Instance.PreloadFX("ec_pulse_blue_default", AssetStorage.TEMPORARY);


        FXManager.Instance.PreloadFX("ec_hit_small_team1", AssetStorage.TEMPORARY);
        FXManager.Instance.PreloadFX("ec_ui_star_explosion_large_default", AssetStorage.TEMPORARY);
        FXManager.Instance.PreloadFX("ec_death_small_default", AssetStorage.TEMPORARY);
        FXManager.Instance.PreloadFX("ec_large_small_default", AssetStorage.TEMPORARY);

        // Loads the Battle audio bank; OnDestroy unloads it again.
        AudioManager.Instance.LoadAudioBank("Battle");

        TitleScreenController.currentLoadCount++;
        LoadingScreenManager.Instance.Progress();
        yield return null;

        // GameData and the mode fields are assigned only here, after the asset batches; until then
        // they hold their defaults.
        GameData = data;
        GameType = data.GameType;
        BattleModeType = data.BattleMode;
        // If no battle mode record is found and this is null, GetOverrideLevelForRarity returns
        // levels unchanged.
        BattleModeData = GamedataManager.Instance.Gamedata.BattleModes.FindByPK( BattleModeType);
        // When a PVP match is current, player, opponent, seed and async flag are copied from it.
        // This happens only if the caller left the player or the opponent unset; a fully filled
        // HailData is kept as given.
        if (ClientManager.Instance.HailPVPService.CurrentMatch != null)
        {
			if (GameData.Player == null || GameData.Opponent == null)
			{
	            GameData.Player = ClientManager.Instance.HailPVPService.CurrentMatch.pc;
	            GameData.Opponent = ClientManager.Instance.HailPVPService.CurrentMatch.opponent;
	            GameData.Seed = ClientManager.Instance.HailPVPService.CurrentMatch.seed;
	            GameData.IsAsync = ClientManager.Instance.HailPVPService.CurrentMatch.IsAsync;
			}
        }

        // Each HailPlayer lives on its own new GameObject, named player and opponent.
        GameObject playerObj = new GameObject("player");
        GameObject opponentObj = new GameObject("opponent");
        _player = playerObj.AddComponent<HailPlayer>();
        _opponent = opponentObj.AddComponent<HailPlayer>();

        LoadingScreenManager.Instance.Progress();

        GameEndType = string.Empty;

        IGameDataProvider gameDataProvider = new AISystemClientGameDataProvider();
        // The simulation runs in replay mode only for REPLAY games. The last flag is true only in
        // the FTE battle mode, and the false argument is passed as is.
        aiSys = new AISystem(gameDataProvider, data.GameType == GameTypes.REPLAY, false, data.MatchId,
            BattleModeType == DataBattleMode.FTE) ;

	    // LocalPriority is the local side's slot, 0 or 1, and this class uses 1 - LocalPriority
	    // for the other side throughout. ForceClientSlot lets the caller's data choose the slot;
	    // otherwise the PVP service's slot is used.
	    if (data.ForceClientSlot)
	    {
		    aiSys.LocalPriority = data.ClientSlot;
	    }
	    else
	    {
		    aiSys.LocalPriority = ClientManager.Instance.HailPVPService.ClientSlot;
	    }

        // Registering for all events routes every simulation event to OnAIEvent. The emote
        // listener is removed again in OnDestroy and in CleanUp.
        AIEventManager.Instance.RegisterForAllEvents(this);
        BELNEZA.Events.GameEventsManager.Instance.RegisterListener("EMOTE_MESSAGE", OnEmote);

        // The tick manager and the effects manager's tick update are set up after the simulation
        // exists, and before the managers initialise.
        gameObject.AddComponent<HailTickManager>();
        FXManager.Instance.RegisterTickUpdate();

        // Null entries in Managers are skipped; every other manager finishes its Init before the
        // next one starts.
        for (int i = 0; i < Managers.Length; i++)
        {
            var m = Managers[i];
            if (m == null)
            {
                continue;
            }

            yield return StartCoroutine(m.Init());
        }

        TitleScreenController.currentLoadCount++;
        LoadingScreenManager.Instance.Progress();
        yield return null;

        // randomizeHand is false only in the FTE battle mode; every other mode passes true to both
        // players.
        bool randomizeHand = !(data.BattleMode == DataBattleMode.FTE);

        // The side in slot 0 is always initialised first, whichever side is local, so the Init
        // order follows slot numbers rather than player and opponent.
        if (BELNEZA.Simulation.AISystem.Instance.LocalPriority == 0)
        {
            _player.Init(PlayerTags.PLAYER, BELNEZA.Simulation.AISystem.Instance.LocalPriority, data.PlayerCards, data.PlayerAbilityCards, randomizeHand);
            _opponent.Init(PlayerTags.OPPONENT, 1 - BELNEZA.Simulation.AISystem.Instance.LocalPriority, data.OpponentCards, data.OpponentAbilityCards, randomizeHand);
        }
        else
        {
            _opponent.Init(PlayerTags.OPPONENT, 1 - BELNEZA.Simulation.AISystem.Instance.LocalPriority, data.OpponentCards, data.OpponentAbilityCards, randomizeHand);
            _player.Init(PlayerTags.PLAYER, BELNEZA.Simulation.AISystem.Instance.LocalPriority, data.PlayerCards, data.PlayerAbilityCards, randomizeHand);
        }


        // In PVE the opposite slot is driven by a bot. It receives the opponent's card loadout,
        // which exists only after _opponent.Init above.
        if (GameType == GameTypes.PVE)
        {
            int slot = 1 - BELNEZA.Simulation.AISystem.Instance.LocalPriority;
            BELNEZA.Simulation.AISystem.Instance.AddBotForSlot(slot);
            BELNEZA.Simulation.AISystem.Instance.AddCardsForBot(slot, _opponent.Loadout.CardLoadout);
        }


        // Only live games queue tower commands here; replay and spectate games take all their
        // commands from the loaded lists.
        if (data.GameType == GameTypes.REPLAY)
        {
            aiSys.LoadSerializedCommands(data.SerializedCommands);
        }
        else if (data.GameType == GameTypes.SPECTATE)
        {
            // Actions missed before joining become commands, each scheduled at its server spawn
            // tick plus its delay. For example, spawn tick 400 with delay 30 runs at tick 430.
            // Entries with no command, or with an action ID the simulation already has, are
            // skipped.
            for (int i = 0; i < ClientManager.Instance.SpectateService.MissedActions.Count; i++)
            {
                var networkCommands = ClientManager.Instance.SpectateService.MissedActions[i];
                var command = networkCommands.Command;
                if (command == null || BELNEZA.Simulation.AISystem.Instance.IsDuplicateCommand(networkCommands.ActionID))
                    continue;

                int serverSpawnTick = command.SpawnTick;
                int delay = command.SpawnDelay;
                int delayedTick = serverSpawnTick + delay;
                command.Tick = delayedTick;
                command._aiSystem = BELNEZA.Simulation.AISystem.Instance;
                command.ActionID = networkCommands.ActionID;
                data.SerializedCommands.Add(command); // this json deserialization step approximates serialized game commands that were previously generated by client AI systems
            }
            aiSys.LoadSerializedCommands(data.SerializedCommands);
        }
        else
        {
            CreateTowerAgents(data.PlayerTowerCards, data.OpponentTowerCards);
        }

        // The new stage object is the transform the camera is initialised under, using the level's
        // idle sequence for this game type.
        GameObject stage = (new GameObject("stage"));

        string idleSequenceID = LevelInfoList.Instance.GetLevelIdleSequence(GameData.LevelID, GameType);
        SuperCamManager.InitializeCamera(stage.transform, idleSequenceID, true);

        // Sudden death is cleared for the new match before the first tick.
        InSuddenDeath = false;


        TitleScreenController.currentLoadCount++;
        LoadingScreenManager.Instance.Progress();

        bool fadedOut = false;
        // Fades out the title screen with no completion callback.
        TitleScreenController.FadeOut(null);

        // A first tick runs now for every game type except SPECTATE.
        if (data.GameType != GameTypes.SPECTATE)
        {
            aiSys.Tick();
        }

    }


    /// <summary>
    /// Index of the current replay camera sequence. ChangeReplayCam advances it before use, so the
    /// first call plays sequence 1, or sequence 0 when only one exists.
    /// </summary>
    int replayCamIndex =0;
    /// <summary>
    /// Hides the HUD, moves to the next replay idle sequence and shows the HUD again when that
    /// sequence ends. With three sequences, successive calls play 1, 2, 0, 1 and so on.
    /// </summary>
    public void ChangeReplayCam()
    {
        int replayCamCount = LevelInfoList.Instance.GetReplayIdleSequenceCount(GameData.LevelID);
        RenderGlobals.HudIsUp(false);
        if (replayCamCount > 0)
        {
            replayCamIndex++;
            if (replayCamIndex >= replayCamCount)
            {
                replayCamIndex = 0;
            }
            GameObject stage2 = (new GameObject("stage"));
            string idleSequenceID = LevelInfoList.Instance.GetLevelReplayIdleSequence(GameData.LevelID, replayCamIndex);
            SuperCamManager.PlaySequence(idleSequenceID, delegate(SuperCamSequence s) {
                RenderGlobals.HudIsUp(true);
            });
        }
    }


    /// <summary>
    /// Yields a single frame and does nothing else.
    /// </summary>
    IEnumerator InitSandbox(HailMode.HailData data)
    {
        yield return null;
    }



    /// <summary>
    /// Queues three tower-creation commands for the local slot: a default king and two arena
    /// towers, unless at least two tower cards are given. With exactly two cards, the second ID is
    /// used for both side towers; with three or more, the first three are used. The level is the
    /// account level from the user stat provider, passed through the rarity -1 override.
    /// </summary>
    void CreatePlayerTowers(List<UserCard> PlayerTowerList)
    {
        int slot = aiSys.LocalPriority;
        List<string> towerNames = new List<string>() {
            "card_tower_king",
            "card_tower_arena",
            "card_tower_arena"
        };

        int globalLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;
        globalLevel = GetOverrideLevelForRarity(globalLevel, -1);

        if (PlayerTowerList != null &&
            PlayerTowerList.Count >= 2)
        {
            towerNames.Clear();
            towerNames.Add(PlayerTowerList[0].ID);
            towerNames.Add(PlayerTowerList[1].ID);
            if (PlayerTowerList.Count == 2)
            {
                towerNames.Add(PlayerTowerList[1].ID);
            }
            else
            {
                towerNames.Add(PlayerTowerList[2].ID);
            }
        }
        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[0], globalLevel, 4, aiSys));
        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[1], globalLevel, 2, aiSys));
        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[2], globalLevel, 1, aiSys));
    }

    /// <summary>
    /// Does the same for slot 1 - LocalPriority, with one difference in level. The level starts at
    /// 0 and is taken from the first card's level through the override only when two or more tower
    /// cards are supplied, so the default towers are created at level 0.
    /// </summary>
    void CreateOpponentTowers(List<UserCard> OpponentTowerList)
    {
        int slot = 1 - aiSys.LocalPriority;
        List<string> towerNames = new List<string>() {
            "card_tower_king",
            "card_tower_arena",
            "card_tower_arena"
        };
        int globalLevel = 0;
        if (OpponentTowerList != null &&
            OpponentTowerList.Count >= 2)
        {
            towerNames.Clear();
            towerNames.Add(OpponentTowerList[0].ID);
            towerNames.Add(OpponentTowerList[1].ID);
            if (OpponentTowerList.Count == 2)
            {
                towerNames.Add(OpponentTowerList[1].ID);
            }
            else
            {
                towerNames.Add(OpponentTowerList[2].ID);
            }
            globalLevel = GetOverrideLevelForRarity(OpponentTowerList[0].Level, -1);
        }

        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[0], globalLevel, 4, aiSys));
        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[1], globalLevel, 2, aiSys));
        aiSys.AddAISystemCommand(new BELNEZA.Simulation.CreateTowerAISystemCommand(slot, towerNames[2], globalLevel, 1, aiSys));
    }

    /// <summary>
    /// Queues slot 0's towers before slot 1's, whichever side is local, so the command order
    /// depends only on slot.
    /// </summary>
    void CreateTowerAgents(List<UserCard> PlayerTowerList, List<UserCard> OpponentTowerList)
    {
        if (aiSys.LocalPriority == 0)
        {
            CreatePlayerTowers(PlayerTowerList);
            CreateOpponentTowers(OpponentTowerList);
        }
        else
        {
            CreateOpponentTowers(OpponentTowerList);
            CreatePlayerTowers(PlayerTowerList);
        }
    }

    /// <summary>
    /// JSON strings appended by CommandAdded, one for each command the simulation reports.
    /// </summary>
    private List<string> commands = new List<string>();
    private Dictionary<int, AISystem.AISystemSnapshotDescription> snapshots = new Dictionary<int, AISystem.AISystemSnapshotDescription>();

    /// <summary>
    /// Returns true on ticks that are multiples of the debug interval when snapshots are on; for
    /// example, interval 50 gives ticks 0, 50, 100 and so on. A missing debug config or an interval
    /// of 0 or less returns false, and the interval test runs before the modulo, so it never
    /// divides by zero.
    /// </summary>
    public bool ShouldTakeSnapshot(int tick)
    {
        if (GameData.debugConfig == null) { return false; }
        return GameData.debugConfig.takeSnapshots && GameData.debugConfig.snapshotInterval > 0 && tick % GameData.debugConfig.snapshotInterval == 0;
    }

    public void PublishSnapshot(AISystem.AISystemSnapshotDescription snapshot, int tick)
    {
        // since the server handles deduplicating commands.  there's no reason for the client to have to deduplicate snapshots.
    }

    /// <summary>
    /// Each command is serialised to JSON when it is added, so later changes to the command object
    /// do not show up in the stored string.
    /// </summary>
    public void CommandAdded(BaseAISystemCommand command)
    {
        commands.Add(Newtonsoft.Json.JsonConvert.SerializeObject(command));
    }

    /// <summary>
    /// Call after Init. Spectators go straight to RUNNING. Otherwise the intro sequence plays in
    /// state INTRO, and the coroutine checks each frame until the camera reaches its idle sequence
    /// and the HUD intro has finished.
    /// </summary>
    public IEnumerator StartIntro()
    {
        if (GameData.GameType == GameTypes.SPECTATE)
        {
            ChangeState(GameStates.RUNNING);
            yield break;
        }


        SuperCamManager.PlaySequence(LevelInfoList.Instance.GetLevelIntroSequence(GameData.LevelID, GameType), null);

        ChangeState(GameStates.INTRO);

        AudioManager.Instance.PlayFromAudioBank("battle_flyin");

        while (!SuperCamManager.Instance.PlayingIdle || !Hail.UI.BattleHudManager.Instance.IntroFinished)
        {
            yield return null;
        }

        // Tell EC that we're ready, and then wait for opponent to be ready (PvP only)
        if (GameType == GameTypes.PVP)
        {
            // For PVP, the serialized command list goes with the ready message, and RUNNING is set
            // only after the service reports ready, however many frames that takes.
            List<BaseAISystemCommand> commands = BELNEZA.Simulation.AISystem.Instance.GetSerializedCommands();
            ClientManager.Instance.HailPVPService.SendReady(commands);

            while (!ClientManager.Instance.HailPVPService.Ready)
            {
                yield return null;
            }
        }

        ChangeState(GameStates.RUNNING);
        yield break;
    }

    /// <summary>
    /// Each player emote restarts the bot reply coroutine by name, so a burst of emotes gets one
    /// bot reply 2.5 s after the last one. Bot emotes are broadcast with IsPlayer false, so they do
    /// not trigger another reply. The cast expects the message object to be an EmoteInfo.
    /// </summary>
    private void OnEmote(object emoteObject)
    {
        Hail.UI.EmoteInfo emoteInfo = emoteObject as Hail.UI.EmoteInfo;
        if (emoteInfo.IsPlayer)
        {
            StopCoroutine("RandomBotEmote");
            StartCoroutine("RandomBotEmote");
        }
    }

    /// <summary>
    /// Acts only in PVE. Picks one of the first four emote records at random, or fewer if the list
    /// is shorter, and broadcasts it as the opponent's emote. Next excludes its upper bound, so
    /// with six records the index is 0 to 3.
    /// </summary>
    public IEnumerator RandomBotEmote()
    {
        if (GameType == GameTypes.PVE)
        {
            yield return new WaitForSeconds(2.5f);
            Hail.UI.EmoteInfo emoteInfo = new Hail.UI.EmoteInfo();

            //Fetch the first four PvPEmotesData
            List<PvPEmotesData> emoteDataList = GamedataManager.Instance.Gamedata.PvPEmotesData.Items;
            int index = new System.Random().Next(0, Math.Min(4, emoteDataList.Count));

            emoteInfo.EmoteId = emoteDataList[index].Id;
            emoteInfo.IsPlayer = false;

            BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("EMOTE_MESSAGE", emoteInfo);
        }
    }

    /// <summary>
    /// Waits the given seconds in game time, then calls the callback once.
    /// </summary>
    public IEnumerator DelayRoutine(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    void SendCurrentTick()
    {
    }


    /// <summary>
    /// Returns 0 when no battle instance exists; otherwise it returns the instance's delay (30
    /// unless game data set another value).
    /// </summary>
    public static int GetSpawnDelay()
    {
        if (Instance == null)
        {
            return 0;
        }

        return Instance._spawnDelayTicks;
    }


    /// <summary>
    /// Maps world metres to grid cells, shifting the origin by 9 and 16, the same shifts
    /// GridToWorld removes. The cast truncates toward zero, so negative inputs lose one more cell
    /// to land in the cell below. For example, x = 2.7 gives 2 + 9 = 11, and x = -2.3 gives -2 + 9
    /// - 1 = 6.
    /// </summary>
    public static void WorldToGrid(Vector3 worldPoint, out IntVector2 gridPoint)
    {
        int signX = worldPoint.x < 0 ? -1 : 1;
        int signZ = worldPoint.z < 0 ? -1 : 1;
        int x = (int)worldPoint.x; // Truncated
        int z = (int)worldPoint.z;


        x += 9 + ((signX == -1) ? -1 : 0);
        z += 16 + ((signZ == -1) ? -1 : 0);

        gridPoint.X = x;
        gridPoint.Y = z;
    }


    /// <summary>
    /// The default offset of 0.5 places the point at the cell centre: cell (11, 20) gives x = 2.5,
    /// z = 4.5, and y is always 0. WorldToGrid of that point returns the same cell.
    /// </summary>
    public static void GridToWorld(IntVector2 gridPoint, out Vector3 worldPoint, float worldOffset = 0.5f)
    {
        worldPoint.x = gridPoint.X - 9 + worldOffset;
        worldPoint.z = gridPoint.Y - 16 + worldOffset;
        worldPoint.y = 0;
    }
    /// <summary>
    /// Shares the 9 and 16 shifts with the grid helpers but works in thousandths of a metre. For
    /// example, position (11500, 20500) gives x = 2.5, z = 4.5.
    /// </summary>
    public static void PositionToWorld(IntVector2 position, out Vector3 worldPoint)
    {
        // Convert the position scaled by 1000, back to world coordinates scaled by 1.        
        worldPoint.y = 0;
        worldPoint.x = (position.X / 1000f) - 9;
        worldPoint.z = (position.Y / 1000f) - 16;
    }
    /// <summary>
    /// Takes the coordinates as two ints. Dividing by 1000f makes it float division, so 500 gives
    /// 0.5 rather than 0.
    /// </summary>
    public static void PositionToWorld(int pX, int pY, out Vector3 worldPoint)
    {
        // Convert the position scaled by 1000, back to world coordinates scaled by 1.        
        worldPoint.y = 0;
        worldPoint.x = (pX / 1000f) - 9;
        worldPoint.z = (pY / 1000f) - 16;
    }

    /// <summary>
    /// Does the reverse of PositionToWorld, truncating toward zero. x = 2.5 gives 11500, and a
    /// point just left of the board such as x = -9.0005 gives 0 rather than -1.
    /// </summary>
    public static void WorldToPosition(Vector3 worldPoint, out IntVector2 gridPoint)
    {
        //x = left to right,  !! x -> 0 - 17,999   (18m * 1000)
        //y = up and down, !! y -> 0 - 31,999    (32m * 1000)
        gridPoint.X = (int)((worldPoint.x + 9) * 1000);
        gridPoint.Y = (int)((worldPoint.z + 16) * 1000);
    }




    /// <summary>
    /// Returns the battle mode's forced level for the rarity if it has one; otherwise it returns
    /// the original level capped at the mode's maximum, or the original level unchanged. Each list
    /// counts only when it has exactly five entries, and a value of 0 or less means no override or
    /// no cap. For example, rarity 1 maps to index 2; with override 0 and max 9 there, level 12
    /// returns 9 and level 7 returns 7.
    /// </summary>
    public int GetOverrideLevelForRarity(int originalLevel, int rarity)
    {
        rarity = rarity + 1; // offset for -1 NONARITY case
        if (rarity < 0 || rarity >= OVERRIDE_LEVEL_SCHEMA || BattleModeData == null)
        {
            return originalLevel;
        }

        if (BattleModeData.CardLevelOverride != null &&
            BattleModeData.CardLevelOverride.Count == OVERRIDE_LEVEL_SCHEMA &&
            BattleModeData.CardLevelOverride[rarity] > 0)
        {
            return BattleModeData.CardLevelOverride[rarity];
        }

        // clamp card levels
        if (BattleModeData.CardLevelMax != null &&
            BattleModeData.CardLevelMax.Count == OVERRIDE_LEVEL_SCHEMA &&
            originalLevel > BattleModeData.CardLevelMax[rarity] &&
            BattleModeData.CardLevelMax[rarity] > 0)
        {
            return BattleModeData.CardLevelMax[rarity];
        }

        return originalLevel;
    }

    /// <summary>
    /// When the scores differ, this sets the result, ends the match and returns false. On a tie it
    /// sets InSuddenDeath and returns true, so the next scoring tower death decides the match.
    /// Scores are compared as ints.
    /// </summary>
    public bool StartOvertime()
    {
        if ((int)Player.Score > (int)Opponent.Score)
        {
            GameResult = GameResults.PLAYER_WIN;
            EndMatch(GameResult);
            return false;
        }
        else if ((int)Player.Score < (int)Opponent.Score)
        {
            GameResult = GameResults.OPPONENT_WIN;
            EndMatch(GameResult);
            return false;
        }
        else
        {
            // A tie. Enter sudden death.
            InSuddenDeath = true;
            return true;
        }
    }

    /// <summary>
    /// Rotates vector about the y axis by given degrees
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="degrees"></param>
    /// <returns></returns>
    public static Vector3 RotateXZ(Vector3 vector, int degrees)
    {
        // The rotated x and z go into the result's x and y components, and the two-argument
        // constructor leaves z at 0. For example, (1, 0, 0) at 90 degrees gives (0, 1, 0).
        float cos = Mathf.Cos(Mathf.Deg2Rad * degrees);
        float sin = Mathf.Sin(Mathf.Deg2Rad * degrees);
        return new Vector3( (cos * vector.x) - (sin * vector.z),  (sin * vector.x) + (cos * vector.z) );
    }

    /// <summary>
    /// Scales metres into the 1000-per-metre position space, truncating toward zero; 1.2345 gives
    /// 1234.
    /// </summary>
    public static int WorldToGridMagnitude(float worldMagnitude)
    {
        return (int)(1000f * worldMagnitude);
    }

    void ChangeState(GameStates state)
    {
        // Don't do anything if state is already in changed
        if (GameState == state)
        {
            return;
        }

        GameState = state;

        // Every real state change posts GAME_STATE_CHANGE with this game as the payload.
        Hail.EventManager.Instance.Post(new Hail.HailGameEvent(Hail.HailGameEvent.EventTypes.GAME_STATE_CHANGE, this));
    }


    /// <summary>
    /// Payload for QUEUE_NEXT_CARD events. Cooldown is the provider's value divided by 1000, so
    /// 2000 becomes 2.0.
    /// </summary>
    public class CardCooldownConfig
    {
        public PlayerTags Owner;
        public string CardId;
        public float Cooldown;
    }


    /// <summary>
    /// Payload for UPDATE_SPECIAL events: the side whose special ability cooldown changed and the
    /// tick count the AI event reported.
    /// </summary>
    public class AbilityCooldownDecreaseConfig
    {
        public PlayerTags Player;
        public int TicksDecreased;
    }


     #region Event and Network Callbacks
    /// <summary>
    /// Runs once per match. It marks the match as ended, switches to RESULTS, stops sounds, plays
    /// the outro effect unless replaying, closes the HUD and freezes animations. The server report
    /// waits until the match-over callout calls back, and the result is encoded as 0 for an
    /// opponent win, 1 for a player win and 2 for a draw.
    /// </summary>
    void EndMatch(GameResults gameResult)
    {
        if (MatchEnded)
        {
            return;
        }

        if(AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayFromAudioBank("battle_countdown_end");
        }

        MatchEnded = true;

        if (RenderGlobals.Instance != null)
        {
            RenderGlobals.Instance.RampDownAllOverrides(0.5f);
        }

        SafeInt result = (SafeInt)0;

        switch (gameResult)
        {
            case GameResults.OPPONENT_WIN:
                result = new SafeInt(0);
                break;

            case GameResults.PLAYER_WIN:
                result = new SafeInt(1);
                break;

            case GameResults.DRAW:
                result = new SafeInt(2);
                break;
        }
        
        ChangeState(GameStates.RESULTS);


        // The same outro effect is used for every result; in replays it is not loaded, so effect
        // stays null.
        string fxId = "ec_outro_lose_default";

        if( AudioManager.Instance != null )
        {
            AudioManager.Instance.StopAllActiveEmitters( true );
        }
     
        FX effect = null;
        if ((FXManager.Instance != null) && Instance.GameType != GameTypes.REPLAY)
        {
            effect = FXManager.Instance.LoadFX(fxId, gameObject, AssetStorage.TEMPORARY, true);
            if (effect != null)
            {
                effect.loop = false;
                effect.Play();
            }
        }

        if (Hail.UI.BattleHudManager.Instance != null)
        {
            Hail.UI.BattleHudManager.Instance.CloseBattleHud();
        }

        // Animations are paused before the callout appears, and SendMatchComplete runs only from
        // the callout's completion delegate.
        FreezePlayfield();
        Hail.UI.GlobalCalloutsController.ShowCallout(string.Empty, "Hail/1.0_Battle/Callouts/Time_MatchOver", delegate()
        {
            SendMatchComplete(gameResult, result, effect);
        });
    }

    /// <summary>
    /// Copies the actor values into a new list before iterating, then pauses each actor's animator
    /// where one exists; the actors themselves stay registered.
    /// </summary>
    public void FreezePlayfield()
    {
        List<HailActor> actors = new List<HailActor>(ActorManager.Instance.Actors.Values);
        foreach (HailActor actor in actors)
        {
            if (actor.AnimControl != null)
            {
                actor.AnimControl.PauseAnimator();
            }
        }
    }

    /// <summary>
    /// Serialises the whole match as replay data and tells the actor manager which side reached 3
    /// points. For live games it then reports the result and posts BATTLE_END with the server
    /// response; replay and spectate post BATTLE_END at once with no response. headlineData stays
    /// -1 when neither score is 3; if both are 3, the opponent's tag is kept because it is checked
    /// last.
    /// </summary>
    void SendMatchComplete(GameResults gameResult, SafeInt result, FX fx)
    {
        string data = SerializedGameData();

        // Get the losing players ID
        int headlineData = -1;
        if (_player.Score == (SafeInt)3)
        {
            headlineData = (int)PlayerTags.PLAYER;
        }

        if (_opponent.Score == (SafeInt)3)
        {
            headlineData = (int)PlayerTags.OPPONENT;
        }

        ActorManager.Instance.RunGameEnd(headlineData);

        if (GameData.GameType != GameTypes.REPLAY 
            && GameData.GameType != GameTypes.SPECTATE)
        {
            // The player score is sent as SafeInt and the opponent's as int, together with the
            // result code, the replay JSON, the end type and the current AI state.
            ClientManager.Instance.HailPVPService.SendMatchComplete(result, _player.Score, (int)_opponent.Score, 
                data,
                GameEndType,
                AISystem.Instance.CurrentState,
                delegate(ResponseError err, PVPMatchCompleteResponse res)
            {
                if( err == null && gameResult == GameResults.PLAYER_WIN )
                {
                    BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage( "battle_end_won" );
                }
                
                _matchResponse = res;

                // With an outro effect, BATTLE_END waits for the rest of the effect, fxLength
                // minus CurrentTime; a 3 s effect at 1.2 s waits 1.8 s. The check uses Unity's
                // object truth test, so a destroyed effect counts as absent.
                if(fx)
                {
                    OZ.GameplayUtility.Delay(null, fx.fxLength - fx.CurrentTime, delegate()
                    {
                        Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.BATTLE_END, res, this));
                    });
                }
                else
                {
                    Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.BATTLE_END, res, this));
                }
            });
        }
        else
        {
            Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.BATTLE_END, null, this));
        }



    }
    /// <summary>
    /// Waits three seconds of game time, then loads the Boot scene.
    /// </summary>
    private IEnumerator BackToBoot()
    {
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("Boot");
    }

    #endregion

    /// <summary>
    /// Any tag other than PLAYER returns the opponent.
    /// </summary>
    public HailPlayer GetPlayerByTag(PlayerTags tag)
    {
        if (tag == PlayerTags.PLAYER)
        {
            return Player;
        }
        else
        {
            return Opponent;
        }
    }
    
	/// <summary>
	/// Unloads the audio bank and removes the emote listener that Init set up. For spectated games,
	/// it leaves the match when the spectate service exists.
	/// </summary>
	void OnDestroy()
    {
        AudioManager.Instance.UnloadAudioBank("Battle");

        BELNEZA.Events.GameEventsManager.Instance.UnregisterListener("EMOTE_MESSAGE", OnEmote);

        if (GameData.GameType == GameTypes.SPECTATE
            && ClientManager.Instance.SpectateService != null)
        {
            ClientManager.Instance.SpectateService.LeaveMatch();
        }
    }
    /// <summary>
    /// Sets the spawn tick to the current tick plus the ticks still needed to afford the card; at
    /// tick 500 and 40 ticks short of energy it is 540. Display energy is deducted at once. In PVP
    /// the action goes to the service, and a failed send refunds that energy before the callback
    /// runs; other game types report success at once and queue the command locally.
    /// </summary>
    public void SendSpawnCardAction(CardData data, int team, IntVector2 p, Action<bool> spawnSuccess)
    {
        int slot = AISystem.TeamToSlot(team);
        int cardCost = data.Model.Cost;
        int spawnTick = BELNEZA.Simulation.AISystem.Instance.TotalTicks + BELNEZA.Simulation.AISystem.Instance.GetTicksUntilEnoughEnergy(slot, data.Model.Cost);

        BELNEZA.Simulation.AISystem.Instance.SpendDisplayEnergy(slot, cardCost);

        if (Instance.GameType == GameTypes.PVP)
        {
            ClientManager.Instance.HailPVPService.SendAction(p.X, p.Y, data.Level, data.GetID(), spawnTick, GetSpawnDelay(), delegate(bool isSuccessful)
            {
                if (!isSuccessful)
                {
                    BELNEZA.Simulation.AISystem.Instance.RefundDisplayEnergy(slot, cardCost);
                }
                spawnSuccess(isSuccessful);
            });
        }
        else
        {
            spawnSuccess(true);
            SendLocalAction(slot, data, spawnTick, p);
        }

        // The sound and the card-played message fire straight away, before a PVP result arrives.
        AudioManager.Instance.PlayFromAudioBank("battle_plop");

        BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("battle_card_played");
    }


    /// <summary>
    /// Builds a replay description from a clone of the match data, with the full command list, the
    /// local slot and the AI logs. The type is set to REPLAY, so loading it takes the replay branch
    /// in Init.
    /// </summary>
    public HailMode.HailData GetHailGameData()
    {
        HailMode.HailData replayData = GameData.Clone();
        replayData.SerializedCommands = BELNEZA.Simulation.AISystem.Instance.GetSerializedCommands();
        replayData.GameType = GameTypes.REPLAY;
        replayData.ClientSlot = BELNEZA.Simulation.AISystem.Instance.LocalPriority;
        replayData.AILog = BELNEZA.Simulation.AISystem.Instance.LambdaLogs;

        return replayData;
    }
    /// <summary>
    /// Serialises that replay description to JSON; SendMatchComplete sends the result to the
    /// server.
    /// </summary>
    public string SerializedGameData()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(GetHailGameData());
    }

    /// <summary>
    /// If the simulation is already past spawnTick plus the delay, the command would arrive late,
    /// so the connectivity indicator shows and the spawn tick moves to the next tick. With delay
    /// 30, spawnTick 500 and current tick 535, the spawn tick becomes 536 and the delay of 30 still
    /// travels with the command; at tick 520 it stays 500.
    /// </summary>
    private void SendLocalAction(int slot, CardData data, int spawnTick, IntVector2 p)
    {
        int serverSpawnTick = spawnTick;
        int delay = GetSpawnDelay();
        if (BELNEZA.Simulation.AISystem.Instance.TotalTicks >= serverSpawnTick + delay)
        {
            ActorManager.Instance.ShowLowConnectivityIndicator();
            serverSpawnTick = BELNEZA.Simulation.AISystem.Instance.TotalTicks + 1;
        }

        UseCardAISystemCommand cmd = new UseCardAISystemCommand(slot, data.Level, data.Model.ID, 
            serverSpawnTick, delay, p.X, p.Y, BELNEZA.Simulation.AISystem.Instance);

        BELNEZA.Simulation.AISystem.Instance.AddAISystemCommand(cmd);
        // The card is recorded with the PVP service for every game type that reaches this method.
        ClientManager.Instance.HailPVPService.UpdateUsedCards(data.Model.ID);
    }

    /// <summary>
    /// Cooldown and card events update loadouts and the HUD, deaths update scores and may end the
    /// match, the timer end decides the match by score, and RESET_LOADOUT refills the tray. Null
    /// events are ignored, and event types not listed here do nothing.
    /// </summary>
    public void OnAIEvent(BELNEZA.Simulation.AIEvent e)
    {
        if (e == null)
        {
            return;
        }

        switch (e.EventType)
        {
            case AIEvent.AIEventTypes.UPDATE_SPECIAL_COOLDOWN:
                AbilityCooldownDecreaseConfig config = new AbilityCooldownDecreaseConfig();
                // Converts the agent's slot to a team and casts it to PlayerTags, so team 0
                // becomes PLAYER and team 1 becomes OPPONENT.
                config.Player = (PlayerTags)BELNEZA.Simulation.AISystem.SlotToTeam(e.Agent.Registers.Slot);
                config.TicksDecreased = (int)e.Arg;

                Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.UPDATE_SPECIAL, config, this));
                break;
            case AIEvent.AIEventTypes.CARD_USED:
                AIConfig_UseCard cardUsedConfig = (BELNEZA.Simulation.AIConfig_UseCard)e.Arg;
                if (cardUsedConfig != null)
                {
                    // Update loadout
                    if (cardUsedConfig.Team == 0)
                    {
                        // Team 0 is the local player, whose loadout is always kept in step; the
                        // opponent's loadout is updated only in replays.
                        _player.Loadout.UseCard(_player.Loadout.GetCardById(cardUsedConfig.CardId));

                        if (cardUsedConfig.LoadCard)
                        {
                            _player.Loadout.LoadCard();

                            // A missing next card or model ends the case with break, which also
                            // skips the HUD Refresh after this block.
                            if (_player.Loadout.NextCard == null)
                            {
                                break;
                            }

                            if (_player.Loadout.NextCard.Model == null)
                            {
                                break;
                            }

                            // The next card's cooldown is sent with the card ID so the HUD can
                            // show the queued card.
                            CardCooldownConfig cooldownConfig = new CardCooldownConfig()
                            {
                                Owner = PlayerTags.PLAYER,
                                CardId = _player.Loadout.NextCard.Model.ID,
                                Cooldown = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetUseCardCooldown() / 1000f
                            };

                            Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.QUEUE_NEXT_CARD, cooldownConfig, this));                            
                        }

                    }
                    else if (GameData.GameType == HailGame.GameTypes.REPLAY)
                    {
                        _opponent.Loadout.UseCard(_opponent.Loadout.GetCardById(cardUsedConfig.CardId));

                        if (cardUsedConfig.LoadCard)
                        {
                            _opponent.Loadout.LoadCard();
                            if (_opponent.Loadout.NextCard == null)
                            {
                                break;
                            }

                            if (_opponent.Loadout.NextCard.Model == null)
                            {
                                break;
                            }

                            CardCooldownConfig cooldownConfig = new CardCooldownConfig()
                            {
                                Owner = PlayerTags.OPPONENT,
                                CardId = _opponent.Loadout.NextCard.Model.ID,
                                Cooldown = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetUseCardCooldown() / 1000f
                            };

                            Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.QUEUE_NEXT_CARD, cooldownConfig, this));
                        }

                    }
                    // Runs after every CARD_USED that carries a config, including opponent uses
                    // outside replays, unless a break above has left the switch.
                    Hail.UI.BattleHudManager.Instance.BattleHudController.Refresh();
                }
                break;

            case AIEvent.AIEventTypes.CARD_LOAD:
                // The argument is the team whose next card loaded, and the opponent side is
                // followed only in replays. As with CARD_USED, a missing next card or model leaves
                // before the HUD refresh.
                if ((int)e.Arg == 0)
                {
                    _player.Loadout.LoadCard();
                    if (_player.Loadout.NextCard == null)
                    {
                        break;
                    }

                    if (_player.Loadout.NextCard.Model == null)
                    {
                        break;
                    }

                    CardCooldownConfig cooldownConfig = new CardCooldownConfig()
                    {
                        Owner = PlayerTags.PLAYER,
                        CardId = _player.Loadout.NextCard.Model.ID,
                        Cooldown = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetUseCardCooldown() / 1000f
                    };

                    Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.QUEUE_NEXT_CARD, cooldownConfig, this));
                    Hail.UI.BattleHudManager.Instance.BattleHudController.Refresh();
                }
                else if (GameData.GameType == GameTypes.REPLAY)
                {
                    _opponent.Loadout.LoadCard();
                    if (_opponent.Loadout.NextCard == null)
                    {
                        break;
                    }

                    if (_opponent.Loadout.NextCard.Model == null)
                    {
                        break;
                    }

                    CardCooldownConfig cooldownConfig = new CardCooldownConfig()
                    {
                        Owner = PlayerTags.OPPONENT,
                        CardId = _opponent.Loadout.NextCard.Model.ID,
                        Cooldown = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetUseCardCooldown() / 1000f
                    };

                    Hail.EventManager.Instance.Post(new Hail.BattleHudEvent(Hail.BattleHudEvent.EventTypes.QUEUE_NEXT_CARD, cooldownConfig, this));
                    Hail.UI.BattleHudManager.Instance.BattleHudController.Refresh();
                }

                break;

            case AIEvent.AIEventTypes.DEATH:
                // The side that scores is the other side of the agent that died: an agent in team 0
                // (the local player's) scores for the opponent, any other for the player.
                PlayerTags playerTag = BELNEZA.Simulation.AISystem.SlotToTeam( e.Agent.Registers.Slot) == 0 ? PlayerTags.OPPONENT : PlayerTags.PLAYER;
                HailPlayer victim = GetPlayerByTag(playerTag);

                // The agent is looked up by the ID in the event argument, and its Objective
                // register decides what is scored.
                string id = (string)e.Arg;
                AIAgent agent = BELNEZA.Simulation.AISystem.Instance.GetAgentFromID(id);

                if (agent.Registers.Objective == (int)DataMatchupObjectives.King)
                {
                    // Destroying the king sets the scorer's score to 3 directly, whatever it was
                    // before, and the scorer wins.
                    victim.Score = (SafeInt)3;
                    Hail.EventManager.Instance.Post(new Hail.HailGameEvent(Hail.HailGameEvent.EventTypes.SCORE, victim));
                    GameResult = (playerTag == PlayerTags.PLAYER) ? GameResults.PLAYER_WIN : GameResults.OPPONENT_WIN;
                    EndMatch(GameResult);
                }
                else if (agent.Registers.Objective > 0)
                {
                    // Any positive objective other than the king adds one point and adds the
                    // objective value to the side's Objective total; objectives of 0 or less score
                    // nothing.
                    victim.Score++;
                    victim.Objective += agent.Registers.Objective;

                    Hail.EventManager.Instance.Post(new Hail.HailGameEvent(Hail.HailGameEvent.EventTypes.SCORE, victim));
                    Hail.EventManager.Instance.Post(new Hail.HailGameEvent(Hail.HailGameEvent.EventTypes.OBJECTIVE, victim));

                    // When an opponent-team tower falls, the drop zone grows on the north or the
                    // south side, depending on which arena tower it was.
                    if (BELNEZA.Simulation.AISystem.SlotToTeam(agent.Registers.Slot) == HailTeams.OPPONENT_TEAM)
                    {
                        if (agent.Registers.Objective == (int)DataMatchupObjectives.ArenaNorth)
                        {
                            Hail.UI.BattleHudManager.Instance.IncreaseDropZone(true);
                        }
                        else if (agent.Registers.Objective == (int)DataMatchupObjectives.ArenaSouth)
                        {
                            Hail.UI.BattleHudManager.Instance.IncreaseDropZone(false);
                        }
                    }

                    // In sudden death the first point ends the match at once.
                    if (InSuddenDeath)
                    {
                        GameResult = (playerTag == PlayerTags.PLAYER) ? GameResults.PLAYER_WIN : GameResults.OPPONENT_WIN;
                        EndMatch(GameResult);
                    }
                }

                break;
            // The higher score wins and equal scores draw; 2 to 1 is a player win. EndMatch
            // ignores this if a king kill has already ended the match.
            case AIEvent.AIEventTypes.TIMER_END:
                if (_player.Score == _opponent.Score)
                {
                    GameResult = GameResults.DRAW;
                }
                else if ((int)_player.Score < (int)_opponent.Score)
                {
                    GameResult = GameResults.OPPONENT_WIN;
                }
                else
                {
                    GameResult = GameResults.PLAYER_WIN;
                }
                EndMatch(GameResult);
                break;

            case AIEvent.AIEventTypes.RESET_LOADOUT:
                // Calls LoadCard once on the local player's loadout if any of the first four tray
                // slots is empty; a full tray loads nothing.
                for (int i = 0; i < HailGame.MAX_TRAY_COUNT; i++)
                {
                    if (_player.Loadout.CardLoadout.Tray[i] == null)
                    {
                        _player.Loadout.LoadCard();
                        break;
                    }
                }
                break;
        }
    }

    public void Update()
    {
    }

   

    /// <summary>
    /// Purges the find cache, cleans up actors and the simulation, optionally switches game mode,
    /// drops the emote listener and then destroys this object, which also runs OnDestroy.
    /// </summary>
    public void CleanUp(bool redirectAfterCleanUp = true)
    {
        Utils.PurgeFindCache();
        ActorManager.Instance.CleanUp();
        AISystem.Instance.CleanUp();

        if (redirectAfterCleanUp)
        {
            ChangeGameMode();
        }

        BELNEZA.Events.GameEventsManager.Instance.UnregisterListener("EMOTE_MESSAGE", OnEmote);
        Destroy(gameObject);
    }

    /// <summary>
    /// With the menu flow on, this fades in the loading screen and then opens the menu mode with
    /// the match response, game data and hub screen. Otherwise it opens the prototype mode on its
    /// HailScreen window.
    /// </summary>
    public void ChangeGameMode()
    {
        if (Setup.menuFlow)
        {
            LoadingScreenManager.Instance.FadeIn(5, delegate()
            {
                HailMenuMode.Config config = new HailMenuMode.Config();
                config.MatchResponse = _matchResponse;
                config.HailData = GameData;
                config.HubScreen = GameData.HubScreen;

                GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMenuMode, config);
            });
        }
        else
        {
            ProtoMode.Config config = new ProtoMode.Config();
            config.WindowToLoad = "HailScreen";
            GameModeManager.Instance.SetMode(GameModeManager.GameModeType.ProtoMode, config);
        }
    }
   
    /// <summary>
    /// Draws a unit-square wire outline at the centre of each grid cell. A cell is drawn red and
    /// lifted 0.1 when the world reports building interference there, and white otherwise or when
    /// no world exists.
    /// </summary>
    private void OnDrawGizmos()
    {
        for (int y = 0; y < AIWorld.GRID_HEIGHT; y++)
        {
            for (int x = 0; x < AIWorld.GRID_WIDTH; x++)
            {
                Gizmos.color = Color.white;
                Vector3 v;
                IntVector2 point = new IntVector2(x, y);
                GridToWorld(point, out v);
                if (AIWorld.Instance != null)
                {
                    if (AIWorld.Instance.CheckBuildingInterference(x, y, 0))
                    {
                        Gizmos.color = Color.red;
                        v.y += 0.1f;
                    }
                }
                Gizmos.DrawWireCube(v, new Vector3(1, 0, 1));
            }
        }
    }

    #region Keyvalue GUI Stuff
    Vector2 consoleScrollPosition = new Vector2(0f, 0f);
    private static Action<SuperCamSequence> asg = null;
    #endregion


}
