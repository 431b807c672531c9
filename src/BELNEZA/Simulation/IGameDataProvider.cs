/*
 * Source of battle settings: integer mana, cooldown and timer values, lookups by string id for
 * constants, card models, unit models and layouts, and bot data and AI programs.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
    public interface IGameDataProvider
    {
        int GetInitialManaForPlayer();
        int GetManaInterval();
        int GetMaxMana();
        int GetUseCardCooldown();
        int GetEscalationMultiplier();
        int GetRegularTimer();
        int GetEscalationTimer();
        int GetOvertimeLength();

        /// <summary>
        /// Returns a string-to-string dictionary rather than one entry looked up by id.
        /// </summary>
        Dictionary<string, string> GetUnitJSONDictionary();
        string GetConstant(string id);
        AICardModel GetCardModel(string id);
        AIUnitModel GetUnitModel(string id);
        List<IntVector2> GetAILayout(string id);
        AIBotBehaviourData GetBotData();
        List<AIProgramData> GetAIPrograms();
    }
}
