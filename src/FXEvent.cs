/*
 * Base for timed events tied to a track through parentTrack. Subclasses override the empty virtual
 * hooks, and the timing fields are written under the JSON names frame, trigger and duration.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class FXEvent : ScriptableObject 
{
	public string eventId = string.Empty;
	
	[JsonProperty(PropertyName="frame")]
	public int currentframe;
	[JsonProperty(PropertyName="trigger")]
	public float TriggerTime;
	[JsonProperty(PropertyName="duration")]
	public float Duration = -1;
	
	[JsonIgnore]
	public FXTrack parentTrack;	
	
	[NonSerialized]
	[JsonIgnore]
	public bool hasPlayedEvent = false;
	
	public int Frame
	{
		get {return currentframe;}
		set 
		{
			currentframe = value;
			// Frames map to seconds at 30 per second; for example, frame 45 gives TriggerTime 1.5.
			TriggerTime = currentframe / 30f;
		}
	}
	
	public virtual void StartEvent() {}
	
	public virtual void UpdateEvent(float time) {}
	
	public virtual void ScrubEvent(float time) {}

	public virtual void EndEvent() {}
	
	public virtual void ResetEvent() {}
	
	public virtual void Initialize() {}
}
