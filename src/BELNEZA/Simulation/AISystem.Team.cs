namespace BELNEZA.Simulation
{
    public partial class AISystem
    {
        /// <summary>
        /// Team indices as SlotToTeam returns them: the local side (LocalPriority) is Blue.
        /// </summary>
        public enum Team
        {
            Blue = 0,
            Red = 1
        }
    }
}
