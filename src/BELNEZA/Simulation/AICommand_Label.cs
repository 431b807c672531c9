/*
 * Marks a position in a command program; executing it changes no register, so control simply
 * continues.
 */
using UnityEngine;

namespace BELNEZA.Simulation{
    [AICommands("LABL")]
    public class AICommand_Label : AICommandBase{

        public AICommand_Label()
        {
            Name = "LABL";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            return reg;
        }
    }
}
