/*
 * Runs a command list built from a set of registers. Load replaces the list with
 * AIProgramHelper.BuildCommandList's result. Each Execute call checks readiness, freeze and stun,
 * and may stop there. It then advances the effect counters and runs commands from the saved PC.
 * Each command returns the registers that the next one uses.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace BELNEZA.Simulation
{
    public class AIProgram
    {
        List<AICommandBase> _Program = new List<AICommandBase>();
        StringBuilder commandLogSB = new StringBuilder();

        public AIProgram()
        {

        }
        public void Load(AIRegisters reg)
        {
            _Program.Clear();
            _Program.AddRange(AIProgramHelper.BuildCommandList(reg));
        }

        public void Execute(AIRegisters registers)
        {
            if (_Program == null || _Program.Count == 0)
                return;
            // Program indices 1 and 2 do nothing until Ready is set.
            if (registers.ProgramIndex == 1 || registers.ProgramIndex == 2) {
                if (!registers.Ready)
                    return;
            }
            if (registers.CountFreeze())
                return;
            if (registers.CountStun())
                return;
            registers.CountKnockback();
            registers.CountImmune();
            registers.CountSlow();
            registers.CountBoost();
            registers.CountTransform();

            int _maxIterations = 0;
            // An out-of-range PC restarts the list: with 5 commands, a PC of 5 or -3 becomes 0.
            if (registers.PC >= _Program.Count || registers.PC<0)
                registers.PC = 0;
            registers.CountInterrupt();
            registers.CommandLog = string.Empty;
            commandLogSB.Length = 0;
            // The loop stops on an interrupt, a PC of -1, the end of the list, or after 50
            // commands.
            while (registers.Interrupt == 0 && registers.PC != -1 && registers.PC < _Program.Count && _maxIterations < 50 ) // Avoid really long infinite loops in case of bad coding
            {
                commandLogSB.Append(_Program[registers.PC].ToString());
                commandLogSB.Append(",");
                // PC is incremented before the command runs, so a command that sets PC makes the
                // jump.
                registers = _Program[registers.PC++].Execute(registers);
                _maxIterations++;
            }
            registers.CommandLog = commandLogSB.ToString();
            // Subroutine drops by one per Execute call and stops at zero.
            if (registers.Subroutine > 0)
                registers.Subroutine--;

        }
    }
}
