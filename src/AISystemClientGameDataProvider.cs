/*
 * Supplies the AI simulation with match settings and with card, unit, layout, program and bot
 * data, all read from the client's loaded game data. Most mana and timer getters look up the
 * battle-mode row for the current game's mode and return one field from it. When no game instance
 * exists they use mode 0. Two of these getters fall back to the "mana_threshold" constant when
 * their field is 0. Card, unit and program records are copied field by field into the simulation's
 * own model types, and unit stats JSON is cached in a dictionary once it has been filled.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client;
using static GameplayCommon;

public class AISystemClientGameDataProvider : BELNEZA.Simulation.IGameDataProvider
{
    #region IGameDataProvider implementations

    public int GetInitialManaForPlayer()
    {
        // Casting the int back to DataBattleMode lets the no-instance case select the enum value
        // 0. The FindByPK result is used without a null check, so a row for the chosen mode has to
        // exist in the battle modes table.
        BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
        return battleMode.InitialMana;
    }

    public int GetManaInterval()
    {
		BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
		// A ManaInterval of 0 is treated as unset. For example, a row holding 0 returns the
		// "mana_threshold" constant, while a row holding 40 returns 40.
		return battleMode.ManaInterval == 0 ? GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("mana_threshold") : battleMode.ManaInterval;
    }

    public int GetEscalationMultiplier()
    {
		BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
		// Reads EscalationInterval, with the same rule as GetManaInterval: a value of 0 is
		// replaced by the "mana_threshold" constant.
		return battleMode.EscalationInterval == 0 ? GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("mana_threshold") : battleMode.EscalationInterval;
    }

    public int GetMaxMana()
    {
        // A fixed value that is not read from the battle mode or the constants, so it is the same
        // in every mode.
        return 10;
    }

    public int GetUseCardCooldown()
    {
        return GamedataManager.Instance.Gamedata.Constants.GetConstantIntByID("card_cooldown");
    }

    public int GetRegularTimer()
    {
        BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
        return battleMode.RegularTimer;
    }

    public int GetEscalationTimer()
    {
        BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
        return battleMode.EscalationTimer;
    }

    public int GetOvertimeLength()
    {
        BELNEZA.Client.Gamedata.BattleModesData battleMode = GamedataManager.Instance.Gamedata.BattleModes.FindByPK((BELNEZA.Client.Gamedata.DataBattleMode)
			(HailGame.Instance == null ? 0 : (int)HailGame.Instance.BattleModeType));
        return battleMode.OvertimeLength;
    }

    public Dictionary<string, string> GetUnitJSONDictionary()
    {
        // The dictionary is filled only while it is empty. Once it holds any unit, later calls
        // return the same instance without rereading game data, so units added to the game data
        // afterwards are not picked up. If the unit list is empty, the loop runs again on every
        // call.
        if (_unitJsonDictionary.Count < 1)
        {
            List<UnitModel> unitModels = GamedataManager.Instance.Gamedata.Units.Items;

            for (int i = 0; i < unitModels.Count; ++i)
            {
                // When two units share an ID, the first one's stats JSON is kept. Without this
                // check, Dictionary.Add would throw on the duplicate key.
                if (!_unitJsonDictionary.ContainsKey(unitModels[i].ID))
                {
                    _unitJsonDictionary.Add(unitModels[i].ID, unitModels[i].StatsJSON);
                }
            }
        }

        return _unitJsonDictionary;
    }

    public string GetConstant(string id)
    {
        return GamedataManager.Instance.Gamedata.Constants.GetConstantByID(id);
    }

    public BELNEZA.Simulation.AICardModel GetCardModel(string id)
    {
        CardModel cardModel = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(id);

        // AI roles, AI actions and the card type are converted to strings with ToString; all other
        // fields are assigned as they are. The simulation receives its own AICardModel object
        // rather than the client's CardModel.
        return new BELNEZA.Simulation.AICardModel()
        {
            ID = cardModel.ID,
            Cost = cardModel.Cost,
            Unit = cardModel.Unit,
            SummonCount = cardModel.SummonCount,
            LevelOffset = cardModel.LevelOffset,
            _aiRoles = cardModel.AIRoles.ConvertAll<string>(x => x.ToString()),
            _aiActions = cardModel.AIActions.ConvertAll<string>(x => x.ToString()),
            Layout = cardModel.Layout,
            SpawnInterval = cardModel.SpawnInterval,
            FreeSpawn = cardModel.FreeSpawn,
            ActInterval = cardModel.ActInterval,
            Cooldown = cardModel.Cooldown,
            ArenaUnlock = cardModel.ArenaUnlock,
            GrowthFormula = cardModel.GrowthFormula,
            SpawnAt = cardModel.SpawnAt,
            _cardType = cardModel.CardType.ToString()
        };
    }

    public BELNEZA.Simulation.AIUnitModel GetUnitModel(string id)
    {
        UnitModel unitModel = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(id);
        // A missing unit is logged and returns null, so callers of GetUnitModel must handle a null
        // result.
        if (unitModel == null)
        {
            BELNEZA.Simulation.AIDebug.LogError(id + " is returning null unit model\n");
            return null;
        }

        BELNEZA.Simulation.AIUnitModel model = new BELNEZA.Simulation.AIUnitModel()
        {
            ID = unitModel.ID,
            Character = unitModel.Character,
            Program = unitModel.Program,
            StatsJSON = unitModel.StatsJSON,
            GrowthFormula = unitModel.GrowthFormula,
            RangeIndicatorPrefab = unitModel.RangeIndicatorPrefab,
            HealthBarSize = unitModel.HealthBarSize
        };

        return model;
    }

    public List<BELNEZA.Simulation.IntVector2> GetAILayout(string id)
    {
        return GamedataManager.Instance.Gamedata.Layouts.GetLayoutByID(id);
    }

    public List<BELNEZA.Simulation.AIProgramData> GetAIPrograms()
    {
        // A new list is built on each call, holding one entry per program in the same order as the
        // game data items.
        List<BELNEZA.Simulation.AIProgramData> listAIProgramData = new List<BELNEZA.Simulation.AIProgramData>();

        List<ProgramData> programs = GamedataManager.Instance.Gamedata.Programs.Items;
        for (int i = 0; i < programs.Count; ++i)
        {
            listAIProgramData.Add(new BELNEZA.Simulation.AIProgramData()
            {
                ID = programs[i].ID,
                OrConditions = programs[i].OrConditions,
                AndConditions = programs[i].AndConditions,
                Condition = programs[i].Condition,
                And = programs[i].And,
                Order = programs[i].Order,
                State = programs[i].State,
                Commands = programs[i].Commands,
                Bypass = programs[i].Bypass,
            });
        }

        return listAIProgramData;
    }

    public BELNEZA.Simulation.AIBotBehaviourData GetBotData()
    {
        // Bot choice falls through three levels: first the bot from GetCurrentFteBot, then the one
        // from GetCurrentBotByWins, then a default with Id "bot" and ActionFrequency 0. In that
        // default, InitialCardWait keeps its type's default value.
        BELNEZA.Client.Gamedata.BotBehaviourData botBehaviourData =
                    GamedataManager.Instance.Gamedata.BotBehaviour.GetCurrentFteBot();

        if (botBehaviourData == null)
        {
            botBehaviourData = GamedataManager.Instance.Gamedata.BotBehaviour.GetCurrentBotByWins();
            if (botBehaviourData == null)
            {
                return new BELNEZA.Simulation.AIBotBehaviourData()
                {
                    Id = "bot",
                    ActionFrequency = 0.0f
                };
            }
        }

        return new BELNEZA.Simulation.AIBotBehaviourData()
        {
            Id = botBehaviourData.Id,
            ActionFrequency = botBehaviourData.ActionFrequency,
            InitialCardWait = botBehaviourData.InitialCardWait
        };
    }

    #endregion

    #region Variables

    private Dictionary<string, string> _unitJsonDictionary = new Dictionary<string, string>();

    #endregion
}
