/*
 * Wraps System.Timers.Timer to run an action repeatedly or once after a delay in milliseconds. The
 * timer is returned as IDisposable so the caller can stop it, and the action runs on a thread-pool
 * thread, not Unity's main thread.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using Hail.UI;

namespace BELNEZA.Client
{
	public static class EasyTimer
	{
		public static IDisposable SetInterval(Action method, int delayInMilliseconds)
		{
			System.Timers.Timer timer = new System.Timers.Timer(delayInMilliseconds);
			timer.Elapsed += delegate
			{
				method();
			};
			timer.Enabled = true;
			timer.Start();

			return timer;
		}

		public static IDisposable SetTimeout(Action method, int delayInMilliseconds)
		{
			System.Timers.Timer timer = new System.Timers.Timer(delayInMilliseconds);
			timer.Elapsed += delegate
			{
				method();
			};
			// With AutoReset off, Elapsed fires only once.
			timer.AutoReset = false;
			timer.Enabled = true;
			timer.Start();

			return timer;
		}
	}
}
