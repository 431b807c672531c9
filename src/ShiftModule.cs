/*
 * Time-based tweens for transforms. While active, ShiftBase counts a timer up to Lifetime each
 * Update and exposes Progress, which runs from 0 to 1, or from 1 to 0 when Norm is -1.
 * ShiftPosition and ShiftScale lerp position or scale by Progress and then call the base
 * UpdateAction, which deactivates once the timer passes Lifetime. Deactivate restarts for Loop,
 * flips direction for PingPong, or else destroys the object if asked. ShiftRoot stores a canvas's
 * referencePixelsPerUnit as the shared scale used when ConvertToScreenSpace is set.
 */
using System;
using UnityEngine;

public class ShiftBase : MonoBehaviour
{
	public bool					PlayOnStart;
	public float				Lifetime = 1.0f;
	public bool					DestroyAtLifetimeEnd;
	public bool					ConvertToScreenSpace;

	public bool					Loop;
	public bool					PingPong;

	private bool				_initialized;
	private bool				_active;
	private float				_lifeTimer;
	private float				_startTime;
	private Vector3				_initialPosition;
	private float				_norm;
	private float				_scalar			= 1.0f;
	private int					_playCount;
	private float				_progress;
	private float				_screenScale	= 1.0f;

	public bool					Active					{ get { return _active; } }
	public float				Scalar					{ get { return _scalar; } }
	public Vector3				InitialPosition			{ get { return _initialPosition; } }
	public float				ScreenScale				{ get { return _screenScale; } }
	public float				LifeTimer				{ get { return _lifeTimer; } }
	public float				StartTime				{ get { return _startTime; } }
	public float				Norm					{ get { return _norm; } }
	public float				Progress				{ get { return _progress; } }

    /// <summary>
    /// Start() and Update() are split into Init() and UpdateAction()
    /// This allows easier inheritance
    /// </summary>
    private void Start()
	{
		Init();
	}

	private void Update()
	{
		if (_active) UpdateAction();
	}

	public virtual void Init()
	{
		_initialized		= true;
		_norm				= 1.0f;
		_initialPosition	= transform.position;
		// RootScale is read once here. It is 0 until a ShiftRoot's Start assigns it, so the order
		// in which Start runs decides which value is seen.
		_screenScale		= (ConvertToScreenSpace) ? ShiftRoot.RootScale : 1.0f;

		if (PlayOnStart) Activate();
	}

	public virtual void Activate()
	{
		if (!_initialized) Init();

		++_playCount;

		_lifeTimer		= 0f;
		_startTime		= Time.time;
		_active			= true;
	}

	public virtual void Deactivate()
	{
        _active			= false;

		if (Loop && !PingPong)
        {
            Activate();
            return;
        }
        else if (PingPong)
		{
			// Precedence groups this as (!Loop && _playCount < 2) || Loop. A non-looping ping-pong
			// reverses once: at playCount 1 it flips to Norm -1 and plays again, and at playCount
			// 2 it stops. A looping ping-pong reverses every time.
			if (!Loop && _playCount < 2 || Loop)
			{
				_norm *= -1f;
				Activate();
				return;
			}
		}

        if (DestroyAtLifetimeEnd)
		{
			// Reached only when neither Loop nor PingPong restarted the tween.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Subclasses apply Progress before calling this, so each frame's transform uses the Progress
	/// computed on the previous frame.
	/// </summary>
	public virtual void UpdateAction()
	{
		_lifeTimer	+= Time.deltaTime;
		// Example with Lifetime 2 and a timer of 0.5: going forward this gives 0.25. With Norm -1
		// it gives (2 - 0.5) / 2 = 0.75, so the reverse leg runs from 1 down to 0.
		_progress	= (Norm == 1.0f) ? LifeTimer : Lifetime - LifeTimer;
		_progress	= Mathf.Clamp01((_progress) / Lifetime);

		if (_lifeTimer > Lifetime) Deactivate();
	}
}


public class ShiftPosition : ShiftBase
{
	public Vector3	Delta;
	public bool		UseLocalPositionAsStart;

	private Vector3	_velocity;
	private Vector3	_to;
	private Vector3	_from;

	public override void Init()
	{
		// _from must be set before base.Init, because base.Init calls Activate when PlayOnStart is
		// set, and Activate computes _to from _from.
		if (UseLocalPositionAsStart) _from = transform.localPosition;
		else						 _from = transform.position;

		base.Init();
	}

	public override void Activate()
	{
		base.Activate();

		// The target is fixed at activation. For example, _from (10,0,0), Delta (100,0,0) and
		// ScreenScale 2 give _to (60,0,0). _from is taken only in Init, so every loop or ping-pong
		// leg tweens between the same two points.
		_to = _from + Delta / ((ConvertToScreenSpace) ? ScreenScale : 1f);
	}

	public override void UpdateAction()
	{
		if (!Active) return;

        if (float.IsNaN(_to.x) || float.IsNaN(_to.y) || float.IsNaN(_to.z)) return;

		// In screen space, or when _from was taken from the world position, the lerp drives the
		// world position; otherwise it drives the local position.
		if (ConvertToScreenSpace || !UseLocalPositionAsStart) transform.position	= Vector3.Lerp(_from, _to, Progress);
		else					  transform.localPosition		= Vector3.Lerp(_from, _to, Progress);

		base.UpdateAction();
	}
}

public class ShiftRoot : MonoBehaviour
{
    #region VARIABLE_RESOURCES
    public static float		RootScale;
    #endregion

    #region INITIALIZATION_METHODS
    public void Start()
    {
        Canvas c = GetComponent<Canvas>();
        if (c == null) return;

        // Stored in a static, so when there are several ShiftRoots, the last one to start sets the
        // value.
        RootScale = c.referencePixelsPerUnit;
    }
    #endregion
}


public class ShiftScale : ShiftBase
{
	public Vector3 From = Vector3.one;
	public Vector3 To = Vector3.one;

	private Vector3 _inVel;
	private Vector3 _outVel;

	public override void UpdateAction()
	{
		if (!Active) return;

		// From and To stay fixed, so a reverse ping-pong leg runs from To back to From as Progress
		// falls.
		transform.localScale	= Vector3.Lerp(From, To, Progress);

		base.UpdateAction();
	}
}
