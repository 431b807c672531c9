/*
 * Spins this object around its local Z axis at RotateSpeed, scaled each frame by Curve sampled
 * over a time that wraps every second.
 */
using UnityEngine;

public class RotateTween : MonoBehaviour 
{
	public float RotateSpeed = 1;
	public AnimationCurve Curve;

	private float _time;

	public void Update()
	{
		float rotationRate = Time.deltaTime * RotateSpeed * (Curve.Evaluate(_time));
		transform.Rotate(new Vector3(0,0, -rotationRate));
		_time += Time.deltaTime;
		if(_time >= 1)
			_time = 0;
	}
}
