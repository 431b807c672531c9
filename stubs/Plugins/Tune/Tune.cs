// Plug-in stand-in for the Tune attribution SDK (TuneSDK): each measurement is a log line; nothing is sent.
namespace TuneSDK
{
    public class TuneEvent
    {
        internal readonly string m_name;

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
            UnityEngine.Debug.Log("[Tune] session");
        }

        public static void MeasureEvent(string eventName)
        {
            UnityEngine.Debug.Log("[Tune] event " + eventName);
        }

        public static void MeasureEvent(TuneEvent tuneEvent)
        {
            UnityEngine.Debug.Log("[Tune] event " + tuneEvent.m_name + (tuneEvent.revenue.HasValue ? " " + tuneEvent.revenue + " " + tuneEvent.currencyCode : ""));
        }
    }
}
