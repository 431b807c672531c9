/*
 * Copies the Charge register into Result, so later comparison or branch commands can test the
 * charge state.
 */
using UnityEngine;

namespace BELNEZA.Simulation{
    [AICommands("GET_CHARGE")]
    public class AICommand_GetChargeState : AICommandBase
    {
        public AICommand_GetChargeState()
        {
            Name = "GET_CHARGE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = reg.Charge;
            return reg;
        }
    }
}
