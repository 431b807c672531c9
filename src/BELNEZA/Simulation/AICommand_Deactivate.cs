/*
 * Takes an agent out of play. It sends the DEACTIVATE event, then clears the active, ready and
 * interactable flags, empties the target ID and zeroes the move vector.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("DEACTIVATE")]
    public class AICommand_Deactivate : AICommandBase
    {
        public AICommand_Deactivate()
        {
            Name = "DEACTIVATE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.SendEvent(AIEvent.AIEventTypes.DEACTIVATE, null);
            reg.Active = false;
            reg.Ready = false;
            reg.Interactable = false;
            reg.TargetID = string.Empty;
            reg.MoveX = 0;
            reg.MoveY = 0;
            return reg;
        }
    }
}
