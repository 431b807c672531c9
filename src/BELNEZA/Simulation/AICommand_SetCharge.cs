/*
 * Writes the constructor's value to Charge and raises CHARGE_START only when that value is 1.
 * Other values, including 0, change Charge without any event.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SET_CHARGE", AICommandCategory.BOOL)]
    public class AICommand_SetCharge : AICommandBase
    {
        private int _i;
        public AICommand_SetCharge(int i)
        {

            _i = i;
            Name = "SET_CHARGE - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Charge = _i;
            if(reg.Charge == 1)
            {
                reg.SendEvent(AIEvent.AIEventTypes.CHARGE_START, null);
            }
            return reg;
        }
    }
}
