/*
 * Holds one generic key and value pair, which ToJSON writes as the key, a colon, then the value.
 */
namespace BELNEZA.Simulation
{
    public class AIKeyVal<T, E>
    {
        public T Key;
        public E Value;

        public AIKeyVal(T key, E val)
        {
            Key = key;
            Value = val;
        }

        public string ToJSON()
        {
            return Key + ":" + Value.ToString();
        }
    }
}
