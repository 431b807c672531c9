/*
 * Each physics step pushes the rigidbody toward the target with a force of force × 0.01 ×
 * distance², e.g. a force of 1 at distance 10 gives 1.
 */
using UnityEngine;

namespace ProFlares
{
	public class AddForceToTarget : MonoBehaviour
	{
		public Transform target;
		public float force;
		public ForceMode mode;

		void FixedUpdate ()
		{
			float distanceEffect = Vector3.Distance(transform.position, target.position)*0.01f;
			Vector3 forceVector = target.position - transform.position;
			GetComponent<Rigidbody>().AddForce(forceVector * (force*distanceEffect), mode);
		}
	}
}
