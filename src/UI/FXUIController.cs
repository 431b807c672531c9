/*
 * Plays a named UI effect under ECParent and draws chosen UI objects in front of it. PlayEC loads
 * and starts the effect, raises the occluders and starts WaitForEC, which runs OnECFinished when
 * the effect ends; StopEC ends it early through the same path. ToggleOccludingObjects only flags
 * occluder changes, and the next LateUpdate applies them. Button events play particle 0 or 1 and
 * are broadcast through FXUIManager to listeners sharing EventID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using BELNEZA.Keystone.UI;

using BELNEZA;
using BELNEZA.Keystone;
using Debug = UnityEngine.Debug;

namespace UI
{
	[Serializable]
	[System.Obsolete("FXUIController is legacy. Use UIFXController instead.")]
	public class FXUIController : AnimationEventFXTrigger
	{
		public string EventID;
		public List<GameObject> OccludingObjects;
		[HideInInspector] 
		public string ECString;
		public GameObject ECParent;
		public int FXSortOrder = 4;
		
		public bool PlayOnEnable;
		protected bool _playing = false;
		
		
		private int _currentOrder = 0;

		protected virtual void Awake()
		{
			// The parent window is looked up only for PlayOnEnable effects, which pause when their
			// window is not topmost.
			if(PlayOnEnable)
			{
				_window = GetComponentInParent<WindowController>();
			}
		}
		
		private FX _uiFX;
		
		private Canvas _canvas;
		private WindowController _window;
		private bool _stopped = false;

		private List<Action> _completeActions = new List<Action> ();
		
		protected virtual void Update()
		{
			if(Application.isPlaying)
			{
				if(PlayOnEnable)
				{
					// While the window is covered or any window fades, the effect is stopped and
					// _stopped records that, so it restarts once both clear.
					if ((_window != null && !_window.TopMostWindow) ||
					    WindowsManager.Instance.Fading ()) {
						StopEC ();
						_stopped = true;
					} else if (_stopped) {
						_stopped = false;
						if (PlayOnEnable) {
							PlayEC ();
						}
					}
				}
				else
				{
					// Effects without PlayOnEnable are stopped during fades but never restarted
					// here.
					if(WindowsManager.Instance != null && WindowsManager.Instance.Fading())
					{
						StopEC();
					}
				}
			}
			
		}

		protected virtual void OnEnable()
		{
			if(Application.isPlaying)
			{
				if(PlayOnEnable)
				{
					PlayEC();
				}
			}

		}

		protected virtual void OnDisable()
		{
			if(Application.isPlaying)
			{
				if(PlayOnEnable)
				{
					StopEC();
				}
			}
		}

		public override void PlayParticle(int index)
		{
			base.PlayParticle(index);
			ToggleOccludingObjects(true);
		}

		public void PlayEC()
		{
			if(string.IsNullOrEmpty(ECString))
			{
				Debug.LogError("EC string not set!");
				return;
			}
			
			if(ECParent == null)
			{
				Debug.LogError("EC parent not set!");
				return;
			}			
			
			// Only one effect instance is kept; a running one is finished, callbacks included,
			// before the next one loads.
			if(_playing)
			{
				StopEC();
			}
			
			_uiFX = FXManager.Instance.LoadFX(ECString, ECParent, AssetManager.AssetStorage.TEMPORARY, true);
			
			if(_uiFX != null)
			{
				_uiFX.Play();

				// On 4:3 screens the effect is scaled by 1.3333333, which is 4/3.
				if(WindowsManager.Instance.GetScreenRatio() == ScreenRatio.RATIO_4_3)
				{
					_uiFX.SetScale(1.3333333f);
				}
				
				// _playing is set only when the load succeeded.
				_playing = true;
				
				ToggleOccludingObjects(true);
				StartCoroutine(WaitForEC());
			}
		}

		public bool IsECPlaying()
		{
			if(_uiFX != null)
			{
				return !_uiFX.HasFinished();
			}
			return false;
		}

		public void StopEC()
		{
			if(_uiFX != null)
			{
				_uiFX.loop = false;
				_uiFX.Stop();
				// OnECFinished clears _uiFX and _playing, so a running WaitForEC leaves its loop
				// on its next step without running the callbacks again.
				OnECFinished();
				StopCoroutine(WaitForEC());
			}
		}

		public void OnFXEvent(FXEventType type)
		{
			switch(type)
			{
				case FXEventType.BUTTON_DOWN:
					PlayParticle(0);
					FXUIManager.Instance.BroadcastToListeners (EventID, FXEventType.BUTTON_DOWN);
					break;
				case FXEventType.BUTTON_UP:
					PlayParticle(1);
					FXUIManager.Instance.BroadcastToListeners (EventID, FXEventType.BUTTON_UP);
					break;
				default:
					Debug.LogError ("Unknown UI FX event type: " + type.ToString());
					break;
			}
		}
		
		public bool IsPlayingFX ()
		{
			bool playing = false;
			// True if any entry of the inherited Particles array is playing.
			for(int fx=0; fx < Particles.Length; ++fx) {
				if(Particles[fx].isPlaying) {
					playing = true;
				}
			}
			return playing;
		}
		
		private bool refreshOccluder = false;
		private bool refreshState;
		public void ToggleOccludingObjects(bool on)
		{
			if(OccludingObjects == null) {
				return;
			}
			
			// This only records the request; the last call before LateUpdate decides whether the
			// occluders are raised or lowered.
			refreshOccluder = true;
			refreshState = on;
		}

		// sets a canvas on any OccludingObjects, so they can render in front of the ReactiveUI
		public void LateUpdate()
		{
			// while windows are fading, LateUpdate() will be called again, and this will cause canvases to be added twice.  so just bail early here.
			if(!refreshOccluder) {
				return;
			}
			refreshOccluder = false;
			
			// Sort orders start one above FXSortOrder: with the default 4 and three occluders,
			// they get 5, 6 and 7, so later list entries draw on top.
			_currentOrder = FXSortOrder;
			for(int i = 0; i < OccludingObjects.Count; i++)
			{
				GameObject occluder = OccludingObjects[i];

				if(occluder == null)
					continue;
					
				_canvas = occluder.GetComponent<Canvas>();
				UnityEngine.UI.GraphicRaycaster gr = occluder.GetComponent<UnityEngine.UI.GraphicRaycaster>();

				if(refreshState)
				{
					if(_canvas == null)
					{
						_canvas = occluder.AddComponent<Canvas>();
					}
					_canvas.overrideSorting = true;
					_currentOrder++;
					_canvas.sortingOrder = _currentOrder;

					// A GraphicRaycaster lets the added canvas keep receiving UI clicks.
					if (gr == null) {
						gr = occluder.AddComponent<UnityEngine.UI.GraphicRaycaster>();
					}
					
				}
				else
				{
					// need to destroy these, some occluders get reused
					if(gr != null) {
						// Destroy is used in play mode and DestroyImmediate in edit mode, where
						// deferred Destroy cannot be used.
						if (Application.isPlaying) GameObject.Destroy(gr);
						else GameObject.DestroyImmediate(gr);
					}

					if(_canvas != null)
					{
						if (Application.isPlaying) GameObject.Destroy(_canvas);
						else GameObject.DestroyImmediate(_canvas);
						_canvas = null;
					}
				}
			}
		}

		public void RegisterCallback (Action callback) {
			// Null and duplicate callbacks are ignored. Registered callbacks are kept and run
			// again on every later finish.
			if (callback == null || _completeActions.Contains (callback)) return;
			
			_completeActions.Add (callback);
		}
		
		IEnumerator WaitForEC()
		{
			while(_uiFX != null)
			{
				// The effect counts as finished only when it reports done and is no longer
				// PLAYING. Until then, the last occluder canvas is held at overrideSorting.
				if(_uiFX.HasFinished() && _uiFX.currentState != FXBase.FXState.PLAYING)
				{
					OnECFinished();
					yield break;
				}
				if(_canvas != null && !_canvas.overrideSorting)
				{
					_canvas.overrideSorting = true;
				}
				yield return null;
			}
			
			// The FX went away without finishing, so lets just perform any cleanup and callbacks
			if (_playing) {
				OnECFinished ();
			}
		}
		
		private void OnECFinished()
		{
			// State is cleared before the callbacks run, so a callback can call PlayEC and start a
			// new effect.
			_uiFX = null;
			_playing = false;
			ToggleOccludingObjects (false);

			for (int i = 0; i < _completeActions.Count; ++i) {
				if (_completeActions [i] != null) {
					_completeActions [i] ();
				}
			}
		}

		// route deletes here, too
		protected virtual void OnDestroy () {
			StopEC();
		}
	}
}
