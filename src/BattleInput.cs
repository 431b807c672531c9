/*
 * Each frame, turns touch or left-mouse input into down, hold and up events and forwards them to
 * registered IBattleScreenInputListener objects. Touch takes priority, and mouse state is read
 * only when no touch is active. A listener's three handlers are added together by
 * RegisterInputListener and removed together by UnregisterInputListener.
 */
using UnityEngine;

public class BattleInput : MonoBehaviour 
{

	public delegate void InputHandler(InputData i);
	public class InputData
	{
		public Vector3 ScreenPos;

		public InputData(Vector3 pos)
		{
			ScreenPos = pos;
		}
	}

	private event InputHandler OnScreenInput;
	private event InputHandler OnScreenInputUp;
	private event InputHandler OnScreenInputDown;

	private string _debugInputValue;

	public void Update()
	{
		if(Input.touchCount > 0)
		{
			InputData d = new InputData(Input.mousePosition);
			// Only the first touch decides which event fires. Moved and Stationary both count as a
			// hold, and Canceled is handled like Ended. The position still comes from
			// Input.mousePosition, not from the touch.
			switch(Input.GetTouch(0).phase)
			{
			case TouchPhase.Began:
				if(OnScreenInputDown != null)
					OnScreenInputDown.Invoke(d);
				UpdateDebugDisplay("touchDown");
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if(OnScreenInput != null)
					OnScreenInput.Invoke(d);
				UpdateDebugDisplay("touch");
				break;
			case TouchPhase.Canceled:
			case TouchPhase.Ended:
				if(OnScreenInputUp != null)
					OnScreenInputUp.Invoke(d);
				UpdateDebugDisplay("touchUp");
				break;
			}
		}
		else if(Input.GetMouseButton(0))
		{
			InputData d = new InputData(Input.mousePosition);
			// GetMouseButton is also true on the press frame, so GetMouseButtonDown is checked
			// first to send a down event instead of a hold on that frame.
			if(Input.GetMouseButtonDown(0))
			{
				if(OnScreenInputDown != null)
					OnScreenInputDown.Invoke(d);
				UpdateDebugDisplay("mouseDown0");
			}
			else
			{
				if(OnScreenInput != null)
					OnScreenInput.Invoke(d);
				UpdateDebugDisplay("mouse0");
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			// This branch is reached only on the release frame, when the button is no longer held.
			InputData d = new InputData(Input.mousePosition);
			if(OnScreenInputUp != null)
				OnScreenInputUp.Invoke(d);
			UpdateDebugDisplay("mouseUp0");
		}
		else   
			UpdateDebugDisplay(string.Empty);
	}

	private void UpdateDebugDisplay(string s)
	{
	}

	/// <summary>
	/// Each call adds the handlers again, so registering the same instance twice delivers every
	/// event to it twice.
	/// </summary>
	public void RegisterInputListener(IBattleScreenInputListener l)
	{
		OnScreenInput += l.OnScreenInput;
		OnScreenInputUp += l.OnScreenInputUp;
		OnScreenInputDown += l.OnScreenInputDown;
	}

	public void UnregisterInputListener(IBattleScreenInputListener l)
	{
		OnScreenInput -= l.OnScreenInput;
		OnScreenInputUp -= l.OnScreenInputUp;
		OnScreenInputDown -= l.OnScreenInputDown;
	}
}
