using UnityEngine;

namespace ProFlares
{
	public class CopyRotationValue : MonoBehaviour
	{
		public Transform target;
		Transform thisTrans;

		void Start ()
		{
			thisTrans = transform;
			if (target == null) {
				enabled = false;
			}
		}
		
		void LateUpdate ()
		{
			// Copies the target's world rotation into this object's local rotation, once per frame
			// after Update; Start disables this component when no target is set.
			thisTrans.localRotation = target.rotation;
		}
	}
}
