/*
 * Plays a group of particle systems and switches the object off once the longest one has finished.
 * Init must run first: it collects the systems and computes the lifetime that Activate uses to
 * start a timed Deactivate. A looping root system disables the timer and leaves deactivation to
 * the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleControl : MonoBehaviour
{
    float _lifetime = 0;
    List<ParticleSystem> _systems = new List<ParticleSystem>();

    public bool Active { get; private set; }

    public void Init()
    {
        ParticleSystem p = GetComponent<ParticleSystem>();
        _systems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
        if (p != null)
        {
            _systems.Add(p);
        }

        if (p != null && p.loop)
        {
            // A negative lifetime fails the check in Activate, so no timer starts.
            _lifetime = -1;
            return;
        }

        foreach (ParticleSystem system in _systems)
        {
            // Lifetime is the longest duration plus particle lifetime: durations 2 and 1 with
            // lifetimes 1.5 and 3 give max(3.5, 4) = 4 seconds.
            if (system.duration + system.startLifetime > _lifetime)
            {
                _lifetime = system.duration + system.startLifetime;
            }
        }
    }

    public void Activate()
    {
        Active = true;
        gameObject.SetActive(true);

        foreach (ParticleSystem system in _systems)
        {
            if (system == null) continue;

            system.Play();
        }

        if (_lifetime > 0)
            StartCoroutine(LifetimeRoutine());
    }

    public void Deactivate()
    {
        Active = false;
        foreach (ParticleSystem system in _systems)
        {
            if (system == null) continue;

            system.Clear();
        }

        gameObject.SetActive(false);
        StopAllCoroutines();
    }

    IEnumerator LifetimeRoutine()
    {
        float t = 0f;
        while (t < _lifetime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        Deactivate();
    }
}
