/*
 * Animates one burst of particles spreading from this object toward a target area while turning to
 * follow a projectile transform. Initialize emits the burst, gives each particle random start and
 * end offsets, a shake flag and a heading, and registers UpdateTicks with HailTickManager. Each
 * tick then lerps particles between their offsets around the object's position and rotates them.
 * After totalTime, particles flagged to shake get a fading vertical sine wobble. OnDestroy
 * unregisters the callback, and ticks do nothing until Initialize has run.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
[ExecuteInEditMode]
public class FXHailParticleSplash : MonoBehaviour{	
	[HideInInspector]
	public float totalTime;
	
	public bool canShake = true;
	public float shakeAmplitude = 4;
	public float shakeFrequency = 50;
	public float shakeTotalTime = 1;
	public float shakeTimeInterval = 1/30f;
	/// <summary>
	/// This value is compared with Random.Range(0, 100), so 50 flags about half of the particles.
	/// </summary>
	public int shakeProbability = 50; // in percentage
	public Vector3 rotationSpeed = Vector3.zero;
	
	public float startRadius = 0;
	[HideInInspector]
	public Vector3 targetPosition = Vector3.zero;
	[HideInInspector]
	public float finalRadius = 2;
	public float DebugTargetRadius = 2f;
	public bool overrideFinalRadius;
	public float finalRadiusOverride = 1;
	
	private ParticleSystem ps;
	private ParticleSystem.Particle[] p;
	private Vector3[] finalRadiusPosition;
	private Vector3[] startRadiusPosition;
	private bool[] canShakeArray;
	private Vector3[] arrowDirection;
	private Vector3[] arrowVariance;
	private Vector3 srcPosition = Vector3.zero;
	private Vector3 initialUpVelocity = Vector3.zero;
	
	[HideInInspector]
	public Transform projectileTransform = null;
	private float currentTime = 0;
	private bool initialized = false;
	private float shakeTime = 0;

	private Vector3 CalculatePosition(float t, Vector3 finalPos)
	{
		if (t >= totalTime )
		{
			t = totalTime;
		}
		Vector3 posInLerp = Vector3.Lerp(srcPosition, finalPos, t/totalTime);
		Vector3 posInPhysics = posInLerp - (initialUpVelocity*t - (0.5f * new Vector3(0, -9.8f, 0) *(t*t)));
		return posInPhysics;
	}

	public void Initialize(Transform trans , Vector3 target, float total,float r)
	{
		projectileTransform = trans;
		// Detaching the object from its parent stops later movement of the former parent from
		// carrying the particles along.
		transform.SetParent(null); // Set particle system parent to world
		ps = gameObject.GetComponent<ParticleSystem>();
		currentTime = 0;
		// Every per-particle array is sized to maxParticles, so the indices returned by
		// GetParticles stay in range.
		p = new ParticleSystem.Particle[ps.main.maxParticles];
		finalRadiusPosition = new Vector3[ps.main.maxParticles];
		startRadiusPosition = new Vector3[ps.main.maxParticles];
		canShakeArray = new bool[ps.main.maxParticles];
		arrowDirection = new Vector3[ps.main.maxParticles];
		srcPosition = gameObject.transform.position; srcPosition.y = 0;
		targetPosition = target;
		totalTime = total;
		finalRadius = r;
		if (overrideFinalRadius)
		{
			finalRadius = finalRadiusOverride;
		}
		// A duration of zero or less is replaced with 0.1 so that currentTime/totalTime never
		// divides by zero.
		if (totalTime <= Mathf.Epsilon)
		{
			totalTime = 0.1f;
		}
		initialUpVelocity = new Vector3(0,-9.8f*(totalTime/2),0);
		ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];
		// Only the first burst is read, and its maxCount sets how many particles are emitted at
		// once.
		ps.emission.GetBursts(bursts);
		ps.Emit((int)bursts[0].maxCount);
		int numParticlesAlive = ps.GetParticles(p);
		for (int i = 0; i < numParticlesAlive; i++)
		{
			p[i].position =  srcPosition;
			//final radius variance and startradius variance
			Vector2 radius = Random.insideUnitCircle * finalRadius;
			finalRadiusPosition[i] = new Vector3(radius.x, 0, radius.y);
			Vector2 start = Random.insideUnitCircle * startRadius;
			startRadiusPosition[i] = new Vector3(start.x , 0 , start.y);
			//shake details
			canShakeArray[i] = (Random.Range(0f, 100f) <= shakeProbability) ? true : false;
			// rotation
			Vector3 fullVector = targetPosition + finalRadiusPosition[i] - (srcPosition + startRadiusPosition[i]); 
			// Only the yaw (euler y) of this heading is used later when the particle is rotated.
			Vector3 euler = Quaternion.LookRotation(fullVector, Vector3.up).eulerAngles;
			arrowDirection[i] = euler;
		}
		
		if (HailTickManager.Instance != null)
		{
			HailTickManager.Instance.RegisterTickUpdate(this.UpdateTicks);
		}
		initialized = true;
	}
	
	void OnDestroy()
	{
		if (HailTickManager.Instance != null)
		{
			HailTickManager.Instance.UnregisterTickUpdate(this.UpdateTicks);	
		}
	}
	
	void UpdateTicks(float dt)
	{
		if (!initialized)
		{
			return;
		}	
		
		if (ps != null)
		{
			int numParticles = ps.GetParticles(p);
			// Once totalTime is reached, currentTime stops advancing, so positions stay at the end
			// offsets and only the shake changes.
			if (currentTime >= totalTime)
			{
	 			for (int i = 0; i < numParticles; i++)
				{
					Vector3 particlePosition = gameObject.transform.position + Vector3.Lerp(startRadiusPosition[i], finalRadiusPosition[i] , currentTime/totalTime);
					p[i].position =  particlePosition;
				} 
				if (canShake)
				{
					// The shake amplitude is scaled by shakeTotalTime - shakeTime, which falls by
					// shakeTimeInterval each tick. With the defaults of 1 and 1/30, it reaches
					// zero after about 30 ticks.
					Vector3 shakeDirection = new Vector3(0,Mathf.Sin(Time.time * shakeFrequency) * shakeAmplitude * (shakeTotalTime - shakeTime),0);
					for (int i = 0; i < numParticles; i++)
					{
						if (canShakeArray[i])
						{
							// The rotation combines the projectile's pitch about its right axis
							// with the particle's yaw plus rotationSpeed.y*currentTime about its
							// up axis. This needs projectileTransform to be set.
							Quaternion lookQuat = Quaternion.AngleAxis(projectileTransform.localEulerAngles.x, projectileTransform.transform.right);
							Quaternion elevationQuat = Quaternion.AngleAxis(arrowDirection[i].y + rotationSpeed.y*currentTime, projectileTransform.transform.up);
							Quaternion finalQuat = elevationQuat * lookQuat;
							p[i].rotation3D = finalQuat.eulerAngles + shakeDirection; 			
						}
					}
					shakeTime += shakeTimeInterval;
					if (shakeTime >= shakeTotalTime)
					{
						shakeTime = shakeTotalTime;
					}
				}
			}
			else
			{
				for (int i = 0; i < numParticles; i++)
				{
					Vector3 particlePosition = gameObject.transform.position + Vector3.Lerp(startRadiusPosition[i], finalRadiusPosition[i] , currentTime/totalTime);
					p[i].position =  particlePosition;
					Quaternion lookQuat = Quaternion.AngleAxis(projectileTransform.localEulerAngles.x, projectileTransform.transform.right);
					Quaternion elevationQuat = Quaternion.AngleAxis(arrowDirection[i].y + rotationSpeed.y*currentTime, projectileTransform.transform.up);
					Quaternion finalQuat = elevationQuat * lookQuat;
					p[i].rotation3D = finalQuat.eulerAngles;
				}
				// Time advances only in this branch, while the flight is still under way.
				currentTime += dt;
			}
			ps.SetParticles(p, numParticles);	
		}
	}
}
