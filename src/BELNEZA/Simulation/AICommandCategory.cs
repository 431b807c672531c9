/*
 * Seven AI command categories numbered from COMMAND (0) to PROGRAM (6).
 */
namespace BELNEZA.Simulation
{
    public enum AICommandCategory
    {
        COMMAND,
        PARAMETER,
        STAT,
        EVENT,
        BOOL,
        REGISTER,
        PROGRAM
    }
}
