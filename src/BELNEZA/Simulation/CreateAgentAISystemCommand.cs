/*
 * Wraps one or more already built agents so that AISystem.CreateAgent adds them as a group when
 * the command executes. The slot and team come from the first agent's registers, and the optional
 * action ID is logged and passed through to CreateAgent.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
    public class CreateAgentAISystemCommand : BaseAISystemCommand
    {
        /// <summary>
        /// Initialized here so the parameterless constructor leaves an empty list rather than null.
        /// </summary>
        public List<AIAgent> _agents = new List<AIAgent>();

        public int team;

        public string ActionID = string.Empty;

        public CreateAgentAISystemCommand() { }

        /// <summary>
        /// Chains into the list constructor, so ActionID stays string.Empty; only the six-argument
        /// form sets it.
        /// </summary>
        public CreateAgentAISystemCommand(AIAgent agent, int tick, AISystem aiSystem) :
            this(new List<AIAgent> { agent }, tick, aiSystem, null, null)
        {

        }

        public CreateAgentAISystemCommand(List<AIAgent> agents, int tick, AISystem aiSystem) :
            this(agents, tick, aiSystem, null, null)
        {

        }

        public CreateAgentAISystemCommand(
            AIAgent agent,
            int tick,
            AISystem aiSystem,
            string actionID,
            List<AIEvent> onEnqueueEvents,
            List<AIEvent> onExecuteEvents
        ) : base(tick, agent.Registers.Slot, aiSystem, onEnqueueEvents, onExecuteEvents)
        {
            this.ActionID = actionID;
            this.team = AISystem.SlotToTeam(agent.Registers.Slot);
            this._agents.Add(agent);
        }

        /// <summary>
        /// agents[0] is read before anything else, so an empty list throws
        /// ArgumentOutOfRangeException. The whole batch is created under the first agent's team.
        /// </summary>
        public CreateAgentAISystemCommand(
            List<AIAgent> agents,
            int tick,
            AISystem aiSystem,
            List<AIEvent> onEnqueueEvents,
            List<AIEvent> onExecuteEvents
        ) : base(tick, agents[0].Registers.Slot, aiSystem, onEnqueueEvents, onExecuteEvents)
        {
            this.team = AISystem.SlotToTeam(agents[0].Registers.Slot);
            this._agents.AddRange(agents);
        }

        public override bool CanBeUserGenerated
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            AISystem.AddLambdaLog("EXECUTING CREATE AGENT COMMAND FOR ACTION ID ["+ this.ActionID + "] CURRENT TICK IS "+ AISystem.Instance.TotalTicks);
            _aiSystem.CreateAgent(this._agents, team, this.ActionID);
        }
    }
}
