/*
 * Switches the agent's current target, not the agent itself, to the program state given at
 * construction. It then resets the target's program counter to zero and halts it. The running
 * agent's Result is always FAIL, and nothing happens when the target ID is not registered.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CHANGETARGPROG", AICommandCategory.PROGRAM)]
    public class AICommand_ChangeTargProg : AICommandBase
    {
        public int _i;

        public AICommand_ChangeTargProg(int i)
        {
            _i = i;
            Name = "CHANGEPROG _ " + ((AIAgent.ProgramStates)_i).ToString();
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = AIAgent.FAIL;
            if (!AISystem.Instance.Agents.ContainsKey(reg.TargetID)) return reg;

            AIAgent belnezaAgent = AISystem.Instance.Agents[reg.TargetID];

            belnezaAgent.ChangeProgram((AIAgent.ProgramStates)_i);
            belnezaAgent.Registers.PC = 0;
            belnezaAgent.Registers.AddInterrupt(AIInterruptSystem.HALT);// this is for if building timer expires while charging notequal 
            return reg;
        }
    }
}
