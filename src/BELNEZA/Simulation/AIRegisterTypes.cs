/*
 * Registers are numbered explicitly from 1 to 16, so 0 names no register and the default value of
 * this enum matches none of them.
 */
namespace BELNEZA.Simulation
{
    public enum AIRegisterTypes
    {
        r1 = 1,
        r2 = 2,
        r3 = 3,
        rTarget = 4,
        rHealth = 5,
        rX = 6,
        rY = 7,
        rCounter = 8,
        rSpeed = 9,
        Interrupt = 10,
        rMX = 11,
        rMY = 12,
        rSX = 13,
        rSY = 14,
        rID = 15,
        rTempHeath = 16
    }
}
