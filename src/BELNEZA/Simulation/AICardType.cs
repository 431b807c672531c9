namespace BELNEZA.Simulation
{
    /// <summary>
    /// Card types as the simulation sees them; the values follow GameplayCommon.CardTypes, so BUFF
    /// is the tower type (3).
    /// </summary>
    public enum AICardType
    {
        BUFF = 3
    }
}
