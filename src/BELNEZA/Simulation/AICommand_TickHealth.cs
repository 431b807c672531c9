/*
 * Deals periodic damage to the agent running it, at most once every 30 simulation ticks, by
 * queuing a damage command with AISystem.
 */
using UnityEngine;

namespace BELNEZA.Simulation {
    [AICommands("TICK_HP", AICommandCategory.STAT)]
    public class AICommand_TickHealth : AICommandBase {

        private int _lifeTime;

        private int _frame = -1;

        public AICommand_TickHealth(int i) {
            // The argument is divided by 1000, so 5000 gives a life time of 5 and each pulse deals
            // a fifth of the agent's Data.Health.
            _lifeTime = i/1000;
            Name = "TICK_HP " + _lifeTime;
        }

        public override AIRegisters Execute(AIRegisters reg) {

            // The first run only records the starting tick; the first damage comes 30 ticks later.
            if (_frame == -1) {
                _frame = AISystem.Instance.TotalTicks;
                return reg;
            }

            if (AISystem.Instance.TotalTicks >= _frame + 30) {

                _frame = AISystem.Instance.TotalTicks;
                AIAgent agent = reg.GetAIAgent ();
                if (agent == null) {
                    return reg;
                }
                int dmg = agent.Registers.Data.Health / _lifeTime;
                AIRegisters clone = AIRegisters.Clone (reg);

                // Damage is queued as a command stamped with the current tick rather than applied
                // directly.
                DamageAISystemCommand c = new DamageAISystemCommand(new AIDamageOrder (clone, reg, 0, 0, true, dmg), AISystem.Instance.TotalTicks, AISystem.Instance, null, null);
                AISystem.Instance.AddAISystemCommand (c);

            }
            return reg;
        }


    }

}
