/*
 * Gives an actor its own AudioEmitter, created under the audio manager's instance root in Awake,
 * which plays the AudioEvent taken from the assigned object and is destroyed along with the actor.
 */
using UnityEngine;

[System.Serializable]
public class ActorAudioController : MonoBehaviour
{
	public GameObject audioEvent;

	private AudioEvent ev;

	private AudioEmitter emitter;
	
	public void Awake()
	{
		if ( audioEvent != null )
		{
			ev = audioEvent.GetComponent<AudioEvent>();
		}

		GameObject go = new GameObject();
		if ( ev != null )
		{
			go.name = ev.name;
		}
		go.transform.parent = AudioManager.Instance.instanceRoot.transform;
		emitter = go.AddComponent<AudioEmitter>();
	}
	
	private void OnDestroy()
	{
		if ( emitter != null )
		{
			Destroy(emitter.gameObject);
		}
		
		emitter = null;
		
		ev = null;
		
		audioEvent = null;
	}

	public void PlayAudioEvent()
	{
		if ( ev != null )
		{
			emitter.Play(ev);
		}
	}
}
