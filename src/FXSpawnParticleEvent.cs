/*
 * Restarts a track's ParticleSystem when the event starts. In the editor, it steps the system by
 * hand by the time since the last update, and on reset it stops emission and clears the
 * FXTransform.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXParticleTrack))]
public class FXSpawnParticleEvent : FXEvent
{
	private float lastTime;
	
	private bool isActive;

	private ParticleSystem ps;

	public FXSpawnParticleEvent()
	{
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			ps = parentTrack.PrefabInstance.GetComponent<ParticleSystem>();
			
			if (ps != null && !ps.isPlaying)
			{
				// In the main game, isActive blocks restarts on an FX container until ResetEvent
				// clears it; other containers restart every time.
				if (!isActive || parentTrack.parentContainer.GetType() != typeof(FX))
				{
					ps.enableEmission = true;
					ps.Stop(true);
					ps.Clear(true);
					ps.Simulate(0.001f, true);
					ps.Play(true);

					parentTrack.PrefabInstance.GetComponent<FXParticleTransform>().CheckLock();

					if (Setup.mainGame)
					{
						isActive = true;
					}
				}
			}

			lastTime = TriggerTime;
		}
	}
	
	public override void UpdateEvent (float t)
	{
		if (!Application.isPlaying && parentTrack.PrefabInstance != null)
		{
			// Time since the previous call, floored at zero so scrubbing backward never simulates
			// negative time; for example, 1.2 followed by 1.0 gives 0.
			float deltaTime = t - lastTime;
			lastTime = t;
			if (deltaTime <= 0)
				deltaTime = 0;
			
			if (ps != null)
			{
				ps.Simulate(deltaTime, true, false);
			}
		}
	}
	
	public override void ResetEvent()
	{
		Debug.Log("FXSpawnParticleEvent: Reset Event");

		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			isActive = false;
			parentTrack.PrefabInstance.GetComponent<FXTransform>().Clear();

			if (ps != null)
			{
				ps.enableEmission = false;
				ps.Stop(true);
				ps.Simulate(0.001f, true);
			}
		}
	}
}
