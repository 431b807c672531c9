/*
 * Base MonoBehaviour that registers itself with ClientManager on Awake and unregisters on destroy.
 * It stores each connection state that ClientManager pushes through OnSubSystemState and forwards
 * it to the overridable OnConnectionStateChange.
 */
using UnityEngine;

namespace BELNEZA.Client
{
	/// <summary>
	/// All new client UI code should extend this to be able to receive any state change
	/// </summary>
	public class ClientListener : MonoBehaviour
	{
		private ConnectionState subSystemState;

		public ConnectionState SubSystemState
		{
			get
			{
				return this.subSystemState;
			}
		}

		public virtual void OnConnectionStateChange(ConnectionState state)
		{
		}

		public void OnSubSystemState(ConnectionState c)
		{
			this.subSystemState = c;

			switch (this.subSystemState)
			{
				case ConnectionState.CONNECTED:
					break;
				case ConnectionState.DISCONNECTED:
					break;
				case ConnectionState.CONNECTING:
					break;
				default:
				break;
			}

			OnConnectionStateChange(this.subSystemState);
		}

		public virtual void OnFatalError(string msg)
		{
		}

		public virtual void OnError(int code, string msg)
		{
		}

		/// <summary>
		/// Subclasses that override Awake must call the base version, or they are never registered
		/// and receive no state changes.
		/// </summary>
		public virtual void Awake()
		{
			// Keeps the listener alive across scene loads, so its registration with ClientManager
			// stays valid.
			DontDestroyOnLoad(this);
			ClientManager.Instance.RegisterSubsystem(this);
		}

		private void OnDestroy()
		{
			// Unregistering is skipped when there is no ClientManager instance.
			if (ClientManager.Instance != null)
			{
				ClientManager.Instance.UnRegisterSubsystem(this);
			}
		}
	}
}
