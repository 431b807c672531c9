// Plug-in stand-in for the Tune attribution SDK (TuneSDK): measures nothing.
namespace TuneSDK
{
    public class TuneEvent
    {
        readonly string m_name;

        public TuneEvent(string name)
        {
            m_name = name;
        }

        public int? level;
        public double? revenue;
        public string currencyCode;
    }

    public static class Tune
    {
        public static void Init(string advertiserId, string conversionKey)
        {
        }

        public static void MeasureSession()
        {
        }

        public static void MeasureEvent(string eventName)
        {
        }

        public static void MeasureEvent(TuneEvent tuneEvent)
        {
        }
    }
}
