/*
 * A scene singleton that turns button presses and performance warnings into AnalyticsEvent objects
 * and forwards them to ClientManager.SendAnalytics. Send forwards only when game data with a
 * Telemetry section is loaded. The low-FPS and low-CPU reports each go out at most once, latched
 * by FPSTriggered and CPUTriggered after a successful Send.
 */
using UnityEngine.UI;
using BELNEZA.Client;
using BELNEZA.Client.Model;
namespace BELNEZA.Telemetry
{
	/// <summary>
	/// A flat record of event type, user id and object text handed to ClientManager.SendAnalytics.
	/// </summary>
	public class AnalyticsEvent
	{
		public string eventType;
		public string e_user_id;
		public string e_object;
	}

    public class TelemetryManager : UnityEngine.MonoBehaviour
    {
        public enum TelemetryType
        {
            DISCONNECTED,
            CONNECTING,
            CONNECTED
        };

        //
        // S I N G L E T O N
        //

        static TelemetryManager _this;

        //
        // P U B L I C
        //

        public static TelemetryManager Instance { get { return _this; } }

		public bool FPSTriggered;
		public bool CPUTriggered;

        /// <summary>
        /// Each Awake overwrites the static instance, so Instance returns the most recently awoken
        /// TelemetryManager and stays null before any has awoken.
        /// </summary>
        void Awake()
        {
            _this = this;
        }

        void Start()
        {
		
        }


		/// <summary>
		/// Returns true only when GamedataManager.Instance, its Gamedata and Gamedata.Telemetry are
		/// all non-null. The report methods rely on this result to decide whether to latch.
		/// </summary>
		public bool Send(AnalyticsEvent e)
		{
			bool publish = BELNEZA.Client.GamedataManager.Instance != null
			               && BELNEZA.Client.GamedataManager.Instance.Gamedata != null
			               && BELNEZA.Client.GamedataManager.Instance.Gamedata.Telemetry != null;
			
			if (publish)
			{
				bool shouldPublish = true;
				if (shouldPublish)
				{
					ClientManager.Instance.SendAnalytics(e);
					return true;

				}
			}

			return false;
		}


		public void ButtonPressed(Button b)
		{
			if (b == null)
				return;

			// The button's label text becomes the event object, so buttons with no TextMeshProUGUI
			// child or an empty label are not reported.
			var text = b.GetComponentInChildren<TMPro.TextMeshProUGUI> ();
			if (text == null || text.text == null || text.text.Length == 0)
				return;

			AnalyticsEvent evt = new AnalyticsEvent ();
			evt.eventType = "button";
			evt.e_object = text.text;
			Send (evt);
		}

		public void ReportLowFramerate (float framerate)
		{
			// Once a report has been sent, later low-FPS calls return straight away. If Send
			// failed, the flag stays false and the next call tries again.
			if (FPSTriggered)
				return;

			AnalyticsEvent evt = new AnalyticsEvent ();
			evt.eventType = "LOW_FPS";
			evt.e_object = framerate.ToString ();

			if (RenderProfileManager.GetActiveProfile () != null) {
				// Appends the active render profile id after a comma; for example, 24.5 with
				// profile id "p2" gives "24.5,p2".
				evt.e_object += "," + RenderProfileManager.GetActiveProfile()._id;
			}
		
			if (Send (evt)) {
				FPSTriggered = true;
			}
		}

		public void ReportLowCPU (double cpuDelay)
		{
			// Same one-shot latch as ReportLowFramerate, using CPUTriggered.
			if (CPUTriggered)
				return;

			AnalyticsEvent evt = new AnalyticsEvent ();
			evt.eventType = "LOW_CPU";
			evt.e_object = cpuDelay.ToString ();
			if (Send (evt)) {
				CPUTriggered = true;
			}
		}

		public void ReportRestoreSnapshot (int tick)
		{
			AnalyticsEvent evt = new AnalyticsEvent ();
			evt.eventType = "RESTORE_SNAPSHOT";
			evt.e_object = tick.ToString();
		}
    }
}
