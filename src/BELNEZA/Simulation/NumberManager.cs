namespace BELNEZA.Simulation
{
    /// <summary>
    /// Named integer constants used in the simulation's percentage maths.
    /// </summary>
    public static class NumberManager
    {
        public const int OneHundred = 100;
    }
}
