/*
 * For each troop card with AvailableDate 0, plays a fresh simulation in which both teams get three
 * towers and, at tick 100, two placements of that card, then compares the two teams' agent
 * registers before each tick. OnAIEvent collects each spawned agent's registers into a per-team
 * list sorted by AgentIndex, and TestMatches compares the first five pairs through
 * CompareRegisters. The first difference ends the whole coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Simulation;
using System;
using static BELNEZA.Simulation.AISystem;
using Newtonsoft.Json;


public class HailMatchTester : IAIEventListener
{
    private IGameDataProvider _GamedataProvider;



    private AISystem aiSys;    

    /// <summary>
    /// Register sets of spawned agents per team, sorted by AgentIndex so the k-th entries of both
    /// lists are compared as a pair; cleared for each card.
    /// </summary>
    List<AIRegisters> team0Regs = new List<AIRegisters>();
    List<AIRegisters> team1Regs = new List<AIRegisters>();

    public HailMatchTester()
    {   
    }

    public void BeginMatchTests(MonoBehaviour mono)
    {
        _GamedataProvider = new AISystemClientGameDataProvider();

        mono.StartCoroutine(TestMatches());
    }

    /// <summary>
    /// Snaps the given cell to the grid, maps the team to its slot and hands the card's agents to
    /// the factory along with the system instance.
    /// </summary>
    void CreateAgent(int team, int x, int y, CardModel cardModel, CardData cardData)
    {
        BELNEZA.Simulation.IntVector2 origin = new BELNEZA.Simulation.IntVector2(x, y);
        BELNEZA.Simulation.IntVector2 snapOrigin = BELNEZA.Simulation.AIWorld.SnapToGrid(origin);

        int slot = AISystem.TeamToSlot(team);

		// Tick is TotalTicks + 1, so agents created at tick 100 are scheduled for tick 101;
		// layouts are built at the snapped origin for the team's slot.
		AIAgentFactory.Config config = new AIAgentFactory.Config (){
			Tick = AISystem.Instance.TotalTicks + 1,
			Slot = slot,
			AgentDatas = cardData.GetAgentDatas (),
			Origin = snapOrigin,
			Layouts = AISystem.Instance.GetLayout (cardModel.Layout, snapOrigin.X, snapOrigin.Y, slot),
			ShowTimer = false,
			Spawned = false,
			SpawnInterval = cardModel.SpawnInterval,
			ActInterval = cardModel.ActInterval
		};
		AIAgentFactory.CreateAgentsAndCommand (config, AISystem.Instance);
    }

    IEnumerator TestMatches()
    {
        List<CardModel> cardModels = BELNEZA.Client.GamedataManager.Instance.Gamedata.Cards.Items;

        CardModel cardModel = null;
        CardData cardData = null;


        for (int i = 0; i < cardModels.Count; ++i)
        {
            // Only troop cards with AvailableDate 0 are tested, each in its own fresh system.
            if(cardModels[i].CardType == GameplayCommon.CardTypes.TROOP &&
                cardModels[i].AvailableDate == 0)
            {
                cardModel = cardModels[i];
                cardData = new CardData(cardModel, 1);

                aiSys = new AISystem(_GamedataProvider, false, false);

                aiSys.LocalPriority = 0;
                AIEventManager.Instance.RegisterForAllEvents(this);

                team0Regs.Clear();
                team1Regs.Clear();

                List<string> ids = new List<string> { "card_tower_king", "card_tower_arena", "card_tower_arena" };
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(0, ids[0], 1, 4, aiSys));
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(0, ids[1], 1, 2, aiSys));
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(0, ids[2], 1, 1, aiSys));
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(1, ids[0], 1, 4, aiSys));
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(1, ids[1], 1, 2, aiSys));
                aiSys.AddAISystemCommand(new CreateTowerAISystemCommand(1, ids[2], 1, 1, aiSys));

                int stage = 0;
                while (!aiSys.MatchOver)
                {
                    // TotalTicks > 0 keeps tick 0 from counting as a multiple of 100; the first
                    // multiple, 100, creates the four placements, and stage 1 turns later
                    // multiples (200, 300) into a yield only.
                    if (aiSys.TotalTicks > 0 && aiSys.TotalTicks%100 == 0)
                    {
                        if (stage == 0)
                        {
                            CreateAgent(0, 3, 12, cardModel, cardData);
                            CreateAgent(1, 14, 19, cardModel, cardData);
                            CreateAgent(0, 14, 12, cardModel, cardData);
                            CreateAgent(1, 3, 19, cardModel, cardData);

                            stage = 1;
                        }

                        yield return null;
                    }

                    bool dsync = false;
                    // Comparison starts once team 0 has at least five spawned agents and covers
                    // indexes 0 through 4.
                    if (team0Regs.Count > 4)
                    {
                        for (int k = 0; k < 5; ++k)
                        {
                            if (!CompareRegisters(team0Regs[k], team1Regs[k]))
                            {
                                dsync = true;
                            }
                        }
                    }

                    if (dsync)
                    {
                        // Ends TestMatches itself, so no later card is tested.
                        yield break;
                    }

					aiSys.Tick ();
                }

                AIEventManager.Instance.UnRegisterForAllEvents(this);
            }
        }
    }

    /// <summary>
    /// Fixed field order, so the lists for two register sets line up index by index.
    /// </summary>
    List<string> GetRegStr(AIRegisters reg)
    {
		return new List<string> { reg.DataID, reg.NPosX.ToString(), reg.NPosY.ToString(), reg.NMoveX.ToString(), reg.NMoveY.ToString(), reg.NTargetPosX.ToString(), reg.NTargetPosY.ToString(), reg.TargetDataID, reg.ClosestDataID, reg.ClosestDistance.ToString(), reg.Health.ToString(), reg.RegisteredHealth.ToString(), reg.CommandLog.ToString() };
    }

    /// <summary>
    /// The flag named different is set when a field differs, so the negated result is true only when
    /// every field string matches.
    /// </summary>
    bool CompareRegisters(AIRegisters sreg, AIRegisters treg)
    {
        List<string> lNReg = GetRegStr(sreg);
        List<string> cNReg = GetRegStr(treg);

        bool different = false;
        for (int i=0; i< lNReg.Count ; ++i)
        {
            // Ordinal string comparison; Health "100" against "90", for instance, stops the loop
            // and yields false.
            if(lNReg[i] != cNReg[i])
            {
                different = true;
                break;
            }
        }

        return !different;
    }

    /// <summary>
    /// SPAWN routes the agent's registers by SlotToTeam, team 0 into team0Regs and any other team
    /// into team1Regs, and re-sorts after each add so spawn order doesn't affect pairing.
    /// </summary>
    public void OnAIEvent(AIEvent e)
    {
        if (e == null)
            return;

        switch (e.EventType)
        {
            case AIEvent.AIEventTypes.SPAWN:
                if(AISystem.SlotToTeam(e.Agent.Registers.Slot) == 0)
                {
                    team0Regs.Add(e.Agent.Registers);
                    team0Regs.Sort((x, y) => x.AgentIndex.CompareTo(y.AgentIndex));
                }
                else
                {
                    team1Regs.Add(e.Agent.Registers);
                    team1Regs.Sort((x, y) => x.AgentIndex.CompareTo(y.AgentIndex));
                }
                break;

            case AIEvent.AIEventTypes.DEATH:
                break;
        }
    }
}
