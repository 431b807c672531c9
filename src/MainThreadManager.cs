using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in queue order, during Update.
/// </summary>
public class MainThreadManager : MonoBehaviour
{
	private static MainThreadManager _instance;

	private readonly Queue<Action> _queue = new Queue<Action>();

	public static MainThreadManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void QueueEvent(Action action)
	{
		lock (_queue)
		{
			_queue.Enqueue(action);
		}
	}

	void Update()
	{
		// Actions queued while these run wait for the next frame.
		int count;
		lock (_queue)
		{
			count = _queue.Count;
		}
		for (int i = 0; i < count; i++)
		{
			Action action;
			lock (_queue)
			{
				action = _queue.Dequeue();
			}
			if (action != null)
			{
				action();
			}
		}
	}
}
