/*
 * Switches the running agent to the program state given at construction, then restarts it at
 * instruction zero and halts it for this tick.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CHANGEPROG", AICommandCategory.PROGRAM)]
    public class AICommand_ChangeProg : AICommandBase
    {
        public int _i;

        public AICommand_ChangeProg(int i)
        {
            _i = i;
            Name = "CHANGEPROG - " + ((AIAgent.ProgramStates)_i).ToString();
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            // Result stays FAIL whether or not the switch happens; an agent missing from the
            // registry is left unchanged.
            reg.Result = AIAgent.FAIL;
            if (!AISystem.Instance.Agents.ContainsKey(reg.AgentID)) return reg;

            AIAgent belnezaAgent = AISystem.Instance.Agents[reg.AgentID];

            belnezaAgent.ChangeProgram((AIAgent.ProgramStates)_i);

            reg.PC = 0;
            reg.AddInterrupt(AIInterruptSystem.HALT);// this is for if building timer expires while charging notequal 
            return reg;
        }
    }
}
