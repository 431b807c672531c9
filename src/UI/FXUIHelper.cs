using UnityEngine;
using System.Collections.Generic;

using BELNEZA.Keystone.UI;

using BELNEZA.Client.Gamedata;
using BELNEZA.Client;

namespace UI
{
	/// <summary>
	/// For now every consumable type falls to the default branch and only logs.
	/// </summary>
	public class FXUIHelper
	{
		public static void PlayTopBarFlyFX(List<IConsumable> consumables)
		{
			// consumables can be null if the packet has xp but only xp is sent down
			if(consumables == null)
			{
				return;
			}
			
			for(int i = 0; i < consumables.Count; ++i)
			{
				BELNEZA.Client.Consumables.Types consumableType = consumables[i].ConsumableType();
				// move special cases to their own branches
				switch(consumableType)
				{
					default:
						Debug.Log ("Unhandled fly fx consumable type: " + consumableType);
						break;
				}

			}
		}
	}
}
