/*
 * Reads the objective state stored for the opposing slot: slot 0 reads SlotObjective for slot 1,
 * and every other slot reads slot 0's entry.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETOBJSTATE")]
    public class AICommand_GetObjState : AICommandBase
    {

        public AICommand_GetObjState()
        {
            Name = "GETOBJSTATE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = AISystem.Instance.SlotObjective[reg.Slot == (int)AIAgent.TeamSlot.SLOT_0 ? (int)AIAgent.TeamSlot.SLOT_1 : (int)AIAgent.TeamSlot.SLOT_0];
            return reg;
        }
    }
}
