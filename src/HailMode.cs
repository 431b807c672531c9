/*
 * Loads and runs a battle described by a HailData payload, and builds that payload from match,
 * spectate or replay sources. The game-mode framework sets Data, and OnLoad casts it to HailData.
 * OnLoad then mutes sound effects, loads the level scene, creates the HailGame prefab and waits
 * for HailGame.Init before restoring volume. OnReady starts the intro and joins the PVP match
 * room, and OnUnload leaves that room and cleans up the PVP and spectate services. The two static
 * BuildDataFromResponse overloads fill HailData for a live PVP match or a spectated one.
 */
using UnityEngine;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Simulation;
using Hail.UI;
using BELNEZA.FTE;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone;
using Newtonsoft.Json;
using BELNEZA.Client;
using BELNEZA;
using Facebook.Unity;

public class HailMode : GameMode
{
	/// <summary>
	/// Match setup passed into the battle. Replays also rebuild it from JSON, where fields missing
	/// from the text keep the initializer values below. Constructing one reads
	/// GamedataManager.Instance, so that instance must exist first.
	/// </summary>
	public class HailData
	{
		public class DebugConfig
		{
			public bool takeSnapshots;
			public int snapshotInterval;
			public bool printInConsole;
		}

		public DebugConfig debugConfig;

		public HailGame.GameTypes GameType;
		public DataBattleMode BattleMode;
		public string LevelID = "";
		/// <summary>
		/// The numbers 8 and 3 are only starting capacities and do not limit how many cards a list
		/// holds.
		/// </summary>
		public List<UserCard> PlayerCards = new  List<UserCard>(8);
		public List<UserCard> OpponentCards = new List<UserCard>(8);
		public List<UserCard> PlayerTowerCards = new List<UserCard>(3);
		public List<UserCard> OpponentTowerCards = new List<UserCard>(3);
		public List<UserCard> PlayerAbilityCards = new List<UserCard>();
		public List<UserCard> OpponentAbilityCards = new List<UserCard>();
		public List<BaseAISystemCommand> SerializedCommands;

		public string MatchId = string.Empty;
		/// <summary>
		/// A freshly built instance carries the running client's build number and gamedata version
		/// unless these are overwritten.
		/// </summary>
		public int Version = BuildInfo.CL;
		public string GamedataVersion = GamedataManager.Instance.Version;

		public bool SandboxMode;
		public bool ForceClientSlot;
		public int ClientSlot;

		public MainHubController.HubScreens HubScreen = MainHubController.HubScreens.Battle;

		public HailPlayerInfo Player;
		public HailPlayerInfo Opponent;

		public int Seed;

		public bool IsAsync;
		public bool OneTimeMatch;

		public BELNEZA.Simulation.AISystem.AISystemSnapshot Snapshot;
		public List<string> AILog = new List<string>();
		public List<Dictionary<string,object>> ReplayCommands;

		/// <summary>
		/// Makes a shallow copy. Only AILog gets a new list; the card lists, SerializedCommands,
		/// Player, Opponent, Snapshot and ReplayCommands are shared with the source, so changing
		/// them through either copy affects both. SandboxMode and debugConfig are not assigned, so
		/// the copy gets false and null for them.
		/// </summary>
		public HailData Clone()
		{
			return new HailData()
			{
				GameType = GameType,
				BattleMode = BattleMode,
				LevelID = LevelID,
				PlayerCards = PlayerCards,
				OpponentCards = OpponentCards,
				PlayerTowerCards = PlayerTowerCards,
				OpponentTowerCards = OpponentTowerCards,
				PlayerAbilityCards = PlayerAbilityCards,
				OpponentAbilityCards = OpponentAbilityCards,
				SerializedCommands = SerializedCommands,
				MatchId = MatchId,
				Version = Version,
				GamedataVersion = GamedataVersion,
				ForceClientSlot = ForceClientSlot,
				ClientSlot = ClientSlot,
				HubScreen = HubScreen,
				Player = Player,
				Opponent = Opponent,
				Seed = Seed,
				IsAsync = IsAsync,
				OneTimeMatch = OneTimeMatch,
				Snapshot = Snapshot,
				ReplayCommands = ReplayCommands,
				AILog = new List<string>(AILog),
			};
		}

	}

