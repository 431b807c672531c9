/*
 * Base timeline track component. It finds its owning FXBase container, can spawn one prefab
 * instance (pooled or instantiated) attached to a bone, and plays a list of FXEvent objects
 * against the container's clock. UpdateTrack receives the current time; the track keeps the
 * previous and current times and, for each event, decides from that step whether to start, update,
 * end or reset it. Events move to and from JSON through eventJson and are cached in FXManager
 * under id and track index. Awake or Reset must set parentContainer before SetupAsset reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


[System.Serializable]
[ExecuteInEditMode]
public class FXTrack : MonoBehaviour
{
	[JsonIgnore]
	public GameObject srcPrefab = null;
	[JsonIgnore]
	GameObject prefabInstance = null;
	
	[System.NonSerialized]
	[JsonIgnore]
	public FXBase parentContainer;

	/// <summary>
	/// These are the previous and current times given to UpdateTrack. ProcessEvent compares them
	/// with each event's trigger window to detect crossings, including backward scrubs.
	/// </summary>
	float lastTime = 0f;
	float runningTime = 0f;

	bool isActive = true;

	// Events
	[SerializeField]
	public List<FXEvent> eventList = new List<FXEvent>();
	
	// Asset specific
	public FXTransform.FXTransformInfo transformInfo = new FXTransform.FXTransformInfo();

	/// <summary>
	/// This is the JSON form of eventList, written by SerializeEventsOut and read by
	/// SerializeEventsIn.
	/// </summary>
	[JsonIgnore]
	public string eventJson = string.Empty;

	// Active toggle
	public bool IsActive { get { return isActive; } set { isActive = value; } }

	/// <summary>
	/// Subclasses that only drive global render state return false.
	/// </summary>
	public virtual bool UsesPrefab()
	{
		return true;
	}

	public GameObject SrcPrefab
	{
		get
		{
			return srcPrefab;
		}
		set
		{
			srcPrefab = value;
		}
	}

	public void SerializeEventsIn(int trackIndex, string id)
	{
		// The cache key joins id and index, so id "hit" with index 2 gives "hit_2". A trackIndex
		// of -1 always parses the JSON, even when a cache entry exists.
		string cachekey = id + "_" + trackIndex;
		if (trackIndex != -1 && FXManager.Instance.cachedEventList.ContainsKey(cachekey))
		{
			eventList = FXManager.Instance.CloneCachedEventList(cachekey, this);
		}
		else
		{

			JArray o = JsonConvert.DeserializeObject(eventJson) as JArray;

			eventList.Clear();

			if (o == null)
			{
				return;
			}
			foreach (JObject f in o)
			{
				// Each entry's eventId names the concrete event type, and CreateInstance builds
				// it. Unknown names give null and are skipped; otherwise the JSON fields are
				// copied onto the new object before it is linked to this track and initialized.
				string assemblyString = f["eventId"].ToString();
				object obj = ScriptableObject.CreateInstance(assemblyString);
				if (obj == null)
				{
					continue;
				}
				JsonConvert.PopulateObject(f.ToString(), obj);
				FXEvent e = obj as FXEvent;
				e.parentTrack = this;
				e.Initialize();

				eventList.Add(e);
			}

			if (FXManager.Instance.CloneEventList(eventList, this) != null){}

			// The cache stores a reference to this track's own list. Later tracks with the same
			// key get theirs through CloneCachedEventList instead of parsing again.
			FXManager.Instance.cachedEventList[cachekey] = eventList;
		}
	}

	public void SerializeEventsOut()
	{
		eventJson = JsonConvert.SerializeObject(eventList);
	}

	public GameObject PrefabInstance { get { return prefabInstance; } set { prefabInstance = value; } }
	
	public virtual void Awake()
	{
		// Container lookup order: a Move component wins, then FX, then FXProjectile.
		// parentContainer stays null if none of them is on this object.
		Move m = GetComponent<Move>();
		if (m == null)
		{
			parentContainer = GetComponent<FX>();
			if (parentContainer == null)
			{
				parentContainer = GetComponent<FXProjectile>();
			}
		}
		else
		{
			parentContainer = m;
		}
	}

	public virtual void Reset()
	{
		// This repeats the Awake lookup, so adding or resetting the component in the editor also
		// links the container.
		Move m = GetComponent<Move>();
		if (m == null)
		{
			parentContainer = GetComponent<FX>();
			if (parentContainer == null)
			{
				parentContainer = GetComponent<FXProjectile>();
			}
		}
		else
		{
			parentContainer = m;
		}
	}
	
	public virtual void Initialize()
	{
		// The previous instance is released or destroyed first, so a new one is made from the
		// source prefab. A pooled object is reused and must be moved to this track's pose, while
		// Instantiate takes the pose directly.
		ClearPrefab();
		if (SrcPrefab != null && PrefabInstance == null)
		{
			if(FXManager.usePooling)
			{
				PrefabInstance = FXPoolManager.Instance.Get(SrcPrefab);
				PrefabInstance.transform.position = transform.position;
				PrefabInstance.transform.rotation = transform.rotation;
			}
			else
			{
				PrefabInstance = Instantiate(SrcPrefab, transform.position, transform.rotation);
			}
		}
	}
	
	public virtual void Stop()
	{
	}
	
	public virtual void ClearPrefab()
	{
		// A pooled instance goes back to the pool only when a pool manager exists; without pooling
		// the instance is destroyed.
		if(FXManager.usePooling)
		{
		    if (FXPoolManager.Instance != null && PrefabInstance != null)
            {
				FXPoolManager.Instance.Release(PrefabInstance);
				PrefabInstance = null;
            }
		}
		else
		{
			Destroy(prefabInstance);
			prefabInstance = null;
		}
	}

	public void RefreshBoneId(GameObject rootObject, string boneId)
	{
		transformInfo.attachmentBone = boneId;
		RefreshTransform(rootObject, true, true, true, true);
	}

	public void RefreshTransform(GameObject rootObject, bool position = true, bool rotation = true, bool scale = true, bool pos_offset = true)
	{
		UpdateFromTransformInfo(rootObject, position, rotation, scale, pos_offset);
	}

	private void UpdateFromTransformInfo(GameObject rootObject, bool position, bool rotation, bool scale, bool pos_offset)
	{
		// The bone name decides the parent. Outside the menu, an "Arena_" prefix names a stage
		// object, found by path under the move layout's stage0 with the prefix removed. The three
		// root names use rootObject itself, and any other name is searched for under rootObject.
		if (!Setup.fromMenu && transformInfo.attachmentBone.Contains("Arena_"))
		{
			Move m = parentContainer as Move;
			if (Setup.fromMenu && m != null && m.targetList.Count > 0)
			{
				transformInfo.parentObject = m.targetList[0].target;
			}
			else
			{
				string boneName = transformInfo.attachmentBone.Replace("Arena_", string.Empty);
				GameObject stageObject = GameObject.Find(FXGlobals.MOVELAYOUTID + "/stage0/" + boneName);
				transformInfo.parentObject = stageObject;
			}
		}
		else if (transformInfo.attachmentBone == "Object_Root" || transformInfo.attachmentBone == "FX_Root" || transformInfo.attachmentBone == "Object_Center")
		{
			transformInfo.parentObject = rootObject;
		}
		else
		{
			transformInfo.parentObject = BELNEZA.Keystone.Utils.FindGameObject(transformInfo.attachmentBone, rootObject, false, true);
		}

		if (PrefabInstance != null)
		{
			if (transformInfo.parentObject != null)
			{
				// Reparenting keeps the world pose, then each enabled part overwrites the local
				// pose. For example, position (0,1,0) with offset (0,0.5,0) ends at local
				// (0,1.5,0); with pos_offset false it stays at (0,1,0).
				PrefabInstance.transform.SetParent(transformInfo.parentObject.transform, true);
			}

			if (position)
			{
				PrefabInstance.transform.localPosition = transformInfo.position;
				if (pos_offset)
				{
					PrefabInstance.transform.localPosition += transformInfo.position_offset;
				}
			}

			if (rotation)
			{
				// With isWorld set, rotation is applied in world space, so the parent's rotation
				// does not affect it.
				if (transformInfo.isWorld)
				{
					PrefabInstance.transform.rotation = Quaternion.Euler(transformInfo.rotation);
				}
				else
				{
					PrefabInstance.transform.localRotation = Quaternion.Euler(transformInfo.rotation);
				}
			}

			if (scale)
			{
				PrefabInstance.transform.localScale = transformInfo.scale;
			}
		}
	}

	public void AddAndEdit(GameObject rootObject)
	{
		if (PrefabInstance != null)
		{
			// This restarts a particle system from zero, children included: it stops, clears
			// existing particles and plays again, then the instance is re-placed.
			ParticleSystem ps = PrefabInstance.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				ps.enableEmission = true;
				ps.time = 0f;
				ps.Stop(true);
				ps.Clear(true);
				ps.Play(true);
			}
		}
		RefreshTransform(rootObject, true, true, true, true);
	}

	/// <summary>
	/// Subclasses can override this to adjust the transform info before SetupAsset hands it to
	/// FXTransform; the base returns it unchanged.
	/// </summary>
	public virtual FXTransform.FXTransformInfo FinalizeTransformInfo(FXTransform.FXTransformInfo info)
	{
		return info;
	}

	public void SetupAsset(GameObject rootObject, bool ignoreTransformComponent = false)
	{
		if (transformInfo.attachmentBone == "Object_Root" || transformInfo.attachmentBone == "FX_Root" || transformInfo.attachmentBone == "Object_Center")
		{
			transformInfo.parentObject = rootObject;
		}
		else
		{
			transformInfo.parentObject = BELNEZA.Keystone.Utils.FindGameObject(transformInfo.attachmentBone, rootObject, false, true);
		}

		if (PrefabInstance != null)
		{
			FXTransform fxTransform = PrefabInstance.GetComponent<FXTransform>();
			if (fxTransform == null)
			{
				// These are exact type checks, so subclasses of FXParticleTrack or FXPropTrack do
				// not match.
				if (GetType() == typeof(FXParticleTrack))
				{
					fxTransform = PrefabInstance.AddComponent<FXParticleTransform>();
				}
				else
				{
					fxTransform = PrefabInstance.AddComponent<FXTransform>();
				}
			}

			if (parentContainer.requiredAutoVisiblity || GetType() == typeof(FXPropTrack))
			{
				FXAutoVisibilityTracker tracker = PrefabInstance.GetComponent<FXAutoVisibilityTracker>();
				if (tracker == null)
				{
					tracker = PrefabInstance.AddComponent<FXAutoVisibilityTracker>();
				}
				tracker.SetupRenderer(transformInfo.parentObject);
			}

			transformInfo = FinalizeTransformInfo(transformInfo);
			// timeLength is copied from the container's length, so the transform component spans
			// the whole effect.
			transformInfo.timeLength = parentContainer.fxLength;
			fxTransform.Initialize(transformInfo);
		}
	}
	
	//Update Section
	
	/// <summary>
	/// Sends an update event for the entire track
	/// Track can override this to intercept special events
	/// </summary>
	/// <param name="time"></param>
	public virtual void UpdateTrack(float time)
	{
		if (!IsActive)
		{
			return;
		}

		// The previous time shifts before any event runs, so every event in the list sees the same
		// step.
		lastTime = runningTime;
		runningTime = time;

		for (int i = 0; i < eventList.Count; i++)
		{
			ProcessEvent(eventList[i]);
		}
	}
	
	/// <summary>
	/// Adds an event to the track
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="frame"></param>
	public void AddEvent<T>(int frame = 0) where T : FXEvent
	{
		FXEvent e = ScriptableObject.CreateInstance<T>();
		e.parentTrack = this;
		// eventId holds the full type name, which is the string SerializeEventsIn passes to
		// CreateInstance to rebuild the event.
		e.eventId = e.GetType().ToString();

		e.currentframe = frame;

		eventList.Add(e);
	}

	public void AddEvent(System.Type t, int frame = 0)
	{
		FXEvent e = ScriptableObject.CreateInstance(t) as FXEvent;
		e.parentTrack = this;
		e.eventId = e.GetType().ToString();

		e.currentframe = frame;

		eventList.Add(e);
	}

	/// <summary>
	/// Removes an event from the track
	/// </summary>
	/// <param name="e"></param>
	public void DeleteEvent(FXEvent e)
	{
		for (int i = 0; i < eventList.Count; i++)
		{
			// Events are matched by reference, and the event object is destroyed immediately
			// before its entry is removed.
			if (eventList[i] == e)
			{
				DestroyImmediate(e);
				eventList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Resets the track to the beginning, while not stopping any events
	/// </summary>
	public virtual void ResetTrack()
	{
	}

	public virtual void OnDestroy()
	{
		// The prefab instance is released or destroyed together with the track.
		ClearPrefab();
	}

	private void ProcessEvent(FXEvent e)
	{
		if (!IsActive)
		{
			return;
		}

		if (!FXManager.Instance.FXSystemEnabled)
		{
			return;
		}

		// startEvent forces a start check on the first step, when lastTime is 0 or below, so an
		// event triggered at time 0 still starts. From the menu it also requires that the event
		// has not played yet.
		bool startEvent = lastTime <= 0f ? true : false;

		if (Setup.fromMenu)
		{
			startEvent = lastTime <= 0f && !e.hasPlayedEvent ? true : false;
		}

		// Example with TriggerTime 1 and Duration 0.5: the step 0.8→1.1 crosses the trigger,
		// starts the event and returns, so there is no update that step. The step 1.1→1.4 updates
		// it. The step 1.4→1.6 skips the update (past 1.5) and ends it. A scrub from 1.6 back to
		// 0.5 resets it.
		if(lastTime < e.TriggerTime || startEvent)
		{
			if(runningTime >= e.TriggerTime)
			{
				// run only if running time has changed
				if (runningTime != lastTime || (runningTime == 0f && !e.hasPlayedEvent))
				{
					e.StartEvent();
					e.hasPlayedEvent = true;
					return;
				}
			}
		}

		if (runningTime >= e.TriggerTime)
		{
			// A Duration of -1 means open-ended. The event is updated at every time past the
			// trigger and never ended, because EndEvent needs a duration of 0 or more.
			if(e.Duration == -1f || runningTime <= e.TriggerTime + e.Duration)
			{
				e.UpdateEvent(runningTime);
			}
		}
		
		if (e.Duration >= 0f && lastTime < e.TriggerTime + e.Duration && runningTime >= e.TriggerTime + e.Duration)
		{
			e.EndEvent();
		}

		// Moving backward across the trigger resets the event so it can start again.
		if(lastTime >= e.TriggerTime && runningTime < e.TriggerTime)
		{
			//reset the bool
			e.hasPlayedEvent = false;
			e.ResetEvent();
		}
	}

	public List<T> GetEventsFromTrack<T>() where T : FXEvent
	{
		List<T> result = new List<T>();
		for (int i = 0; i < eventList.Count; i++)
		{
			// Types must match exactly, so subclasses of T are left out.
			if (eventList[i].GetType() == typeof(T))
			{
				result.Add(eventList[i] as T);
			}
		}
		return result;
	}
}
