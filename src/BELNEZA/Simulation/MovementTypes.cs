namespace BELNEZA.Simulation
{
    /// <summary>
    /// AgentData.MoveType values for agents that may target themselves: a spell (3) always acts
    /// on its own place; a building (0) does when its attack starts on itself.
    /// </summary>
    public static class MovementTypes
    {
        public const int TARGET = 0;
        public const int TARGET_ORIGIN = 3;
    }
}
