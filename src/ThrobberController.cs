using System;
using System.Collections.Generic;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

public class ThrobberController : MonoBehaviour
{
	public Dictionary<string, bool> ThrobberDependencies
	{
		get { return _throbberDependencies; }
	}

	public Dictionary<string, WindowController> ActiveThrobbers
	{
		get { return _activeThrobbers; }
	}

	public Dictionary<string, WindowController> ActiveInputBlockers
	{
		get { return _activeInputBlockers; }
	}

	public bool BlockingInput
	{
		get { return _activeInputBlockers.Count > 0; }
	}

	// Dictionary of who needs a throbber (string key, true for blocking input)
	private Dictionary<string, bool> _throbberDependencies = new Dictionary<string, bool>();
	// Dictionary of all open throbber windows in case they need to be updated or closed
	private Dictionary<string, WindowController> _activeThrobbers = new Dictionary<string, WindowController>();
	// Dictionary of all open input blocker windows in case they need to be updated or closed
	private Dictionary<string, WindowController> _activeInputBlockers = new Dictionary<string, WindowController>();

	public void ShowThrobber(string key = ThrobberConstants.DEFAULT_THROBBER_KEY, bool blockInput = true)
	{
		// The blocking flag is folded into the key, so the same name shown blocking and
		// non-blocking makes two separate entries. Hide must pass the same flag.
		key = key + "_" + blockInput.ToString();

		// Showing again under an existing key does nothing; waits are not counted, so one Hide
		// undoes any number of Shows.
		if (_throbberDependencies.ContainsKey(key))
			return;

		_throbberDependencies.Add(key, blockInput);

		UpdateThrobber();
		UpdateInputBlocker();
	}

	public void HideThrobber(string key = ThrobberConstants.DEFAULT_THROBBER_KEY, bool blockInput = true)
	{
		key = key + "_" + blockInput.ToString();

		if (!_throbberDependencies.ContainsKey(key))
			return;

		_throbberDependencies.Remove(key);

		UpdateThrobber();
		UpdateInputBlocker();
	}

	public void ClearDependencies()
	{
		// Windows are closed while looping, but the dictionaries are cleared only afterwards,
		// which keeps the loops from changing the collections they iterate.
		foreach (string key in _activeThrobbers.Keys)
		{
			if (_activeThrobbers[key] == null)
				continue;

			_activeThrobbers[key].Close();
		}

		foreach (string key in _activeInputBlockers.Keys)
		{
			if (_activeInputBlockers[key] == null)
				continue;

			_activeInputBlockers[key].Close();
		}

		_activeThrobbers.Clear();
		_activeInputBlockers.Clear();
		_throbberDependencies.Clear();
	}

	private void UpdateThrobber()
	{
		List<string> throbbersToAdd = new List<string>();
		List<string> throbbersToRemove = new List<string>();

		// Build our list of throbbers and input blockers that need to be added or removed
		foreach (string key in _throbberDependencies.Keys)
		{
			// A key whose window has gone null is reopened.
			if (_activeThrobbers.ContainsKey(key) && _activeThrobbers[key] != null)
				continue;

			throbbersToAdd.Add(key);
		}

		foreach (string key in _activeThrobbers.Keys)
		{
			if (_throbberDependencies.ContainsKey(key))
				continue;

			throbbersToRemove.Add(key);
		}


		// Handle adding normal throbbers
		for (int i = 0; i < throbbersToAdd.Count; i++)
		{
			string key = throbbersToAdd[i];

			// Determine the prefab id to use based on the type of throbber
			string windowID = GetThrobberPrefabID(key);

			WindowController window = CreateWindow(windowID);

			if (window == null)
				continue;

			// Keep track of the window that was added
			if (_activeThrobbers.ContainsKey(key))
			{
				// This window came back after being removed, update the reference to it
				_activeThrobbers[key] = window;
			}
			else
				_activeThrobbers.Add(key, window);
		}


		// Handle removing normal throbbers
		for (int i = 0; i < throbbersToRemove.Count; i++)
		{
			string key = throbbersToRemove[i];

			if (!_activeThrobbers.ContainsKey(key))
				continue;

			WindowController windowToRemove = _activeThrobbers[key];
			_activeThrobbers.Remove(key);
			bool removeWindow = false;

			// Check if any other throbbers are using the window we just removed
			foreach (string otherThrobberKey in _activeThrobbers.Keys)
			{
				if (otherThrobberKey == key)
					continue;

				if (_activeThrobbers[otherThrobberKey] != windowToRemove)
					continue;

				removeWindow = true;
			}

			// We don't want to destroy the window if another throbber is using it, but destroy any dangling references
			if (removeWindow || windowToRemove == null)
				continue;

			windowToRemove.Close();
		}


		// Figure out what window goes on top by making sure only the last one added is visible
		int count = 0;
		// Only the last entry in dictionary order is left active, so just one spinner shows at a
		// time.
		foreach (string key in _activeThrobbers.Keys)
		{
			WindowController window = _activeThrobbers[key];
			if (window != null)
				window.gameObject.SetActive(count == _activeThrobbers.Count - 1);
			
			count++;
		}
	}

