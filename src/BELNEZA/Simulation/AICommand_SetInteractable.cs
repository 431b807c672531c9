/*
 * Sets Interactable to true only when the constructor's value is exactly 1; 0, 2 or negative
 * values all make the agent non-interactable.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SET_INTERACT", AICommandCategory.BOOL)]
    public class AICommand_SetInteractable : AICommandBase
    {
        private int _i;
        public AICommand_SetInteractable(int i)
        {

            _i = i;
            Name = "SET_INTERACT - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Interactable = (_i == 1) ? true : false;
            return reg;
        }
    }
}
