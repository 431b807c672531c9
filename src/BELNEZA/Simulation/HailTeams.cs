namespace BELNEZA.Simulation
{
    /// <summary>
    /// Team indices as AISystem.SlotToTeam returns them: the local player's team is 0.
    /// </summary>
    public static class HailTeams
    {
        public const int OPPONENT_TEAM = 1;
    }
}
