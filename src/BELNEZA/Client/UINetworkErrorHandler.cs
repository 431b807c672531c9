/*
 * Holds a Display hook for network errors whose body is empty, so calling it has no effect.
 */
namespace BELNEZA.Client
{
	using UnityEngine;
	using OZ;
	using UnityEngine.EventSystems;

	public class UINetworkErrorHandler
	{
		public UINetworkErrorHandler ()
		{
		}

		public static void Display(ResponseError error) {
		}
	}
}
