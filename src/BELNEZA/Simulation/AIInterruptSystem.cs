namespace BELNEZA.Simulation
{
    /// <summary>
    /// Interrupt counts for AIRegisters.AddInterrupt.
    /// </summary>
    public static class AIInterruptSystem
    {
        /// <summary>
        /// Stops the program for the rest of this tick; it goes on next tick.
        /// </summary>
        public const int HALT = 1;
    }
}
