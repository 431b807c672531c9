/*
 * Keeps timed debug shapes for gizmo drawing. The static DrawSphere queues a sphere through the
 * Instance set in Awake; each Update advances every shape's timer and drops expired ones, and
 * OnDrawGizmos draws what remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class HailDebugManager : MonoBehaviour
{
	public static HailDebugManager Instance { get; private set; }

	/// <summary>
	/// Next dictionary key; it rises by one per add, so keys do not repeat.
	/// </summary>
	private int _debugAdds;
	private Dictionary<int, DebugBase> _debugs = new Dictionary<int, DebugBase>();

	public void Awake()
	{
		Instance = this;
	}

	public void Update()
	{
		// Expired keys are collected and removed after the loop, because removing from a
		// Dictionary while enumerating its Keys throws.
		List<int> removal = new List<int>();

		foreach(int i in this._debugs.Keys)
		{
			this._debugs[i].Update();
			if (this._debugs[i].Expired)
			{
				removal.Add(i);
			}
		}

		for (int i = 0; i < removal.Count; i++)
		{
			this._debugs.Remove(removal[i]);
		} 
	}

	public void OnDrawGizmos()
	{
		foreach (int i in this._debugs.Keys)
		{
			this._debugs[i].OnDrawGizmos();
		}
	}

	protected void AddDebug(DebugBase b)
	{
		this._debugs.Add(this._debugAdds, b);
		this._debugAdds++;
	}



	public static void DrawSphere(Vector3 position, float radius, Color c, float duration)
	{
		// Calls made before any instance has run Awake are dropped.
		if(HailDebugManager.Instance == null)
		{
			return;
		}

		Sphere s = new Sphere(radius, position, c, duration);
		HailDebugManager.Instance.AddDebug(s);
	}





	public class DebugBase
	{
		public bool Expired = false;
		private float _startTime;
		private float _lifetime;
		private float _timer;

		public DebugBase(float lifetime)
		{
			this._startTime = Time.time;
			this._lifetime = lifetime;
		}

		public void Update()
		{
			// The check runs before the increment. With lifetime 1 and 0.5 s frames, the timer
			// reads 0.5 and then 1.0, and the third Update marks it expired; a lifetime of 0
			// expires on the first Update.
			if (this._timer >= this._lifetime)
			{
				this.Expired = true;
				return;
			}
			this._timer += Time.deltaTime;
		}

		public virtual void OnDrawGizmos()
		{

		}
	}

	public class Sphere : DebugBase
	{
		public Vector3 Position;
		public float Radius;
		public Color WireColor;

		public Sphere(float r, Vector3 p, Color c, float lifetime)
			: base(lifetime)
		{
			this.WireColor = c;
			this.Radius = r;
			this.Position = p;
		}

		public override void OnDrawGizmos()
		{
			if (this.Expired)
				return;

			Gizmos.color = this.WireColor;
			Gizmos.DrawWireSphere(this.Position, this.Radius);
			// Color is reset so later gizmo drawing does not inherit this color.
			Gizmos.color = Color.white;
		}
	}

}