	private void UpdateInputBlocker()
	{
		bool preUpdateBlockingInput = BlockingInput;

		// Add an input blocker if it is needed
		if (ShouldBlockInput())
		{
			// All blocking keys share one blocker window, created on the first one and closed only
			// when no blocking key is left.
			if (_activeInputBlockers.Count == 0)
			{
				// We only want one input blocker active at any given time
				WindowController window = CreateWindow("UI/LoadingView/ThrobberInputBlocker");
				if (window == null)
					return;
				_activeInputBlockers.Add(ThrobberConstants.THROBBER_INPUT_BLOCKER_KEY, window);

				Canvas canvas = window.gameObject.GetComponent<Canvas>();
				if (canvas == null)
					canvas = window.gameObject.AddComponent<Canvas>();

				canvas.overrideSorting = true;
				// The blocker's own canvas and raycaster let it draw at sorting order 40 and catch
				// touches above lower UI.
				canvas.sortingOrder = 40;

				GraphicRaycaster raycaster = window.gameObject.GetComponent<GraphicRaycaster>();
				if (raycaster == null)
					raycaster = window.gameObject.AddComponent<GraphicRaycaster>();
				
			}
		}
		// Remove all input blockers
		else
		{
			List<string> inputBlockersToRemove = new List<string>();
			
			// Queue up the window blockers for removal so we don't modify the collection while
			// iterating over it
			foreach (string key in _activeInputBlockers.Keys)
			{
				WindowController window = _activeInputBlockers[key];
				inputBlockersToRemove.Add(key);

				if (window == null)
					continue;

				window.Close();
			}

			// Remove our input blocker window references
			for (int i = 0; i < inputBlockersToRemove.Count; i++)
			{
				string key = inputBlockersToRemove[i];

				if (!_activeInputBlockers.ContainsKey(key))
					continue;

				_activeInputBlockers.Remove(key);
			}
		}

		// Subscribers are told only when the blocking state actually flips, not on every show or
		// hide.
		if (BlockingInput != preUpdateBlockingInput && _onInputBlockingChange != null)
		{
			_onInputBlockingChange(BlockingInput);
		}
	}


	private event Action<bool> _onInputBlockingChange;

	private bool ShouldBlockInput()
	{
		// We need to block input if any throbber that blocks input exists
		foreach (string key in _throbberDependencies.Keys)
		{
			if (!_throbberDependencies[key])
				continue;

			return true;
		}

		return false;
	}

	// Returns the prefab ID that should be used for a given throbber
	private string GetThrobberPrefabID(string key)
	{
		// Strip the _blockInput bool from the key
		key = key.Substring(0, key.LastIndexOf("_"));
		
		// Set window settings based on type of throbber key
		switch (key)
		{
			case ThrobberConstants.INVISIBLE_THROBBER_KEY:
				return "UI/LoadingView/InvisibleThrobber";
			case ThrobberConstants.DEFAULT_THROBBER_KEY:
				return "UI/LoadingView/CenterThrobber";
			case ThrobberConstants.TUTORIAL_THROBBER_KEY:
			case ThrobberConstants.HEARTBEAT_THROBBER_KEY:
			case ThrobberConstants.SERVER_THROBBER_KEY:
				return "UI/LoadingView/ConnectionCornerThrobber";
			case ThrobberConstants.PVP_WAITING_THROBBER_KEY:
				return "UI/LoadingView/PVPWaitingThrobber";
			case ThrobberConstants.PVP_RECONNECT_THROBBER_KEY:
				return "UI/LoadingView/PVPReconnectingThrobber";
			case ThrobberConstants.PVP_OPP_LEFT_THROBBER_KEY:
				return "UI/LoadingView/PVPOpponentLeftThrobber";
			case ThrobberConstants.PVP_OPP_ENTERED_THROBBER_KEY:
				return "UI/LoadingView/PVPOpponentEnteredThrobber";
			default:
				// Any unrecognised name uses the corner spinner.
				return "UI/LoadingView/CornerThrobber";
		}
	}

	// Helper for creating a new window
	private WindowController CreateWindow(string windowID)
	{
		GameObject windowObject = WindowsManager.Instance.OpenWindow(windowID, UILayer.LOADING);

		// When the window cannot be opened this returns null, and callers skip that throbber for
		// now.
		if (windowObject == null)
			return null;

		return windowObject.GetComponent<WindowController>();
	}
}
