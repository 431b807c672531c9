namespace BELNEZA.Simulation
{
    /// <summary>
    /// Tower objective values (AIRegisters.Objective), as AISystem's LEFT_TOWER_OBJECTIVE,
    /// RIGHT_TOWER_OBJECTIVE and KING_TOWER_OBJECTIVE: north is the left arena tower.
    /// </summary>
    public enum DataMatchupObjectives
    {
        ArenaNorth = 1,
        ArenaSouth = 2,
        King = 4
    }
}