	/// <summary>
	/// Set at the start of OnLoad. It is null if Data is not a HailData, and the LevelID lookup
	/// below then throws.
	/// </summary>
	HailData _data;

	public override IEnumerator OnLoad()
	{
		LoadingScreenManager.Instance.Progress();

		_data = Data as HailData;

        // On the "Fastest" render profile the frame rate is capped at 30 for the whole session.
        if (RenderProfileManager.Instance.ActiveProfile.system_quality == "Fastest")
        {
            Application.targetFrameRate = 30;
        }

        // Only the SFX volume is saved. The restore at the end sets the UI and SFX_IMPORTANT
        // channels to this same value too, so all three end equal.
        float origVol = AudioManager.Instance.GetVolume(AudioManager.AudioType.SFX);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX, 0.0f);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.UI, 0.0f);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX_IMPORTANT, 0.0f);

        // The scene-load callback sets isDone, and the loop below yields one frame at a time until
        // it does; if the callback never fires, loading never finishes.
        bool isDone = false;
		string scene = LevelInfoList.Instance.GetLevelAsset(_data.LevelID);
        AssetManager.Instance.LoadScene( scene, ()=>{ isDone = true; } );

        while ( !isDone ) yield return null;
		LoadingScreenManager.Instance.Progress();

		// The battle onboarding sequence starts only when no tutorial is already running.
		if ( !FtueManager.InTutorial )
		{
			FtueManager.CheckAndStartSequence("fte_battle", true);
		}
		
		// init battle
		GameObject hailGamePrefab = Resources.Load("HailGame") as GameObject;
		// The prefab is placed at the origin before HailGame.Instance is used on the next lines.
		GameObject go = GameObject.Instantiate(hailGamePrefab);
		go.transform.position = Vector3.zero;
		LoadingScreenManager.Instance.Progress();

		// Volume is restored only after HailGame has finished initializing, so sounds made during
		// setup stay muted.
		yield return StartCoroutine(HailGame.Instance.Init(_data));

		LoadingScreenManager.Instance.Progress();

		AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX, origVol);
		AudioManager.Instance.SetVolume(AudioManager.AudioType.UI, origVol);
		AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX_IMPORTANT, origVol);

	}

	public override IEnumerator OnUnload()
	{
		// Waits one frame before tearing down the network state.
		yield return null;

		if(ClientManager.Instance != null)
		{
			ClientManager.Instance.HailPVPService.LeaveMatchRoom();
			
			// After a revenge match the PVP service state is kept and only the match room is left;
			// otherwise it is fully cleaned up.
			if (!ClientManager.Instance.HailPVPService.IsRevenge)
			{
				ClientManager.Instance.HailPVPService.CleanUp();	
			}

			ClientManager.Instance.SpectateService.CleanUp();	
		}
	}

	public override void OnReady()
	{
		// Keeps the device screen from sleeping during the battle.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		StartCoroutine( HailGame.Instance.StartIntro() );

		if (ClientManager.Instance != null)
			ClientManager.Instance.HailPVPService.JoinMatchRoom();
	}

	public override IEnumerator FadeOut()
	{
		bool fading = true;

		// The UI layers are closed only once the fade completes, and only then does the coroutine
		// end, so callers can yield on FadeOut to wait for both.
		Hail.UI.WindowsManager.FadeOut( ()=>
		{
			Hail.UI.WindowsManager.CloseAllOnLayer( Hail.UI.UILayer.DIALOGUE );
			Hail.UI.WindowsManager.CloseAllOnLayer( Hail.UI.UILayer.POPUP );
			Hail.UI.WindowsManager.CloseAllOnLayer( Hail.UI.UILayer.OVERLAY );
			Hail.UI.WindowsManager.CloseAllOnLayer( Hail.UI.UILayer.SCREEN );
			Hail.UI.WindowsManager.CloseAllOnLayer( Hail.UI.UILayer.BATTLE );
			fading = false;
		} );

		while ( fading ) yield return null;
	}

	public override IEnumerator FadeIn()
	{
		// Starts both fades without waiting for them and finishes after one frame.
		LoadingScreenManager.Instance.FadeOut(null);
		WindowsManager.FadeIn(null);
		yield return null;
	}

	/// <summary>
	/// Builds PVP data: the local player's decks come from the equipped cards and the opponent's
	/// from the response. The level is the league's own level or, if that is empty, a random PVP
	/// level.
	/// </summary>
	public static HailData BuildDataFromResponse( HailMatchFoundResponse matchResponse )
	{
		HailData belneza_data = new HailData();
		belneza_data.GameType = HailGame.GameTypes.PVP;
		belneza_data.PlayerCards = CardManager.Instance.GetEquippedCards();
		belneza_data.PlayerTowerCards = CardManager.Instance.GetEquippedTowers();
		belneza_data.PlayerAbilityCards = CardManager.Instance.GetEquippedAbilities();

		PvpLeagueData playerLeague = ServiceLocator.Get<IGamedataProvider>().Gamedata.PvpLeaguesData.GetPlayerLeague();

		if(string.IsNullOrEmpty(playerLeague.LevelId))
		{
			belneza_data.LevelID = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetRandomLevelID();
		}
		else
		{
			belneza_data.LevelID = playerLeague.LevelId;
		}

		// An async match is played against stored data, so the game type changes from PVP to PVE
		// while IsAsync is still recorded.
		if(matchResponse.IsAsync == true)
		{
			belneza_data.GameType = HailGame.GameTypes.PVE;
		}

		belneza_data.MatchId = matchResponse.match_id;
		belneza_data.OpponentCards = matchResponse.opponent.Cards;
		belneza_data.OpponentTowerCards = matchResponse.opponent.Towers;
		belneza_data.OpponentAbilityCards = matchResponse.opponent.Abilities;
        belneza_data.IsAsync = matchResponse.IsAsync;
        belneza_data.OneTimeMatch = matchResponse.OneTimeMatch;

		// if player is league 0, check if fte found battle mode
		if(playerLeague.Number == 0)
		{
			// The FTE battle is picked by the next win count: with 2 total wins the key is 3. If
			// no FTE battle has that key, BattleMode keeps its default.
			int pkLookup = (int) ClientManager.Instance.UserStat.TotalWins + 1;
			FTEBattleData battleData = GamedataManager.Instance.Gamedata.FTEBattles.FindByPK(pkLookup);
			if(battleData != null)
			{
				belneza_data.BattleMode = battleData.GameMode;
			}
		}

		return belneza_data;
	}

	public static HailData  BuildDataFromResponse(SpectateMatchResponse res)
	{
		HailData belneza_data = new HailData();

		belneza_data.GameType = HailGame.GameTypes.SPECTATE;

		// Commands are set only when both lists are present, with tower creations first and card
		// uses after; otherwise SerializedCommands stays null.
		if(res.CreateTowerCommands != null && res.UseCardCommands != null)
		{
			var commands = new List<BaseAISystemCommand>();

			for (int i = 0; i < res.CreateTowerCommands.Count; i++)
			{
				commands.Add(res.CreateTowerCommands[i]);
			}

			for (int i = 0; i < res.UseCardCommands.Count; i++)
			{
				commands.Add(res.UseCardCommands[i]);
			}

			belneza_data.SerializedCommands = commands;
			
		}

		belneza_data.MatchId = res.Match.match_id;

		// The level follows the spectated player's trophy league, with a random PVP level as the
		// fallback.
		string levelID = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetLeagueByTrophies(res.Match.pc.Trophies).LevelId;
		if(string.IsNullOrEmpty(levelID) == true)
		{
			levelID = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetRandomLevelID();
		}

		belneza_data.LevelID = levelID;
		belneza_data.PlayerCards = res.Match.pc.Cards;
		belneza_data.PlayerTowerCards = res.Match.pc.Towers;
		belneza_data.PlayerAbilityCards = res.Match.pc.Abilities;
		belneza_data.OpponentCards = res.Match.opponent.Cards;
		belneza_data.OpponentTowerCards = res.Match.opponent.Towers;
		belneza_data.OpponentAbilityCards = res.Match.opponent.Abilities;
		// The viewer is placed in the slot given by the response rather than the default one.
		belneza_data.ForceClientSlot = true;
		belneza_data.ClientSlot = res.Slot;
		belneza_data.Opponent = res.Match.opponent;
		belneza_data.Player = res.Match.pc;

		return belneza_data;
	}
}
