#region - - - - - - using - - - - - -

using System;

using System.Collections.Generic;

using UnityEngine;

#endregion

/// <summary>
/// Singleton that owns the one battle camera, plays one sequence at a time, and falls back to the
/// idle sequence when a non-holding sequence ends.
/// </summary>
public class SuperCamManager : MonoBehaviour 
{
	/// <summary>
	/// Name of a sequence asset passed to the sequence loader; no code in this class reads it.
	/// </summary>
	public const string DEFAULT_IDLE_SEQUENCE = "s_battle_idle_default";
	public const string PVP_IDLE_SEQUENCE = "s_battle_idle_pvp";
	/// <summary>
	/// Cam events that can be posted.
	/// </summary>
	public enum CameraEvents
	{
		/// <summary>
		/// When the sequence starts to play.
		/// </summary>
		ON_SEQUENCE_STARTED,
		/// <summary>
		/// When the sequence finishes. Will post after the ON_SEQUENCE_STARTED if it's looping.
		/// </summary>
		ON_SEQUENCE_COMPLETE,
		/// <summary>
		/// Unused.
		/// </summary>
		ON_SEQUENCE_KEY_EVENT
	}
	
	#region - - - - - - Holder Props - - - - - - 

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static SuperCamManager Instance{get; private set;}
	/// <summary>
	/// Gets the main camera.
	/// </summary>
	/// <value>The main camera.</value>
	public SuperCamController MainCamera{get; private set;}
	/// <summary>
	/// Gets the idle sequence.
	/// </summary>
	/// <value>The idle sequence.</value>
	public SuperCamSequence IdleSequence{ get{return _idleSequence;} }
	/// <summary>
	/// Gets whether we're idling or not.
	/// </summary>
	/// <value><c>true</c> if playing sequence; otherwise, <c>false</c>.</value>
	public bool PlayingSequence{ get{return _playingSequence;} }
	/// <summary>
	/// Gets a value indicating whether this <see cref="SuperCamManager"/> playing idle.
	/// </summary>
	/// <value><c>true</c> if playing idle; otherwise, <c>false</c>.</value>
	public bool PlayingIdle{get{return _currentSequence == _idleSequence;}}
	/// <summary>
	/// Gets a value indicating whether this <see cref="SuperCamManager"/> sequence complete.
	/// </summary>
	/// <value><c>true</c> if sequence complete; otherwise, <c>false</c>.</value>
	public bool SequenceComplete{get{return _sequenceComplete;}}
	/// <summary>
	/// Gets the player targets.
	/// </summary>
	/// <value>The player targets.</value>
	public List<SuperCamTarget> PlayerTargets{ get{return _playerTargets;}}
	/// <summary>
	/// Gets the opponent targets.
	/// </summary>
	/// <value>The opponent targets.</value>
	public List<SuperCamTarget> OpponentTargets{ get{return _opponentTargets;}}
	/// <summary>
	/// Gets a value indicating whether this <see cref="SuperCamManager"/> use global settings.
	/// </summary>
	/// <value><c>true</c> if use global settings; otherwise, <c>false</c>.</value>
	public bool UseGlobalSettings{get{return _useGlobalSettings;}}
	/// <summary>
	/// Gets or sets the move start.
	/// </summary>
	/// <value>The move start.</value>
	public Vector3 MoveStart{ get; private set; }
	/// <summary>
	/// Gets or sets the look start.
	/// </summary>
	/// <value>The look start.</value>
	public Vector3 LookStart{ get; private set; }
	/// <summary>
	/// Gets or sets the FOV start.
	/// </summary>
	/// <value>The FOV start.</value>
	public float FOVStart{ get; private set; }
	/// <summary>
	/// Gets or sets the roll start.
	/// </summary>
	/// <value>The roll start.</value>
	public float RollStart{ get; private set; }
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SuperCamManager"/> has previous sequence.
	/// </summary>
	/// <value><c>true</c> if has previous sequence; otherwise, <c>false</c>.</value>
	public bool HasPreviousSequence{ get; private set; }
	/// <summary>
	/// Gets the remaining play time.
	/// </summary>
	/// <value>The remaining play time.</value>
	public float RemainingPlayTime
	{
		// Zero while idling or with nothing loaded, so callers never wait on the endless idle
		// loop.
		get
		{
			if(PlayingIdle || _currentSequence == null) 
			{
				return 0;
			}
			// Clamped at zero because _time can step past Duration for one frame before the end is
			// handled, e.g. Duration 2 and _time 2.03 gives 0, not -0.03.
			return Mathf.Clamp(_currentSequence.Duration - _time, 0, float.MaxValue);
		}
	}
	#endregion
	
