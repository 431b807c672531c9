/*
 * Drives one computer-controlled player in the battle simulation. Each call to TickBot does the
 * following steps. First, CanUpdate applies timing gates. Then the special card may fire.
 * UpdateBotState sorts live agents into friendly and enemy lists and scores each half of the
 * field. A state is chosen, and FindCardIndexFromTray picks an affordable-looking card.
 * GetCardPlayPos turns the state and the card's scripted action into a position, and a
 * UseCardAISystemCommand is queued. All decisions share one BotStateInfo that persists between
 * ticks, and OnAIEvent updates its counters when the opponent plays a card. AddCards must run
 * before the first TickBot, because every card step reads CardLoadout.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace BELNEZA.Simulation
{   
    /// <summary>
    /// Scripted AI for the bot. This class emulates the player class, acting like a real player would
    /// </summary>
    public class AIBot : IAIEventListener
    {
        // Zones
        public const int ZONE_3_MAX_Y = 31998;
        /// <summary>
        /// Each zone's minimum is the next zone's maximum, so neighbouring zones touch. Zone 0 has
        /// only a minimum and is paired with ZONE_1_MAX_Y when attacking.
        /// </summary>
        public const int ZONE_3_MIN_Y = 25998;
        public const int ZONE_2_MAX_Y = 25998;
        public const int ZONE_2_MIN_Y = 20998;
        public const int ZONE_1_MAX_Y = 20998;
        public const int ZONE_1_MIN_Y = 16000;
        public const int ZONE_0_MIN_Y = 10000;

        // Misc
        AISystem.Player Player;
        int Slot;
        /// <summary>
        /// Derived once from the slot in the constructor. It is compared against event teams and
        /// agent slots to tell friend from enemy.
        /// </summary>
        int Team;
        AIBotBehaviourData BotData;
        /// <summary>
        /// Stays null until AddCards is called, and TickBot, FindCardIndexFromTray and the Pick
        /// methods all dereference it.
        /// </summary>
        AICardLoadout CardLoadout;

        /// <summary>
        /// Holds informaiton about current battle state
        /// </summary>
        public class BotStateInfo
        {
            /// <summary>
            /// During UpdateBotState this still holds the previous tick's state while the zone is
            /// chosen. The new state is stored only at the end.
            /// </summary>
            public BotStates BotState;

            /// <summary>
            /// Each rating is a sum of Health plus level-1 damage over agents in one half of the
            /// field. Offensive sums are friendly agents and defensive sums are enemy agents.
            /// </summary>
            public int LeftOffensiveRating;
            public int RightOffensiveRating;
            public int LeftDefensiveRating;
            public int RightDefensiveRating;
            /// <summary>
            /// Cleared and refilled on every UpdateBotState, so they reflect only the last update.
            /// </summary>
            public List<AIRegisters> FriendlyUnits = new List<AIRegisters>();
            public List<AIRegisters> EnemyUnits = new List<AIRegisters>();
            public List<AIRegisters> FriendlyBuildings = new List<AIRegisters>();
            public List<AIRegisters> EnemyBuildings = new List<AIRegisters>();
            /// <summary>
            /// Cleared after the special card is queued and not set back within this class, so the
            /// special fires at most once per bot.
            /// </summary>
            public bool SpecialAvailable = true;

            // Combat info
            // Unit defending against
            public AIRegisters ImminentThreat;

            /// <summary>
            /// Vertical band used to clamp or randomize play positions. It is set from BotState in
            /// UpdateBotState.
            /// </summary>
            public int ZoneMinY;
            public int ZoneMaxY;

            // Card info
            public int CardToPlayIndex = -1;
            /// <summary>
            /// Counts opponent card plays. CanUpdate blocks the bot until this reaches
            /// BotData.InitialCardWait.
            /// </summary>
            public int OpponentCardsPlayed;
            /// <summary>
            /// Counted up only inside CanUpdate while the action-frequency wait is running, and
            /// reset to 0 after each play.
            /// </summary>
            public int TicksSinceLastAction;
            /// <summary>
            /// Remaining ticks of forced waiting. CanUpdate decrements it once per call while it is
            /// positive.
            /// </summary>
            public int NextCardTickWait;
        }

        /// <summary>
        /// Single mutable state object reused across every tick instead of being rebuilt.
        /// </summary>
        BotStateInfo CurrentBotInfo = new BotStateInfo();

        /// <summary>
        /// States a bot can be in
        /// </summary>
        public enum BotStates
        {
            Neutral,
            Attacking,
            Defending,
            RepelThreat
        }

        /// <summary>
        /// A card's AIActions entry is cast to this enum by its number, so the member order must
        /// match GameplayCommon.BotAIActions.
        /// </summary>
        enum BotActions
        {
            play_next_f_unit,
            play_next_f_tower,
            play_next_e_unit,
            play_next_e_tower,
            play_bridge,
            target_e_tower,
            target_e_unit
        }

        /// <summary>
        /// Registering here means OnAIEvent receives events from construction on. Cleanup is the
        /// matching unregistration.
        /// </summary>
        public AIBot(AISystem.Player player, int slot, AIBotBehaviourData botData)
        {
            this.Player = player;
            this.Slot = slot;
            this.Team = AISystem.SlotToTeam(slot);
            this.BotData = botData;
            AIEventManager.Instance.RegisterForAllEvents (this);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        /// <remarks>
        /// Unregisters from listening to the AI events 
        /// </remarks>
        public void Cleanup()
        {
            AIEventManager.Instance.UnRegisterForAllEvents(this);
        }

        /// <summary>
        /// Gets the cards (used for playing cards and calculating battle intent)
        /// </summary>
        public void AddCards(AICardLoadout cardLoadout)
        {
            // Replaces the loadout reference. The held CardToPlayIndex is not reset, so it then
            // indexes the new tray.
            this.CardLoadout = cardLoadout;
        }


        /// <summary>
        /// Fire events
        /// </summary>
        public void OnAIEvent(AIEvent e)
        {
            // Null events are ignored before EventType is read.
            if (e == null)
            {
                return;
            }
            switch (e.EventType)
            {
                case AIEvent.AIEventTypes.CARD_USED:
                    // CARD_USED events must carry an AIConfig_UseCard in Arg, otherwise the cast
                    // throws InvalidCastException.
                    var eventInfo = (AIConfig_UseCard)e.Arg;
                    if (eventInfo.Team != Team)
                    {
                        CurrentBotInfo.OpponentCardsPlayed++;
                        // Each opponent play assigns a fresh 2-second wait, replacing any
                        // remaining wait rather than adding to it.
                        CurrentBotInfo.NextCardTickWait = AISystem.Instance.SecondsToTicks(2);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ratings and unit lists from every agent, then picks a state by priority.
        /// RepelThreat wins over Attacking, which wins over Defending, which wins over Neutral.
        /// </summary>
        private void UpdateBotState()
        {
            var newBotState = BotStates.Neutral;

            // Ratings and lists are zeroed first because they are accumulated with += and Add
            // below.
            CurrentBotInfo.LeftOffensiveRating = CurrentBotInfo.RightOffensiveRating = 0;
            CurrentBotInfo.LeftDefensiveRating = CurrentBotInfo.RightDefensiveRating = 0;
            CurrentBotInfo.FriendlyUnits.Clear();
            CurrentBotInfo.FriendlyBuildings.Clear();
            CurrentBotInfo.EnemyUnits.Clear();
            CurrentBotInfo.EnemyBuildings.Clear();

            // Go through all agents and calculate unit rating
            foreach (AIAgent agent in AISystem.Instance.Agents.Values)
            {
                // Inactive agents and SONGOKU movers are left out of both ratings and lists.
                if (!agent.Registers.Active)
                {
                    continue;
                }
                if (agent.Registers.Data.MoveType == (int)GameplayCommon.UnitMoveTypes.SONGOKU)
                {
                    continue;
                }

                // Don't include non aggro buildings
                if (Player.objective <= 2)
                {                    
                    // While Player.objective is 2 or less, two kinds of agent are excluded. Agents
                    // whose Objective is play_bridge are dropped, as are agents within 5000 of the
                    // middle X for which AIWorld.BeforeAllyTowers(1 - Team, …) holds.
                    if (agent.Registers.Objective == (int)GameplayCommon.BotAIActions.play_bridge)
                    {
                        continue;
                    }
                    // If building is in mid lane and on my side, then don't include it in evaluation
                    if (Mathf.Abs(agent.Registers.PosX - AIWorld.SIM_HALF_WIDTH) < 5000 && 
                        AIWorld.BeforeAllyTowers(1 - Team, agent.Registers.PosX, agent.Registers.PosY))
                    {
                        continue;
                    }
                }

                // For example, Health 400 with a level-1 damage of 60 gives 460 added to one lane
                // rating.
                int agressiveness = agent.Registers.Health + AgentUtility.GetDamageAtCurve(agent.Registers.Data, 1);
                // Friendship is decided by the agent's slot mapped to a team, not by the agent's
                // own data.
                if (AISystem.SlotToTeam(agent.Registers.Slot) == this.Team)
                {
                    // An agent exactly at SIM_HALF_WIDTH counts toward the right lane.
                    if (agent.Registers.PosX < AIWorld.SIM_HALF_WIDTH)
                    {
                        CurrentBotInfo.LeftOffensiveRating += agressiveness;
                    }
                    else
                    {
                        CurrentBotInfo.RightOffensiveRating += agressiveness;
                    }

                    if (agent.Registers.Data.MoveType == (int)GameplayCommon.UnitMoveTypes.BUILDING)
                    {
                        CurrentBotInfo.FriendlyBuildings.Add(agent.Registers);
                    }
                    else
                    {
                        CurrentBotInfo.FriendlyUnits.Add(agent.Registers);
                    }
                }
                else
                {
                    // Enemy agents feed the defensive ratings and the enemy lists used for
                    // targeting.
                    if (agent.Registers.PosX < AIWorld.SIM_HALF_WIDTH)
                    {
                        CurrentBotInfo.LeftDefensiveRating += agressiveness;
                    }
                    else
                    {
                        CurrentBotInfo.RightDefensiveRating += agressiveness;
                    }

                    if (agent.Registers.Data.MoveType == (int)GameplayCommon.UnitMoveTypes.BUILDING)
                    {
                        CurrentBotInfo.EnemyBuildings.Add(agent.Registers);
                    }
                    else
                    {
                        CurrentBotInfo.EnemyUnits.Add(agent.Registers);
                    }
                }
            }

            // Determine if we are under siege
            CurrentBotInfo.ImminentThreat = FindImminentThreat(CurrentBotInfo.EnemyUnits);
            // Any enemy unit found by FindImminentThreat overrides all rating comparisons.
            if (CurrentBotInfo.ImminentThreat != null)
            {
                newBotState = BotStates.RepelThreat;
            }
            // Determine offensively disadvantaged
            else if ((CurrentBotInfo.LeftOffensiveRating > 0 && CurrentBotInfo.LeftDefensiveRating < CurrentBotInfo.LeftOffensiveRating) ||
                     (CurrentBotInfo.RightOffensiveRating > 0 && CurrentBotInfo.RightDefensiveRating < CurrentBotInfo.RightOffensiveRating))
            {
                // Attacking needs only one lane where friendly rating is positive and beats the
                // enemy. For example, left 500 against 300 qualifies even if the right lane is 0
                // against 900.
                newBotState = BotStates.Attacking;
            }
            // Defensively disadvantaged
            else if (CurrentBotInfo.LeftDefensiveRating > CurrentBotInfo.LeftOffensiveRating ||
                     CurrentBotInfo.RightDefensiveRating > CurrentBotInfo.RightOffensiveRating)
            {
                // Reached only when no lane qualifies for Attacking, and then any lane where the
                // enemy rating is higher triggers Defending.
                newBotState = BotStates.Defending;
            }

            // Set the play zone from the current bot state
            if (CurrentBotInfo.BotState == BotStates.RepelThreat)
            {
                // The zone is picked from BotState before it is overwritten below, so a state
                // change moves the zone on the following update.
                CurrentBotInfo.ZoneMinY = ZONE_2_MIN_Y;
                CurrentBotInfo.ZoneMaxY = ZONE_2_MAX_Y;
            }
            else if (CurrentBotInfo.BotState == BotStates.Attacking)
            {
                if (Player.objective > 0)
                {
                    // With a positive objective the attacking band widens down to ZONE_0_MIN_Y.
                    // Otherwise it stays within zone 1.
                    CurrentBotInfo.ZoneMinY = ZONE_0_MIN_Y;
                    CurrentBotInfo.ZoneMaxY = ZONE_1_MAX_Y;
                }
                else
                {
                    CurrentBotInfo.ZoneMinY = ZONE_1_MIN_Y;
                    CurrentBotInfo.ZoneMaxY = ZONE_1_MAX_Y;
                }
            }
            else if (CurrentBotInfo.BotState == BotStates.Defending)
            {
                CurrentBotInfo.ZoneMinY = ZONE_2_MIN_Y;
                CurrentBotInfo.ZoneMaxY = ZONE_2_MAX_Y;
            }
            else if (CurrentBotInfo.BotState == BotStates.Neutral)
            {
                // Neutral uses the zone 3 band.
                CurrentBotInfo.ZoneMinY = ZONE_3_MIN_Y;
                CurrentBotInfo.ZoneMaxY = ZONE_3_MAX_Y;
            }

            // Storing the state last is what makes the zone selection above use the old state.
            CurrentBotInfo.BotState = newBotState;
        }

        /// <summary>
        /// Checks if card is a card that can play on the target
        /// </summary>
        private bool ValidTargetForCard(AICardData cardToPlay, AIRegisters target)
        {
            // Returns true for the bot's own slot, a null card or a card with no agents. Otherwise
            // it compares the first agent's TargetType to the target's MoveType.
            if (target.Slot != Slot && cardToPlay != null)
            {
                var agentDatas = cardToPlay.GetAgentDatas();
                if (agentDatas.Count > 0)
                {
                    // Check if the card can hit the target's move type
                    if (agentDatas[0].TargetType < target.Data.MoveType)
                    {
                        // The comparison is numeric, so TargetType 1 against MoveType 2 rejects
                        // the target, while TargetType 2 accepts MoveType 0, 1 or 2.
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the healthiest enemy unit past ZONE_1_MIN_Y. Because the maximum starts at 0,
        /// units with zero or negative health are never chosen, and ties keep the earlier unit.
        /// </summary>
        private AIRegisters FindImminentThreat(List<AIRegisters> possibleTargets)
        {
            if (possibleTargets.Count > 0)
            {
                AIRegisters target = null;
                int maxHealthValue = 0;
                for (int i = 0; i < possibleTargets.Count; ++i)
                {
                    // Check if enemy unit is an imminent threat
                    if (possibleTargets[i].PosY > ZONE_1_MIN_Y)
                    {
                        // Strictly greater, so of two units both at 500 health the first in list
                        // order stays the threat.
                        if (possibleTargets[i].Health > maxHealthValue)
                        {
                            target = possibleTargets[i];
                            maxHealthValue = possibleTargets[i].Health;
                        }
                    }
                }
                return target;
            }
            return null;
        }

        // Pick the weakest unit to target
        private AIRegisters PickWeakest(List<AIRegisters> possibleTargets, bool pct = false)
        {
            // Candidates are filtered against the card currently held, so CardToPlayIndex must be
            // set before calling.
            AICardData cardToPlay = CardLoadout.GetCardFromTray(CurrentBotInfo.CardToPlayIndex);
            if (possibleTargets.Count > 0)
            {
                AIRegisters target = null;
                int minHealthValue = int.MaxValue;
                for (int i = 0; i < possibleTargets.Count; ++i)
                {
                    if (!ValidTargetForCard(cardToPlay, possibleTargets[i]))
                    {
                        continue;
                    }

                    int healthValue = possibleTargets[i].Health;
                    if (pct)
                    {
                        // Percentage mode uses integer division. For example, 300 of a 1200
                        // maximum gives 25, which lets a damaged tower win over a weaker but
                        // untouched one.
                        healthValue = possibleTargets[i].Health * 100 / possibleTargets[i].Data.Health;
                    }

                    // Strict comparison keeps the first candidate on ties, and null is returned if
                    // the card filter rejects every candidate.
                    if (healthValue < minHealthValue)
                    {
                        target = possibleTargets[i];
                        minHealthValue = healthValue;
                    }
                }

                return target;
            }
            return null;
        }

        private AIRegisters PickStrongest(List<AIRegisters> possibleTargets)
        {
            // Same card filter as PickWeakest. Because the maximum starts at 0, candidates at 0
            // health are never picked.
            AICardData cardToPlay = CardLoadout.GetCardFromTray(CurrentBotInfo.CardToPlayIndex);
            if (possibleTargets.Count > 0)
            {
                AIRegisters target = null;
                int maxHealthValue = 0;
                for (int i = 0; i < possibleTargets.Count; ++i)
                {
                    if (!ValidTargetForCard(cardToPlay, possibleTargets[i]))
                    {
                        continue;
                    }

                    int healthValue = possibleTargets[i].Health;
                    if (possibleTargets[i].Health > maxHealthValue)
                    {
                        target = possibleTargets[i];
                        maxHealthValue = healthValue;
                    }
                }

                return target;
            }
            return null;
        }

        private AIRegisters PickClosest(List<AIRegisters> possibleTargets, AIRegisters reg)
        {
            AICardData cardToPlay = CardLoadout.GetCardFromTray(CurrentBotInfo.CardToPlayIndex);
            if (possibleTargets.Count > 0)
            {
                AIRegisters target = null;
                int closestValue = int.MaxValue;
                for (int i = 0; i < possibleTargets.Count; ++i)
                {
                    if (!ValidTargetForCard(cardToPlay, possibleTargets[i]))
                    {
                        continue;
                    }

                    // Distance is horizontal only, so a building straight behind the reference
                    // unit counts as closest regardless of Y.
                    int value = Mathf.Abs(reg.PosX - possibleTargets[i].PosX);
                    if (value < closestValue)
                    {
                        target = possibleTargets[i];
                        closestValue = value;
                    }
                }

                return target;
            }
            return null;
        }

        /// <summary>
        /// Returns the position where a card should be played according to the current state (and ActionID)
        /// </summary>
        private bool GetCardPlayPos(out int posX, out int posY)
        {
            // Both outputs are zeroed so callers read defined values even when false is returned.
            posX = posY = 0;

            // Just get the first threat for now
            if (CurrentBotInfo.BotState == BotStates.RepelThreat)
            {
                AIRegisters threat = CurrentBotInfo.ImminentThreat;
                // The tray is indexed directly, so CardToPlayIndex must be a valid index here.
                var cardToPlay = this.CardLoadout.Tray[CurrentBotInfo.CardToPlayIndex];
                if (cardToPlay.Model.CardType == (int)GameplayCommon.CardTypes.double_cast)
                {
                    posX = threat.PosX;
                    posY = threat.PosY;
                }
                else
                {
                    posX = threat.PosX;
                    // Non-double-cast cards land up to 2250 to either side of the threat and 4000
                    // further along Y. For example, a threat at 9000,18000 gives X in 6750 to
                    // 11249 and Y 22000.
                    posX += AISystem.Instance.SeededRand.Next(-2250, 2250);
                    posY = threat.PosY;
                    posY += 4000;
                }
                return true;
            }


            // Pos in new format
            return GetCardPlayPosFromAction(ref posX, ref posY);
        }

        /// <summary>
        /// Picks a target from the card's scripted action for the current state, then derives a
        /// position. An invokeQuery card goes near the centre, any other card aims at the target,
        /// and with no target a fallback is used only for the friendly actions. Returns false when
        /// no position was found.
        /// </summary>
        bool GetCardPlayPosFromAction(ref int posX, ref int posY)
        {
            AIRegisters target = null;
            bool rangeTargetAllTeritory = false;
            var cardToPlay = this.CardLoadout.Tray[CurrentBotInfo.CardToPlayIndex];
            // The action list is indexed by the BotState number, Neutral 0 through Defending 2.
            // RepelThreat is handled earlier in GetCardPlayPos.
            switch ((BotActions)cardToPlay.Model.AIActions[(int)CurrentBotInfo.BotState])
            {
                case BotActions.play_next_f_unit:
                    // Plays beside the healthiest friendly unit. If there is none, the
                    // territory-wide fallback below is allowed.
                    target = PickStrongest(CurrentBotInfo.FriendlyUnits);
                    rangeTargetAllTeritory = true;
                break;
                case BotActions.play_next_f_tower:
                    // Finds the friendly building horizontally closest to the healthiest enemy
                    // unit. With no enemy unit it takes the building with the lowest health
                    // percentage instead.
                    target = PickStrongest(CurrentBotInfo.EnemyUnits);
                    if (target != null)
                    {
                        target = PickClosest(CurrentBotInfo.FriendlyBuildings, target);
                    }
                    else
                    {
                        target = PickWeakest(CurrentBotInfo.FriendlyBuildings, true);
                    }
                    rangeTargetAllTeritory = true;
                    break;
                case BotActions.play_next_e_unit:
                    // If no enemy unit passes the card filter, the weakest enemy building becomes
                    // the target.
                    target = PickStrongest(CurrentBotInfo.EnemyUnits);
                    if( target == null && CurrentBotInfo.EnemyUnits.Count > 0 )
                    {
                        target = PickStrongest(CurrentBotInfo.EnemyUnits);
                    }
                    if (target == null && CurrentBotInfo.EnemyBuildings.Count > 0)
                    {
                        target = PickWeakest(CurrentBotInfo.EnemyBuildings);
                    }
                    break;
                case BotActions.play_next_e_tower:
                    target = PickWeakest(CurrentBotInfo.EnemyBuildings);
                    break;
                case BotActions.play_bridge:
                    // Bridges go on the centre-lane offset of the side where the enemy rating is
                    // higher, at the top of zone 1. This returns before the invokeQuery and target
                    // handling.
                    if (CurrentBotInfo.LeftDefensiveRating > CurrentBotInfo.RightDefensiveRating)
                    {
                        posX = AIWorld.GetClosestCenterLaneXOffset(0);
                        posY = ZONE_1_MAX_Y;
                    }
                    else
                    {
                        posX = AIWorld.GetClosestCenterLaneXOffset (18000);
                        posY = ZONE_1_MAX_Y;
                    }

                    return true;
            }

            // If card wants to be played on non targeted locations
            if (cardToPlay.Model.AIRoles.Contains((int)GameplayCommon.BotAIRoles.invokeQuery))
            {
                // invokeQuery cards start at the field's middle X and shift up to 2250 toward the
                // target's half. For example, a target left of centre moves X left by 0 to 2249.
                posX = AIWorld.SIM_HALF_WIDTH;
                if (target != null)
                {
                    if (target.PosX < AIWorld.SIM_HALF_WIDTH)
                    {
                        posX -= AISystem.Instance.SeededRand.Next(2250);
                    }
                    else
                    {
                        posX += AISystem.Instance.SeededRand.Next(2250);
                    }
                }

                // Y is drawn uniformly from ZONE_1_MIN_Y up to but not including ZONE_2_MAX_Y,
                // whatever the current zone.
                posY = AISystem.Instance.SeededRand.Next(ZONE_1_MIN_Y, ZONE_2_MAX_Y);
                return true;
            }

        // Cards for other paths
            if (target != null )
            {
                // Double-cast cards land exactly on the target's position.
                if (cardToPlay.Model.CardType == (int)GameplayCommon.CardTypes.double_cast)
                {
                    posX = target.PosX;
                    posY = target.PosY;
                }
                else
                {
                    // Bias lanes
                    if (target.Objective == (int)GameplayCommon.BotAIActions.play_bridge)
                    {
                        // When the target's Objective is play_bridge, X shifts up to 9000 toward
                        // the lane with the larger friendly advantage. If the left lane's
                        // advantage is smaller, X shifts left.
                        if (CurrentBotInfo.LeftOffensiveRating - CurrentBotInfo.LeftDefensiveRating < CurrentBotInfo.RightOffensiveRating - CurrentBotInfo.RightDefensiveRating)
                        {
                            posX = target.PosX - AISystem.Instance.SeededRand.Next(0, 9000);
                        }
                        else
                        {
                            posX = target.PosX + AISystem.Instance.SeededRand.Next(0, 9000);
                        }
                    }
                    else
                    {
                        // Other targets are snapped to the nearest centre lane and jittered by up
                        // to 2250 either way.
                        posX = AIWorld.GetClosestCenterLaneXOffset(target.PosX);
                        posX += AISystem.Instance.SeededRand.Next(-2250, 2250);
                    }
                    // Y is clamped into the current zone. For example, a target at Y 12000 with
                    // zone 16000 to 20998 gives 16000.
                    posY = Mathf.Min(Mathf.Max(target.PosY, CurrentBotInfo.ZoneMinY), CurrentBotInfo.ZoneMaxY);
                }

                return true;
            }
            else if (rangeTargetAllTeritory)
            {
                // Fallback for friendly actions with no target. It chooses the lane of the weakest
                // enemy unit, else the lane with the larger friendly advantage, then places Y
                // randomly inside the zone.
                var killHealthUnit = PickWeakest(CurrentBotInfo.EnemyUnits);
                if (killHealthUnit != null)
                {
                    if (killHealthUnit.PosX < AIWorld.SIM_HALF_WIDTH)
                    {
                        posX = AIWorld.GetClosestCenterLaneXOffset (0);
                    }
                    else
                    {
                        posX = AIWorld.GetClosestCenterLaneXOffset(18000);
                    }
                }
                else if (CurrentBotInfo.LeftOffensiveRating - CurrentBotInfo.LeftDefensiveRating > 
                         CurrentBotInfo.RightOffensiveRating - CurrentBotInfo.RightDefensiveRating)
                {
                    posX = AIWorld.GetClosestCenterLaneXOffset(0);
                }
                else
                {
                    posX = AIWorld.GetClosestCenterLaneXOffset (18000);
                }
                posX += AISystem.Instance.SeededRand.Next(-2250, 2250);

                posY = CurrentBotInfo.ZoneMinY + AISystem.Instance.SeededRand.Next(0, CurrentBotInfo.ZoneMaxY - CurrentBotInfo.ZoneMinY);
                return true;
            }

            // Returning false makes TickBot skip the play but keep the held card for the next
            // tick.
            return false;
        }

        /// <summary>
        /// Filters tray cards by state and board conditions and returns a random valid index, or -1
        /// when nothing qualifies.
        /// </summary>
        int FindCardIndexFromTray()
        {
            int cardIndex = -1;
            List<int> validPicks = new List<int>();
            var energy = AISystem.Instance.GetEnergy(this.Slot);
            for (int i = 0; i < CardLoadout.Tray.Length; ++i)
            {
                AICardData card = CardLoadout.Tray[i];
                // Empty tray slots are skipped rather than ending the scan.
                if (card == null)
                {
                    continue;
                }

                // Make sure card is valid for the correct state of battle
                if (CurrentBotInfo.BotState == BotStates.RepelThreat)
                {
                    // While repelling, only cards able to hit the threat's move type remain.
                    if (!ValidTargetForCard(card, CurrentBotInfo.ImminentThreat))
                    {
                        continue;
                    }
                }
                else if (CurrentBotInfo.BotState == BotStates.Attacking)
                {
                    // Attacking excludes invokeQuery cards.
                    if (card.Model.AIRoles.Contains((int)GameplayCommon.BotAIRoles.invokeQuery))
                    {
                        continue;
                    }
                }

               if (card.Model.CardType == (int)GameplayCommon.CardTypes.double_cast)
                {
                    // Double-cast cards need at least four enemy units on the board.
                    if (CurrentBotInfo.EnemyUnits.Count <= 3)
                    {
                        continue;
                    }
                }

                // Dont use offensive card if we are losing badly
                if (CurrentBotInfo.LeftOffensiveRating + CurrentBotInfo.RightOffensiveRating <= 0)
                {
                    // When total friendly rating is 0 or less, cards with the offensive role are
                    // excluded.
                    if (card.Model.AIRoles.Contains((int)GameplayCommon.BotAIRoles.offensive))
                    {
                        continue;
                    }
                }

                validPicks.Add(i);
            }
            // With no valid pick the result stays -1, which TickBot treats as no card.
            if (validPicks.Count > 0)
            {
                if (CurrentBotInfo.BotState == BotStates.RepelThreat)
                {
                    cardIndex = validPicks [AISystem.Instance.SeededRand.Next(0, validPicks.Count - 1)];
                }
                else
                {
                    cardIndex = validPicks [AISystem.Instance.SeededRand.Next(0, validPicks.Count - 1)];
                }               
            }

            return cardIndex;
        }

        /// <summary>
        /// Used to delay bot from making quick decisions
        /// </summary>
        bool CanUpdate()
        {
            // Returns early on the two global gates, so the counters below do not advance while
            // the system is not ticking or the sandbox bot is inactive.
            if (!AISystem.Instance.ShouldTick)
            {
                return false;
            }

            if (SandboxAISystemHelper.BotInactive)
            {
                return false;
            }

            // The remaining checks are not short-circuited, so both counters advance on the same
            // call even when an earlier check already failed.
            bool ret = true;

            // Cards delay
            if (CurrentBotInfo.OpponentCardsPlayed < BotData.InitialCardWait)
            {
                // The bot stays idle until the opponent has played InitialCardWait cards, since
                // OnAIEvent is the only place that counts them.
                ret = false;
            }
            // With ActionFrequency 1.5, ticks keep counting until TicksToSeconds reaches 1.5. At 0
            // or below this gate is off.
            if (BotData.ActionFrequency > 0.0f && AISystem.Instance.TicksToSeconds (CurrentBotInfo.TicksSinceLastAction) < BotData.ActionFrequency)
            {
                CurrentBotInfo.TicksSinceLastAction++;
                ret = false;

            }

            if (CurrentBotInfo.NextCardTickWait > 0)
            {
                // One tick of the forced wait is consumed per call, so a 2-second wait lasts
                // SecondsToTicks(2) calls.
                CurrentBotInfo.NextCardTickWait--;
                ret = false;
            }

            return ret;
        }



        /// <summary>
        /// Updates bot states and make decisions
        /// </summary>
        public void TickBot()
        {
            // Nothing, including the special card, happens on a blocked tick.
            if (!CanUpdate())
            {
                return;
            }

            // This runs before UpdateBotState, so it sees enemy units counted on the previous
            // update. It needs at least three enemy units and enough special cooldown before the
            // special is cast.
            if (this.CardLoadout.SpecialCard != null)
            {
                if (this.CurrentBotInfo.SpecialAvailable && this.CurrentBotInfo.EnemyUnits.Count >= 3)
                {
                    if (Player.specialCooldown >= this.CardLoadout.SpecialCard.Model.Cooldown / 33)
                    {
                        // The card's SpawnAt spot is snapped from a zero vector, and the result is
                        // scaled by 1000 into position units.
                        IntVector2 cardInfo = AIWorld.OverrideSnap(new IntVector2(), this.CardLoadout.SpecialCard.Model.SpawnAt);
                        cardInfo *= 1000;
                        var cmd = new UseCardAISystemCommand(this.Slot, this.CardLoadout.SpecialCard.Level, this.CardLoadout.SpecialCard.Model.ID, AISystem.Instance.TotalTicks, (int)GameplayCommon.TripleCode.cast, cardInfo.X, cardInfo.Y, AISystem.Instance);
                        AISystem.Instance.AddAISystemCommand(cmd);
                        this.CurrentBotInfo.SpecialAvailable = false;
                    }
                }
            }

            // State must be refreshed before card selection, because the filters read the new
            // lists and ratings.
            UpdateBotState();

            // Find card if we dont already have one
            if (CurrentBotInfo.CardToPlayIndex < 0)
            {
                // A held card persists between ticks until it is played or dropped, so a card is
                // picked only when none is held.
                CurrentBotInfo.CardToPlayIndex = FindCardIndexFromTray();
            }

            AICardData card = CardLoadout.GetCardFromTray(CurrentBotInfo.CardToPlayIndex);
            if (card == null)
            {
                // An invalid held index is cleared so the next tick picks again.
                CurrentBotInfo.CardToPlayIndex = -1;
                return;
            }
            // When the card cannot be paid for yet, the bot waits while still holding it, unless
            // one of the two drop rules below applies.
            if (!CardLoadout.CanUseCard(CurrentBotInfo.CardToPlayIndex, AISystem.Instance.GetEnergy(Slot)))
            {
                // Switch to offensive move if doing poorly in defenseve
                if (CurrentBotInfo.LeftOffensiveRating < CurrentBotInfo.LeftDefensiveRating / 2 || CurrentBotInfo.RightOffensiveRating < CurrentBotInfo.RightDefensiveRating / 2)
                {
                    // For example, left offense 300 against left defense 800 gives 300 < 400, so
                    // the card is dropped and re-picked next tick.
                    CurrentBotInfo.CardToPlayIndex = -1;
                }

                if (CurrentBotInfo.ImminentThreat != null)
                {
                    // An imminent threat also drops an unaffordable card so a cheaper answer can
                    // be chosen.
                    CurrentBotInfo.CardToPlayIndex = -1;
                }
                return;
            }


            // Hold off next play, since bot may have held card too long
            if (AISystem.Instance.GetEnergy(Slot) < 9 && CurrentBotInfo.FriendlyUnits.Count == 0 && CurrentBotInfo.EnemyUnits.Count == 0 )
            {
                // With energy below 9 and no units on either side, play is delayed 3 seconds
                // instead.
                CurrentBotInfo.NextCardTickWait = AISystem.Instance.SecondsToTicks(3);
                return;
            }
            else if (AISystem.Instance.GetEnergy(Slot) < 4  && CurrentBotInfo.ImminentThreat == null)
            {
                // With energy below 4 and no threat, play is delayed 2 seconds.
                CurrentBotInfo.NextCardTickWait = AISystem.Instance.SecondsToTicks(2);
                return;
            }
                

            int posX = 0, posY = 0;
            // Nothing is queued when no position is found, and the held card stays for the next
            // tick.
            if (GetCardPlayPos(out posX, out posY))
            {

            // Randomize play location        

                posX /= 1000; posY /= 1000;
            // After the integer division by 1000, positions are whole grid cells. For example,
            // 12345 becomes 12.
            if (card.Model.CardType != (int)GameplayCommon.CardTypes.double_cast)
            {
                // Non-double-cast cards are moved into an area where this slot may spawn, given
                // the card type and objective.
                var snapPos = AIWorld.Instance.SnapInSpawnableArea(posX, posY, Slot, card.Model.CardType, Player.objective, false);
                posX = snapPos.X;
                posY = snapPos.Y;
            }
            else if (CurrentBotInfo.ImminentThreat == null)
            {
                // for double cast cards, slightly randomize area effect so bot does not play at exact same spot all time       
                posX += AISystem.Instance.SeededRand.Next (-2, 2);
                // Without a threat, double-cast positions get X jitter of -2 to 1 cells. Y is
                // pushed 1 to 3 cells in a direction that depends on the team.
                if (Team == (int)GameplayCommon.PlayerTeam.B)
                {
                    posY += AISystem.Instance.SeededRand.Next(1, 4);
                }
                else
                {
                    posY -= AISystem.Instance.SeededRand.Next(1, 4);
                }
            }                
  

                // Converts cells back to positions at the cell centre. For example, cell 12
                // becomes 12500.
                posX = posX * 1000 + 500;
                posY = posY * 1000 + 500;
                // Coordinates pass through AISystem's inverse mapping before the command is built.
                posX = AISystem.GetInverseX(posX);
                posY = AISystem.GetInverseY(posY);
                int tick = AISystem.Instance.TotalTicks;
                var cmd = new UseCardAISystemCommand (this.Slot, card.Level, card.Model.ID, tick, (int)GameplayCommon.TripleCode.cast, posX, posY, AISystem.Instance);
                AISystem.Instance.AddAISystemCommand (cmd);
                // The used card is consumed and the tray refilled from the deck before the held
                // index is cleared.
                this.CardLoadout.UseCard(CurrentBotInfo.CardToPlayIndex);
                this.CardLoadout.NextCard = this.CardLoadout.LoadCard(this.CardLoadout.Deck, this.CardLoadout.Tray, this.CardLoadout.NextCard);

                // Mark action done, cannot do another action until set time
                CurrentBotInfo.CardToPlayIndex = -1;
                // Resetting these restarts both the action-frequency wait and a 2-second cooldown,
                // so CanUpdate blocks the next play.
                CurrentBotInfo.TicksSinceLastAction = 0;
                CurrentBotInfo.NextCardTickWait = AISystem.Instance.SecondsToTicks(2);


            }


        }
    }

    /// <summary>
    /// Filled by JSON deserialization using the short keys. Roles, actions and type are stored as
    /// enum names and parsed on access.
    /// </summary>
    public class AICardModel
    {
        [JsonProperty("id")]
        public string ID;
        [JsonProperty("c")]
        public int Cost;
        [JsonProperty("t")]
        public string _cardType;
        [JsonProperty("un")]
        public List<string> Unit;
        [JsonProperty("ct")]
        public List<int> SummonCount;
        [JsonProperty("of")]
        public List<int> LevelOffset;
        [JsonProperty("airoles")]
        public List<string> _aiRoles;
        [JsonProperty("aiact")]
        public List<string> _aiActions;
        [JsonProperty("lo")]
        public string Layout;
        [JsonProperty("fs")]
        public bool FreeSpawn;
        [JsonProperty("st")]
        public int SpawnInterval;
        [JsonProperty("at")]
        public int ActInterval;
        [JsonProperty("cd")]
        public int Cooldown;
        [JsonProperty("u")]
        public int ArenaUnlock;
        [JsonProperty("grow")]
        public string GrowthFormula;
        [JsonProperty("sa")]
        public string SpawnAt;
        
        [JsonIgnore]
        public List<int> AIRoles
        {
            // A new list is parsed on every access. Enum.Parse throws ArgumentException for a name
            // that is not a BotAIRoles member.
            get
            {
                var aiRoles = new List<int>();
                foreach (string aiRoleString in _aiRoles)
                {
                    aiRoles.Add((int)(GameplayCommon.BotAIRoles)System.Enum.Parse(typeof(GameplayCommon.BotAIRoles), aiRoleString));
                }
                return aiRoles;
            }
        }
        [JsonIgnore]
        public List<int> AIActions
        {
            // The order matters because AIBot indexes this list by BotState number, so entry 0 is
            // the Neutral action.
            get
            {
                var aiActions = new List<int>();
                foreach (string aiActionString in _aiActions)
                {
                    aiActions.Add((int)(GameplayCommon.BotAIActions)System.Enum.Parse(typeof(GameplayCommon.BotAIActions), aiActionString));
                }
                return aiActions;
            }
        }
        /// <summary>
        /// Parsed from the string on each read, so an unknown type name throws on access rather
        /// than at load.
        /// </summary>
        public int CardType
        {
            get
            {
                return (int) (GameplayCommon.CardTypes)System.Enum.Parse (typeof(GameplayCommon.CardTypes), _cardType);
            }
        }
    }

    public class AIUnitModel
    {
        [JsonProperty("id")]
        public string ID;
        [JsonProperty("ch")]
        public string Character;
        [JsonProperty("pr")]
        public string Program;
        [JsonProperty("stats")]
        public string StatsJSON;
        [JsonProperty("gr")]
        public string GrowthFormula;
        [JsonProperty("sip")]
        public string RangeIndicatorPrefab;
        [JsonProperty("hbs")]
        public int HealthBarSize;
    }

    public class AIUnitData
    {
        /// <summary>
        /// Builds the unit's AgentData from the model's StatsJSON at the given level.
        /// </summary>
        public AIUnitData(AIUnitModel model, string cardId, int level = 1)
        {
            this.CardID = cardId;
            this.Model = model;
            this.Level = level;
            this.Data = AgentData.CreateAgent(cardId, Level, model.StatsJSON);
        }
        /// <summary>
        /// Takes the source's values as they are, without calling AgentData.CreateAgent again.
        /// </summary>
        public AIUnitData(AIUnitData data)
        {
            this.CardID = data.CardID;
            this.Level = data.Level;
            this.Model = data.Model;
            this.Data = data.Data;
        }

        public string CardID
        {
            get;
            private set;
        }
        public int Level
        {
            get;
            private set;
        }
        public AIUnitModel Model
        {
            get;
            private set;
        }
        public AgentData Data
        {
            get;
            private set;
        }
    }


    /// <summary>
    /// Contains all the information for a card when it is mixed with its level
    /// </summary>
    public class AICardData
    {
        /// <summary>
        /// Filled on the first GetAgentDatas call and reused afterwards.
        /// </summary>
        List<AgentData> _agentDatas;

        /// <summary>
        /// With a null model the constructor returns at once, leaving Model, Units, Level and
        /// Quantity at their defaults.
        /// </summary>
        public AICardData(AICardModel model, int level = 1, int quantity = 0)
        {
            if (model == null)
            {
                return;
            }

            this.Model = model;           
            this.Level = level;
            this.Quantity = quantity;

            this.Units = new List<AIUnitData>();
            // Each unit name expands to SummonCount copies at Level plus LevelOffset. For example,
            // Unit ["a","b"] with SummonCount [3], LevelOffset [1] and level 2 gives three "a" at
            // level 3 and one "b" at level 2.
            for (int i = 0; i < model.Unit.Count; ++i)
            {
                string unit = model.Unit[i];
                int count = 1;
                int unitLevel = this.Level;
                if (i < model.SummonCount.Count)
                {
                    count = model.SummonCount[i];
                }
                if (i < model.LevelOffset.Count)
                {
                    unitLevel = this.Level + model.LevelOffset [i];
                }

                for (int j = 0; j < count; ++j)
                {
                    // The unit model is looked up once per copy, and each copy creates its own
                    // AIUnitData and AgentData.
                    var unitModel = AISystem.Instance.GameDataProvider.GetUnitModel(unit);
                    this.Units.Add(new AIUnitData(unitModel, this.Model.ID, unitLevel));
                }
            }
        }

        public int Level
        {
            get;
            private set;
        }
        public int Quantity
        {
            get;
            private set;
        }
        public AICardModel Model
        {
            get;
            private set;
        }
        public List<AIUnitData> Units
        {
            get;
            private set;
        }
        /// <summary>
        /// The list is built once from Units. AIBot reads element 0 to check which move types a
        /// card can hit.
        /// </summary>
        public List<AgentData> GetAgentDatas()
        {
            if (_agentDatas == null)
            {
                _agentDatas = new List<AgentData>();
                for (int i = 0; i < this.Units.Count; ++i)
                {
                    _agentDatas.Add(this.Units[i].Data);
                }
            }
            return _agentDatas;
        }
    }
}
