/*
 * Fetches match replays and switches the game into a replay battle. StartReplay asks the PVP
 * service for the replay, and FormatReplayData turns its JSON game data and command dictionaries
 * into HailData. GameModeManager then enters HailMode with that data. An instance can also run a
 * demo loop over a cached list of recent match IDs, fetching a fresh list when the cache is empty
 * or used up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BELNEZA.Simulation;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using Hail.UI;
using Newtonsoft.Json;


public class HailReplayManager
{
	/// <summary>
	/// Match IDs for the demo loop; index points at the match last started.
	/// </summary>
	List<string> _cachedMatches = new List<string>();
	private int index = 0;
	public bool InDemoMode = false;

	public void StartDemo()
	{
		LoadIntoNextMatch();
	}

	/// <summary>
	/// Each call plays the next cached match, or fetches a new list when none is left.
	/// </summary>
	private void LoadIntoNextMatch()
	{
		bool shouldGetMatches = ShouldGetMatches();
		if (shouldGetMatches == true)
		{
			GetRecentMatchesAndLoad();
		}
		else
		{
			ReplayOptions options = new ReplayOptions();
			options.MatchId = ReturnNextMatch();
			StartReplay(options);
		}
	}

	private void GetRecentMatchesAndLoad()
	{
		ClientManager.Instance.HailPVPService.GetLatestMatches((err, res) =>
  		{
  			// On an error or an empty list nothing happens and no replay starts.
  			if(res != null && res.Count > 0)
  			{
				index = 0;
  				_cachedMatches = res;
				ReplayOptions options = new ReplayOptions();
  				options.MatchId = _cachedMatches[index];
  				StartReplay(options);
  			}
  		});
	}


	/// <summary>
	/// Advances before reading. ShouldGetMatches has already ruled out the last index, so index + 1
	/// is in range. With 3 IDs, calls go to 1, then 2, and then a new list is fetched.
	/// </summary>
	private string ReturnNextMatch()
	{
		index++;
		return _cachedMatches[index];
	}

	private bool ShouldGetMatches()
	{
		if (_cachedMatches.Count == 0)
		{
			return true;
		}

		// Reaching the last cached ID triggers a refetch.
		if (_cachedMatches.Count > 0 && index == _cachedMatches.Count - 1)
		{
			return true;
		}

		return false;
	}

	public static void LoadReplay(ReplayOptions options, bool opponentTeam, Action<GetMatchReplayResponse> OnLoadReplay)
	{
		// The loading indicator is hidden on every reply. On an error the callback is not invoked.
		Hail.UI.WindowsManager.ShowLoading(Hail.UI.LoadingViewType.SERVER, true);
		ClientManager.Instance.HailPVPService.GetMatchReplay(options, opponentTeam, (err, res) =>
		 {
		 	Hail.UI.WindowsManager.HideLoading(Hail.UI.LoadingViewType.SERVER);
		 	if (err != null)
		 	{
		 		return;
		 	}
		 	OnLoadReplay(res);
		 });
	}
	/// <summary>
	/// Returns null when the response has no game data. Otherwise it keeps both the raw command
	/// dictionaries in ReplayCommands and the typed commands in SerializedCommands.
	/// </summary>
	public static HailMode.HailData FormatReplayData(GetMatchReplayResponse response)
	{
		if (String.IsNullOrEmpty(response.GameData))
		{
			return null;
		}

		HailMode.HailData data = CreateHailDataFromString(response.GameData);
		
		data.ReplayCommands = response.commands;

		CreateCommandsFromList(ref data, response.commands);

		return data;
	}

	public static void CreateCommandsFromList(ref HailMode.HailData data, List<Dictionary<string,object>> commands)
    {
		//To hack away the concrete commands from AI Commands
        if (commands != null && commands.Count > 0)
        {
			data.SerializedCommands = new List<BaseAISystemCommand>();

            for (int i = 0; i < commands.Count; i++)
            {
                Dictionary<string, object> command = commands[i];

                if ((string)command["type_name"] == "BELNEZA.Simulation.CreateTowerAISystemCommand")
                {
                    int slot = int.Parse(command["slot"].ToString());
                    int tick = int.Parse(command["tick"].ToString());
                    string cardId = (string)command["card_id"];
                    int level = int.Parse(command["tower_level"].ToString());
                    int objectiveIndex = int.Parse(command["objective_index"].ToString());

                    CreateTowerAISystemCommand towerCommand = new CreateTowerAISystemCommand()
                    {
                        Slot = slot,
                        Tick = tick,
                        CardId = cardId,
                        Level = level,
                        ObjectiveIndex = objectiveIndex
                    };
                    data.SerializedCommands.Add(towerCommand);
                }
                else if ((string)command["type_name"] == "BELNEZA.Simulation.UseCardAISystemCommand")
                {
                    int slot = int.Parse(command["slot"].ToString());
                    int tick = int.Parse(command["tick"].ToString());
                    string cardId = (string)command["card_id"];
                    int cardLevel = int.Parse(command["card_level"].ToString());
                    int spawnTick = int.Parse(command["spawn_tick"].ToString());
                    int spawnDelay = int.Parse(command["spawn_delay"].ToString());
                    int posX = int.Parse(command["pos_x"].ToString());
                    int posY = int.Parse(command["pos_y"].ToString());

                    UseCardAISystemCommand useCommand = new UseCardAISystemCommand
                    {
                        Slot = slot,
                        Tick = tick,
                        CardId = cardId,
                        Level = cardLevel,
                        SpawnTick = spawnTick,
                        SpawnDelay = spawnDelay,
                        PositionX = posX,
                        PositionY = posY
                    };
                    data.SerializedCommands.Add(useCommand);
                }
            }
        }
    }

	public static HailMode.HailData CreateHailDataFromString(string serializedData)
	{
		HailMode.HailData data = new HailMode.HailData();
		// The instance created on the line above is replaced here. GameType and ForceClientSlot
		// are then forced, whatever the JSON held.
		data = JsonConvert.DeserializeObject<HailMode.HailData>(serializedData);
		data.GameType = HailGame.GameTypes.REPLAY;

		data.ForceClientSlot = true;

		return data;
	}

	public static void LoadReplayData(Action<GetUserReplaysResponse> OnLoadReplay)
	{
		// On an error the callback is never invoked.
		ClientManager.Instance.HailPVPService.GetUserReplays((err, res) =>
		{
			if (err != null)
			{
				return;
			}
			OnLoadReplay(res);
		});
	}

	/// <summary>
	/// Does nothing without a MatchId. A non-empty levelId overrides the recorded level, and the
	/// current hub tab is stored so the battle knows which screen to return to.
	/// </summary>
	public static void StartReplay(ReplayOptions options, string levelId = "", bool opponentTeam = false)
	{
		if (options == null || string.IsNullOrEmpty(options.MatchId))
		{
			return;
		}

		Action<GetMatchReplayResponse> OnLoadReplay = (response) =>
		{
			HailMode.HailData data = FormatReplayData(response);

			if (data == null)
			{
				return;
			}

			if (!String.IsNullOrEmpty(levelId))
			{
				data.LevelID = levelId;
			}

			if (data != null)
			{
				MainHubController mainHubController = WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN);
				if (mainHubController != null)
				{
					data.HubScreen = mainHubController.GetCurrentTabType();
				}


				GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, data, null, true);
			}
		};

		LoadReplay(options, opponentTeam, OnLoadReplay);
	}
}

/// <summary>
/// Request parameters for GetMatchReplay; StartReplay checks only MatchId.
/// </summary>
public class ReplayOptions
{
	public string MatchId;
	public string GuildId;
	public long MessageId;
	public string UserId;
	public bool IsDebug;
}
