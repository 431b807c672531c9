namespace BELNEZA.Simulation
{
    /// <summary>
    /// Agent move types (AgentData.MoveType): 0 building, 1 ground, 2 air, 3 spell. A round guard
    /// stands still like a building.
    /// </summary>
    public enum AIAgentMoveTypes
    {
        ROUND_GUARD = 0
    }
}
