/*
 * Lets a parameterless call broadcast the configured EventString through GameEventsManager, doing
 * nothing when the string is null or empty.
 */
using BELNEZA;
using BELNEZA.Events;
using UnityEngine;

namespace UI
{
    [System.Serializable]
    public class UIAnimEventController : MonoBehaviour
    {
        [HideInInspector]
        public string EventString;

        public void TriggerEvent() {
            if( string.IsNullOrEmpty( EventString ) ) {
                return;
            }
            GameEventsManager.Instance.BroadcastMessage( EventString );
        }
    }
}
