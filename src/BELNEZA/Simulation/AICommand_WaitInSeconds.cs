namespace BELNEZA.Simulation {
    [AICommands("WAIT", StatTypes.NONE)]
    public class AICommand_WaitInSeconds : AICommandBase {

        private int _i;

        /// <summary>
        /// Rounds milliseconds to the nearest tick, with halves rounding up. For example, 250 ms at
        /// 100 ms per tick gives 2 with remainder 50, which rounds up to 3.
        /// </summary>
        public AICommand_WaitInSeconds(int i, int msPerTick = AISystem.MILISECONDS_PER_TICK) {
            int rem = i % msPerTick; //note: System.MsPerTick can't be included in static variables, because the system's aren't initilized
            _i = (i/msPerTick) + (rem < (msPerTick / 2) ? 0 : 1);
            Name = "WAIT - " + _i;
        }

        #region Overrides

        public override AIRegisters Execute(AIRegisters reg) {
            reg.AddInterrupt (_i);
            return reg;

        }

        #endregion
    }
}
