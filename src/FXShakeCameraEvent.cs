/*
 * Finds a Shake component when this object awakes. On start, it passes that component the shake
 * count, decay, speed and amplitude.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXCameraShakeTrack))]
public class FXShakeCameraEvent : FXEvent
{ 
	public float totalShakes = 0f;
 	public float decay = 0.9f;
 	public float shakeSpeed = 10.0f;
	public Vector3 amplitude = new Vector3(1f, 1f, 0f);	
	
	private Shake currentShaker;
	
	public FXShakeCameraEvent()
	{
	}

	public void Awake()
	{
		// In the editor or without fromMenu, any Shake in the scene is used; otherwise only the
		// main camera's own Shake is used.
		if (!Application.isPlaying || !Setup.fromMenu)
		{
			currentShaker = GameObject.FindObjectOfType<Shake>();
		}
		else if (SuperCamManager.Instance != null && SuperCamManager.Instance.MainCamera != null)
		{
			currentShaker = SuperCamManager.Instance.MainCamera.GetComponent<Shake>();
		}
	}
	
	public override void StartEvent()
	{
		if (currentShaker != null)
		{
			currentShaker.ApplyShake(totalShakes, decay, shakeSpeed, amplitude);
		}
	}
}
