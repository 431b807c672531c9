/*
 * Start point data that FXUIDestinationController copies when a flight begins.
 */
using UnityEngine;

namespace UI
{
	public class FXUIOriginController : MonoBehaviour
	{

		public AnimationCurve AnimCurve;
		public bool UICanvas = true;
		public float Duration = 1.0f;

	}
}