	#region - - - - - - Privates/Protecteds - - - - - - 
	//current control
	SuperCamSequence _idleSequence;
	/// <summary>
	/// The sequence driving the camera now; it stays set after a stop so PlayingIdle and the blend
	/// capture still see it.
	/// </summary>
	SuperCamSequence _currentSequence;
	SuperCamSequence _nextSequence;
	bool _playingSequence;
	/// <summary>
	/// Set once a hold-on-finish sequence reaches its end, so the complete event fires only once
	/// while it keeps holding the last frame.
	/// </summary>
	bool _holdingSequence;
	bool _sequenceComplete;
	float _time;
	bool _useGlobalSettings;
	/// <summary>
	/// Each target list is kept index-matched with its GameObject list below; add, remove and clear
	/// always change both together.
	/// </summary>
	List<SuperCamTarget> _playerTargets = new List<SuperCamTarget>();
	List<SuperCamTarget> _opponentTargets = new List<SuperCamTarget>();
	/// <summary>
	/// Bone objects handed to the controller each frame, one per entry in _playerTargets.
	/// </summary>
	List<GameObject> _playerTargetsGOs = new List<GameObject>();
	List<GameObject> _opponentTargetsGOs = new List<GameObject>();
	
	//event call
	event Action<SuperCamEventArgs> _onCamEvent;
	/// <summary>
	/// One completion callback per sequence; playing a new sequence replaces it without calling it.
	/// </summary>
	event Action<SuperCamSequence> _onSequenceComplete;
	#endregion
	
