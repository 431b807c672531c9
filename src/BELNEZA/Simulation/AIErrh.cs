namespace BELNEZA.Simulation
{
    /// <summary>
    /// Result register values of the compare and check commands: Err (0) is false or failed, Scs
    /// (1) is true or succeeded, so GOTO_Z jumps on Err and GOTONZ on Scs.
    /// </summary>
    public static class AIErrh
    {
        public const int Err = 0;
        public const int Scs = 1;
    }
}
