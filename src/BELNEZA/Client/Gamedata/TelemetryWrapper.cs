/*
 * Decides, by a random roll on each call, whether a telemetry event is enabled.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BELNEZA.Client.Gamedata
{
	public class TelemetryWrapper : BaseGameData<TelemetryData, string>
	{
		public bool GetEnabled(string id, string e_id = null)
		{
			List<TelemetryData> list = base.FindMultipleByPK(id);
			if (list == null)
			{
				return false;
			}
			foreach (TelemetryData item in list)
			{
				if (string.Equals(e_id, item.event_id))
				{
					// The roll runs from 0 to 1000, so frequency is per thousand: 250 passes about
					// a quarter of the time. A null e_id matches entries whose event_id is null.
					float num = UnityEngine.Random.Range(0f, 1f) * 1000f;
					if (num <= (float)item.frequency)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