	#region - - - - - - Overrides/Interfaces - - - - - - 

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		// The last instance to wake wins; every static entry point is a no-op until this runs.
		Instance = this;
	}
	#endregion
	
	#region - - - - - - Public Statics - - - - - - 

	/// <summary>
	/// Toggles the pro flare.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public static void ToggleProFlare(bool active)
	{
		// All static entry points return quietly when there is no manager in the scene, so callers
		// need no null checks.
		if (Instance == null) {return;}
		Instance.InternalToggleProFlare(active);
	}
	/// <summary>
	/// Adds the target.
	/// </summary>
	/// <param name="t">T.</param>
	public static void AddTarget(GameObject t)
	{
		if (Instance == null) {return;}
		// Takes the component from this object only, unlike SetTargets, which also searches
		// children.
		SuperCamTarget s = t.GetComponent<SuperCamTarget>();
		if(s == null) {return;}
		// The side comes from the component's own TargetType, which defaults to OPPONENT until
		// Init sets it.
		AddTarget(s, s.TargetType);
	}
	/// <summary>
	/// Adds the target.
	/// </summary>
	/// <param name="s">S.</param>
	/// <param name="targetType">Target type.</param>
	public static void AddTarget(SuperCamTarget s, SuperCamCommon.PlayerTypes targetType)
	{
		if (Instance == null) {return;}
		Instance.InternalAddTarget(s, targetType);
	}
	/// <summary>
	/// Removes the target.
	/// </summary>
	/// <param name="t">T.</param>
	public static void RemoveTarget(GameObject t)
	{
		if (Instance == null) {return;}
		SuperCamTarget s = t.GetComponent<SuperCamTarget>();
		if(s == null) {return;}
		RemoveTarget(s, s.TargetType);
	}
	/// <summary>
	/// Removes the target.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="playerType">Player type.</param>
	public static void RemoveTarget(SuperCamTarget target, SuperCamCommon.PlayerTypes playerType)
	{
		if (Instance == null) {return;}
		Instance.InternalRemoveTarget(target, playerType);
	}
	/// <summary>
	/// Inits the targets.
	/// </summary>
	/// <param name="playerTargets">Player targets.</param>
	/// <param name="opponentTargets">Opponent targets.</param>
	public static void InitTargets(List<GameObject> playerTargets, List<GameObject> opponentTargets)
	{
		if (Instance == null) {return;}
		// Both sides are cleared first, so a second call replaces the targets rather than adding
		// to them.
		SetTargets(playerTargets, SuperCamCommon.PlayerTypes.PLAYER, true);
		SetTargets(opponentTargets, SuperCamCommon.PlayerTypes.OPPONENT, true);
	}
	/// <summary>
	/// Sets the targets.
	/// </summary>
	/// <param name="targets">Targets.</param>
	/// <param name="playerType">Player type.</param>
	/// <param name="clear">If set to <c>true</c> clear.</param>
	public static void SetTargets(List<GameObject> targets, SuperCamCommon.PlayerTypes playerType, bool clear = false)
	{
		if (Instance == null) {return;}
		if(clear)
		{
			Instance.InternalClearTargets(playerType);
		}
		
		// A null targets list is not checked and throws here.
		for (int i = 0; i < targets.Count; i++) 
		{
			GameObject t = targets[i];
			if(t == null) {continue;}
			
			// Children are searched so the component may sit anywhere under the actor.
			SuperCamTarget s = t.GetComponentInChildren<SuperCamTarget>();
			
			if(s == null) 
			{
				Debug.LogError("Actor is missing camera target component! " + t.name);
				continue;
			}
			
			// Init overwrites the component's side and rebuilds its bone before it joins the list.
			s.Init(playerType);
			
			Instance.InternalAddTarget(s, playerType);
		}
	}
	/// <summary>
	/// Clears the targets.
	/// </summary>
	public static void ClearTargets()
	{
		if (Instance == null) {return;}
		Instance.InternalClearTargetsForBothSides();
	}
	/// <summary>
	/// Plaies the sequence.
	/// </summary>
	/// <param name="sequence">Sequence.</param>
	/// <param name="onComplete">On complete.</param>
	public static void PlaySequence(string sequence, Action<SuperCamSequence> onComplete = null)
	{
		// Checked before loading because the loader is handed the name directly.
		if(string.IsNullOrEmpty(sequence))
		{
			Debug.LogError("Could not play sequence that is empty string!");
			return;
		}
		SuperCamSequence s = SuperCamUtility.LoadAndCreateSequence(sequence, SuperCamUtility.GetSequenceContainer());
		// A failed load reaches the overload below as null, which logs and returns.
		PlaySequence(s, onComplete);
	}
	/// <summary>
	/// Stops the sequence.
	/// </summary>
	public static void StopSequence()
	{
		// Stopping when nothing plays would post a second complete event, so it is skipped.
		if(Instance == null ||
		   !Instance.PlayingSequence) {return;}
		
		Instance.InternalStopSequence();
	}
	/// <summary>
	/// Plaies the sequence.
	/// </summary>
	/// <param name="sequence">Sequence.</param>
	/// <param name="onComplete">On complete.</param>
	public static void PlaySequence(SuperCamSequence sequence, Action<SuperCamSequence> onComplete = null)
	{
		if (Instance == null) {return;}
		if(sequence == null)
		{
			Debug.LogError("Could not play sequence that is null!");
			return;
		}
		// The previous sequence's callback is dropped, not called, when this one replaces it.
		Instance.InternalPlaySequence(sequence, onComplete);
	}
	/// <summary>
	/// Registers for events.
	/// </summary>
	/// <param name="l">L.</param>
	public static void RegisterForEvents(ISuperCamListener l)
	{
		if (Instance == null) {return;}
		Instance.InternalRegister(l);
	}
	/// <summary>
	/// Unregisters for events.
	/// </summary>
	/// <param name="l">L.</param>
	public static void UnregisterForEvents(ISuperCamListener l)
	{
		if (Instance == null) {return;}
		Instance.InternalUnregister(l);
	}
	/// <summary>
	/// Initializes the camera.
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="container">Container.</param>
	/// <param name="idleSequence">Idle sequence.</param>
	/// <param name="useGlobalSettings">If set to <c>true</c> use global settings.</param>
	public static SuperCamController InitializeCamera(Transform container = null, string idleSequence = "", bool useGlobalSettings = false)
	{
		if (Instance == null) {return null;}
		return Instance.InternalInitializeCamera(container, idleSequence, useGlobalSettings);
	}
	/// <summary>
	/// Sets the idle sequence.
	/// </summary>
	/// <param name="idleSequence">Idle sequence.</param>
	/// <param name="autoPlay">If set to <c>true</c> auto play.</param>
	public static void SetIdleSequence(string idleSequence = "", bool autoPlay = true)
	{
		if (Instance == null) {return;}
		Instance.InternalSetIdleSequence(idleSequence, autoPlay);
	}
	#endregion
	
	#region - - - - - - Publics - - - - - - 

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		InternalUpdateCamera(Time.deltaTime);
	}
	#endregion
	
	#region - - - - - - Privates/Protecteds - - - - - - 
	/// <summary>
	/// Internals the set idle sequence.
	/// </summary>
	/// <param name="idleSequence">Idle sequence.</param>
	/// <param name="autoPlay">If set to <c>true</c> auto play.</param>
	protected void InternalSetIdleSequence(string idleSequence = "", bool autoPlay = true)
	{
		// An empty name keeps the current idle sequence instead of clearing it.
		if(string.IsNullOrEmpty(idleSequence))
		{
			return;
		}
		
		_idleSequence = SuperCamUtility.LoadAndCreateSequence(idleSequence, SuperCamUtility.GetSequenceContainer());
		
		if(autoPlay)
		{
			// Starts the idle at once, interrupting and blending from whatever plays now.
			InternalPlaySequence(_idleSequence);
		}
	}
	/// <summary>
	/// Internals the clear targets.
	/// </summary>
	/// <param name="playerType">Player type.</param>
	protected void InternalClearTargets(SuperCamCommon.PlayerTypes playerType)
	{
		switch (playerType) 
		{
			case SuperCamCommon.PlayerTypes.PLAYER:
				_playerTargetsGOs.Clear();
				_playerTargets.Clear();
				break;
			case SuperCamCommon.PlayerTypes.OPPONENT:
				_opponentTargetsGOs.Clear();
				_opponentTargets.Clear();
				break;
				
		}
	}
	/// <summary>
	/// Internals the clear targets for both sides.
	/// </summary>
	protected void InternalClearTargetsForBothSides()
	{
		InternalClearTargets(SuperCamCommon.PlayerTypes.PLAYER);
		InternalClearTargets(SuperCamCommon.PlayerTypes.OPPONENT);
	}
	/// <summary>
	/// Internals the remove target.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="playerType">Player type.</param>
	protected void InternalRemoveTarget(SuperCamTarget target, SuperCamCommon.PlayerTypes playerType)
	{
		// Removal uses the given side, not the component's TargetType, so a wrong side leaves the
		// target in place.
		if(target == null) {return;}
		
		switch (playerType) 
		{
			case SuperCamCommon.PlayerTypes.OPPONENT:
				if(_opponentTargets.Contains(target))
				{
					_opponentTargets.Remove(target);
					
					// TargetBone is read again here; if it now yields a different object, the
					// GameObject list keeps a stale entry.
					_opponentTargetsGOs.Remove(target.TargetBone);
				}
				break;
			case SuperCamCommon.PlayerTypes.PLAYER:
				if(_playerTargets.Contains(target))
				{
					_playerTargets.Remove(target);
					
					_playerTargetsGOs.Remove(target.TargetBone);
				}
				break;
				
		}
	}
	/// <summary>
	/// Internals the add target.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="playerType">Player type.</param>
	protected void InternalAddTarget(SuperCamTarget target, SuperCamCommon.PlayerTypes playerType)
	{
		if(target == null) {return;}
		switch (playerType) 
		{
			case SuperCamCommon.PlayerTypes.OPPONENT:
				
				// Duplicates are skipped so one actor never counts twice in the target blends.
				if(!_opponentTargets.Contains(target))
				{
					_opponentTargets.Add(target);
					
					// Reading TargetBone may search for the bone and falls back to the actor's own
					// object.
					_opponentTargetsGOs.Add(target.TargetBone);
				}
				
				break;
			case SuperCamCommon.PlayerTypes.PLAYER:
				
				if(!_playerTargets.Contains(target))
				{
					_playerTargets.Add(target);
					
					_playerTargetsGOs.Add(target.TargetBone);
				}
				
				break;
				
		}
	}
	/// <summary>
	/// Internals the toggle pro flare.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	protected void InternalToggleProFlare(bool active)
	{
		// Throws if InitializeCamera has not yet created MainCamera.
		ProFlareBatch f = MainCamera.GetComponentInChildren<ProFlareBatch>();
		if(f != null) 
		{
			f.FlareCamera.enabled = active;
			f.enabled = active;
			if(active)
			{
				// Refreshed only on enable, so a flare batch switched back on picks up the current
				// cameras.
				f.ForceRefresh();
			}
		}
	}
	/// <summary>
	/// Internals the update camera.
	/// </summary>
	/// <param name="delta">Delta.</param>
	protected void InternalUpdateCamera(float delta)
	{
		if(MainCamera == null)
		{
			return;
		}
		
		if(!_playingSequence)
		{
			return;
		}
		
		if(_currentSequence == null)
		{
			return;
		}

		bool stop = false;

		// The end is handled one frame after _time passes Duration, so the last evaluated frame is
		// always t = 1.
		if(_time > _currentSequence.Duration)
		{

			if(_currentSequence.Looping)
			{
				stop = false;
				// A looping sequence restarts at zero and never posts complete on its own.
				_time = 0;
			}
			else if(!_currentSequence.Looping && _currentSequence.HoldOnFinish)
			{
				stop = false;
				// Pinned to the end so every later frame redraws t = 1 and the camera holds still.
				_time = _currentSequence.Duration;
				if(!_holdingSequence)
				{
					// Complete fires on the first held frame while _playingSequence stays true, so
					// StopSequence can still post complete again later.
					_holdingSequence = true;
					InternalMarkSequenceComplete();
				}
			}
			else if(!_currentSequence.Looping && !_currentSequence.HoldOnFinish)
			{
				// Only a sequence that neither loops nor holds ever stops by itself.
				stop = true;
				_time = 0;
			}
		}

		if (stop)
		{
			// Stops first so listeners see the finished sequence complete before the idle start is
			// posted.
			SuperCamSequence finished = _currentSequence;
			InternalStopSequence();
			
			// Play idle if not holding
			if (!finished.HoldOnFinish && _idleSequence != null)
			{
				// The idle sequence is reused again and again, so it must not be cleaned up.
				if (finished != _idleSequence && (finished != _currentSequence || !_playingSequence))
				{
					// Per-play sequences are cleaned up before _currentSequence is replaced by the
					// idle.
					SuperCamUtility.CleanUpSequence(finished);
				}
				// The old sequence is still current here, so its interrupt-blend setting decides
				// how the idle blends in.
				if (!_playingSequence)
				{
					InternalPlaySequence(_idleSequence);
				}
			}
		}
		else
		{
			// Guards against a time past the end, which would sample outside the curves.
			_time = Mathf.Clamp(_time, 0, _currentSequence.Duration);

			// SetDuration keeps Duration at least 0.01, so this divide is finite; e.g. _time 0.5
			// of Duration 2 gives t 0.25.
			float t = _time / _currentSequence.Duration;

			t = Mathf.Clamp01(t);

			MainCamera.UpdateCamera(t, _currentSequence, _playerTargetsGOs, _opponentTargetsGOs);
	
			// Advanced after drawing, so the first frame of each sequence is drawn at t = 0.
			_time += delta;
		}
	}
	/// <summary>
	/// Internals the play sequence.
	/// </summary>
	/// <param name="sequence">Sequence.</param>
	/// <param name="onComplete">On complete.</param>
	protected void InternalPlaySequence(string sequence, Action<SuperCamSequence> onComplete = null)
	{
		SuperCamSequence s = SuperCamUtility.LoadAndCreateSequence(sequence, SuperCamUtility.GetSequenceContainer());
		InternalPlaySequence(s, onComplete);
	}
	/// <summary>
	/// Internals the play sequence.
	/// </summary>
	/// <param name="sequence">Sequence.</param>
	/// <param name="onComplete">On complete.</param>
	protected void InternalPlaySequence(SuperCamSequence sequence, Action<SuperCamSequence> onComplete = null)
	{
		if(sequence == null)
		{
			// The message always ends empty here because sequence is null.
			Debug.LogError("Could not play sequence: " + sequence);
			return;
		}
		
		// With a sequence already current, the camera's last pose becomes the start point the new
		// sequence blends from.
		if(_currentSequence != null)
		{
			// MainCamera is assumed to exist whenever a sequence is current.
			MoveStart = MainCamera.LastMove;
			LookStart = MainCamera.LastLook;
			FOVStart = MainCamera.LastFOV;
			RollStart = MainCamera.LastRoll;
			HasPreviousSequence = true;
			
			// The outgoing sequence asks for a blend and the incoming one can veto it.
			if(_currentSequence.BlendWhenInterrupted && !sequence.OverrideInterruptBlend)
			{
				MainCamera.StartInterruptBlend();
			}
			else
			{
				MainCamera.StopInterruptBlend();
			}
		}
		else 
		{
			// Without a previous sequence there is no pose to blend from.
			HasPreviousSequence = false;
		}
		
		_sequenceComplete = false;
		_holdingSequence = false;
		// All playback state is reset before the started event, so listeners see a fresh sequence
		// at time zero.
		_time = 0;
		_currentSequence = sequence;
		_playingSequence = true;
		
		// Replaces any earlier callback without calling it; only the newest play's callback can
		// fire.
		_onSequenceComplete = onComplete;
		
		SuperCamEventArgs args = new SuperCamEventArgs();
		args.Sequence = _currentSequence;
		// Posted after state is set, so a listener that plays another sequence from here overrides
		// this one cleanly.
		this.Post(CameraEvents.ON_SEQUENCE_STARTED, args);
	}
	/// <summary>
	/// Internals the stop sequence.
	/// </summary>
	protected void InternalStopSequence()
	{
		// Keeps a second stop from posting a second complete event.
		if(!_playingSequence) {return;}
		
		_playingSequence = false;
		InternalMarkSequenceComplete();
	}
	/// <summary>
	/// Internals the mark sequence complete.
	/// </summary>
	protected void InternalMarkSequenceComplete()
	{
		SuperCamEventArgs args = new SuperCamEventArgs();
		args.Sequence = _currentSequence;
		_sequenceComplete = true;
		// The callback is cleared and then run before the event, so it fires at most once per play.
		Action<SuperCamSequence> onComplete = _onSequenceComplete;
		_onSequenceComplete = null;
		if(onComplete != null) {onComplete(_currentSequence);}
		// A listener that plays a new sequence here runs before the caller resumes, so the caller
		// must not assume _currentSequence is unchanged.
		this.Post(CameraEvents.ON_SEQUENCE_COMPLETE, args);
	}
	/// <summary>
	/// Internals the initialize camera.
	/// </summary>
	/// <returns>The initialize camera.</returns>
	/// <param name="container">Container.</param>
	/// <param name="idleSequence">Idle sequence.</param>
	/// <param name="useGlobalSettings">If set to <c>true</c> use global settings.</param>
	protected SuperCamController InternalInitializeCamera (Transform container = null, string idleSequence = "", bool useGlobalSettings = false)
	{	
		// Only the first call creates a camera; later calls ignore every argument, including the
		// idle name.
		if(MainCamera != null)
		{
			return MainCamera;
		}
		_useGlobalSettings = useGlobalSettings;
		// The camera is spawned far from the scene at (5000, 5000, 5000) until the first sequence
		// update moves it.
		const float INITIAL_DISTANCE = 5000f; // 5000
		MainCamera = SuperCamUtility.LoadAndCreateCamera(Vector3.one * INITIAL_DISTANCE, Quaternion.identity, container);
		
		ProFlareBatch flareBatch = MainCamera.GetComponentInChildren<ProFlareBatch>();
		
		if(!string.IsNullOrEmpty(idleSequence))
		{
			_idleSequence = SuperCamUtility.LoadAndCreateSequence(idleSequence, SuperCamUtility.GetSequenceContainer());
			// No sequence is current yet, so the idle starts with no blend.
			InternalPlaySequence(_idleSequence);
		}

		// The flare batch is wired after the idle starts, so the first frame it renders already
		// has the cameras set.
		if(flareBatch != null)
		{
			flareBatch.GameCamera = MainCamera.Cam;
			// The flare camera must be a Camera on the batch's parent; otherwise it is left null.
			flareBatch.FlareCamera = flareBatch.transform.parent.GetComponent<Camera>();
			flareBatch.ForceRefresh();
		}
		
		return MainCamera;
	}

	/// <summary>
	/// Internals the register.
	/// </summary>
	/// <param name="l">L.</param>
	protected void InternalRegister(ISuperCamListener l)
	{
		// Just to make sure we're not already referencing it, otherwise events will fire multiple times that it's registered
		_onCamEvent -= l.OnSuperCamEvent; 
		
		// Removing first makes register idempotent, so a listener gets each event once however
		// often it registers.
		_onCamEvent += l.OnSuperCamEvent;
	}
	/// <summary>
	/// Internals the unregister.
	/// </summary>
	/// <param name="l">L.</param>
	protected void InternalUnregister(ISuperCamListener l)
	{
		_onCamEvent -= l.OnSuperCamEvent;
	}
	/// <summary>
	/// Post the specified eventType.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	protected void Post(CameraEvents eventType)
	{
		// Builds its own args so callers that post with no data still send the current sequence.
		SuperCamEventArgs args = new SuperCamEventArgs();
		args.EventType = eventType;
		args.Sequence = _currentSequence;
		Post(eventType, args);
	}
	/// <summary>
	/// Post the specified eventType and args.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="args">Arguments.</param>
	protected void Post(CameraEvents eventType, SuperCamEventArgs args)
	{
		// Returns quietly when nobody listens; the type is still set on args only when posting.
		if(_onCamEvent == null) {return;}
		args.EventType = eventType;
		_onCamEvent(args);		
	}
	#endregion

	#region - - - - - - Unity pls - - - - - - 
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy()
	{
		// Listeners are dropped so the destroyed manager keeps no references to them.
		_onCamEvent = null;
		Instance = null;
	}
	#endregion
}
