/*
 * Sets the owning agent's wait flag: true when the constructor's value is at least AIErrh.Scs,
 * false otherwise. An agent absent from the system's table gets Result AIErrh.Err and no change.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SETWAIT", AICommandCategory.BOOL)]
    public class AICommand_SetWait : AICommandBase
    {
        private int _i;
        public AICommand_SetWait(int i)
        {

            _i = i;
            Name = "SETWAIT - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (!AISystem.Instance.Agents.ContainsKey(reg.AgentID))
            {
                reg.Result = AIErrh.Err;
                return reg;
            }

            AIAgent a = AISystem.Instance.Agents[reg.AgentID];
            a.SetWait(_i >= AIErrh.Scs);

            return reg;
        }
    }
}
