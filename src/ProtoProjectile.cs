/*
 * Moves this object in a straight line from a start to an end point over a set time. It then stops
 * its start and idle effects, shows the death effect and destroys itself after DeathTime seconds.
 * Init must be called before anything happens, and later calls to it are ignored.
 */
using UnityEngine;
using System.Collections;
using System;

public class ProtoProjectile : MonoBehaviour 
{
	public GameObject StartFX;
	public GameObject IdleFX;
	public GameObject DeathFX;

	public float DeathTime;

	private Vector3 _start;
	private Vector3 _end;

	private float _lifetime;
	private float _timer;
	private bool _initialized;
	private bool _dead;

	private event Action _onComplete;

	public void Init(Vector3 s, Vector3 e, float t, Action onComplete = null)
	{
		if(_initialized)
			return;
		_initialized = true;

		_start = s;
		_end = e;
		_lifetime = t;
		_onComplete += onComplete;

		StartFX.SetActive(true);
		IdleFX.SetActive(true);
	}

	public void Update()
	{
		if(!_initialized)
			return;

		bool isComplete = false;
		// The timer is clamped so the last frame lands exactly on _end. Because _timer grows after
		// positioning, the first frame sits at _start.
		if(_timer > _lifetime)
		{
			isComplete = true;
			_timer = _lifetime;
		}

		transform.position = Vector3.Lerp(_start, _end, _timer / _lifetime);

		// _dead makes the death routine and onComplete run only once, while Update keeps holding
		// the object at _end until it is destroyed.
		if(isComplete && !_dead)
		{
			_dead = true;
			StartCoroutine(DeathRoutine());

			if(_onComplete != null)
				_onComplete();
		}
		_timer += Time.deltaTime;
	}

	private IEnumerator DeathRoutine()
	{
		DeactivateParticles(IdleFX);
		DeactivateParticles(StartFX);
		DeathFX.SetActive(true);

		yield return new WaitForSeconds(DeathTime);
		Destroy(gameObject);
	}

	/// <summary>
	/// Stop halts new emission, so particles already emitted can play out.
	/// </summary>
	private void DeactivateParticles(GameObject obj)
	{
		ParticleSystem[] particleSystemArray = obj.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem item in particleSystemArray)
		{
			item.Stop();
		}
	}
}
