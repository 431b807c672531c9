/*
 * Sets the AI state to the constructor's value, first raising AWAKE when the agent moves from
 * state 0 into a positive state; e.g. 0 to 2 raises it, 2 to 3 does not.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SETAISTATE", AICommandCategory.PARAMETER)]
    public class AICommand_SetAIState : AICommandBase
    {
        private int _i;
        public AICommand_SetAIState(int i)
        {
            _i = i;
            Name = "SETAISTATE " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if(reg.AIState == 0 && _i > 0)
            {
                reg.SendEvent(AIEvent.AIEventTypes.AWAKE, null);
            }
            reg.SetAIState(_i);
            return reg;
        }
    }
}
