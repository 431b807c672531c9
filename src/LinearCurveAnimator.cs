/*
 * Drives an object each frame from startPosition to endPosition and from startRotation to
 * endRotation, shaping progress with an animation curve. Translation and rotation keep separate
 * timers and durations but share one loop mode, which clamps, wraps or reverses each timer at the
 * ends of the 0..1 range. Position is set in world space while rotation is set locally.
 */
using UnityEngine;

public class LinearCurveAnimator : MonoBehaviour {

	[SerializeField]
	public LoopMode loopMode;
	
	[SerializeField]
	public Vector3 startPosition = Vector3.zero;

	[SerializeField]
	public Vector3 endPosition = Vector3.zero;
	
	[SerializeField]
	public AnimationCurve translationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

	[SerializeField]
	public Vector3 startRotation = Vector3.zero;

	[SerializeField]
	public Vector3 endRotation = Vector3.zero;
	
	[SerializeField]
	public AnimationCurve rotationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

	public float translation_time = 1.0f;
	private float translation_timer = 0;
	private float translation_direction = 1;

	public float rotation_time = 1.0f;
	private float rotation_timer = 0;
	private float rotation_direction = 1;

	public bool useRotation = false;
	public bool useTranslation = true;

	public enum LoopMode {
		NONE,
		LOOP,
		PINGPONG
	}

	// Use this for initialization
	void Start () {
		
		// Overwrites any inspector startPosition with the current world position, so only
		// endPosition takes effect from configuration.
		startPosition = this.gameObject.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(useTranslation == true && translationCurve.length > 0) {	
			// The curve is evaluated at translation_timer directly, while the timer grows by
			// deltaTime / translation_time per frame and is kept within the curve's 0..1 range,
			// so one pass takes translation_time seconds.
			this.transform.position = Vector3.Lerp(startPosition, endPosition, translationCurve.Evaluate( translation_timer / 1.0f )); 
			
			// The timer advances after the position is applied, so each frame shows the previous
			// frame's progress; with translation_time 2 and deltaTime 0.5 it grows by 0.25 per
			// frame.
			translation_timer += (Time.deltaTime / translation_time) * translation_direction;
			
			switch(loopMode) {
				case LoopMode.NONE:
					if( translation_timer >= 1.0f ) {
						translation_timer = 1.0f;
					} 
					break;
				case LoopMode.LOOP:
					// Wrapping to 0 snaps the object back to the start in a single frame.
					if( translation_timer >= 1.0f ) {
						translation_timer = 0.0f;
					}
					break;
				case LoopMode.PINGPONG:
					// Reversing direction makes the timer fall on later frames until it reaches 0
					// and turns around again.
					if( translation_timer >= 1.0f ) {
						translation_timer = 1.0f;
						translation_direction = -1.0f;
					} else if( translation_timer <= 0 ) {
						translation_timer = 0;
						translation_direction = 1.0f;
					}
					break;
			}
		}
		if(useRotation == true && rotationCurve.length > 0) {

			Quaternion startQuaternion = Quaternion.Euler(startRotation);
			Quaternion endQuaternion = Quaternion.Euler(endRotation);
			float rotationLerp = rotationCurve.Evaluate( rotation_timer / 1.0f );
			// Each Euler angle is lerped on its own rather than through quaternions, so a y going
			// from 350 to 10 sweeps 340 degrees through 180 instead of turning 20.
			this.transform.localRotation= Quaternion.Euler(new Vector3(
				Mathf.Lerp(startRotation.x, endRotation.x, rotationLerp),
				Mathf.Lerp(startRotation.y, endRotation.y, rotationLerp),
				Mathf.Lerp(startRotation.z, endRotation.z, rotationLerp)));
			
			rotation_timer += (Time.deltaTime / rotation_time) * rotation_direction;
			
			switch(loopMode) {
				case LoopMode.NONE:
					if( rotation_timer >= 1.0f ) {
						rotation_timer = 1.0f;
					} 
					break;
				case LoopMode.LOOP:
					if( rotation_timer >= 1.0f ) {
						rotation_timer = 0.0f;
					}
					break;
				case LoopMode.PINGPONG:
					if( rotation_timer >= 1.0f ) {
						rotation_timer = 1.0f;
						rotation_direction = -1.0f;
					} else if( rotation_timer <= 0 ) {
						rotation_timer = 0;
						rotation_direction = 1.0f;
					}
					break;
			}
		}
	}
}
