/*
 * Asks the simulation system to add energy for the agent's slot, then raises a MANA_GENERATION
 * event carrying the value 1.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GAIN_ENERGY")]
    public class AICommand_GainEnergy : AICommandBase
    {

        public AICommand_GainEnergy()
        {
            Name = "GAIN_ENERGY";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            AISystem.Instance.GainEnergy(reg.Slot);
            reg.SendEvent(AIEvent.AIEventTypes.MANA_GENERATION, 1);
            return reg;
        }
    }
}
