/*
 * Three connection phases numbered 0 to 2, with DISCONNECTED as the default value.
 */
using UnityEngine;
using BELNEZA.Events;

namespace BELNEZA.Client
{
	public enum ConnectionState
	{
		DISCONNECTED,
		CONNECTING,
		CONNECTED
	}
}
