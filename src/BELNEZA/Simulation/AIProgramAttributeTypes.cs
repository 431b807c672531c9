/*
 * AI program attribute kinds: ACTION 0, CONDITION 1 and SEQUENCE 2.
 */
namespace BELNEZA.Simulation
{
    public enum AIProgramAttributeTypes
    {
        ACTION,
        CONDITION,
        SEQUENCE
    }
}
