/*
 * Plays effects on target objects at startup or on broadcast messages, gated by dependencies on
 * other actions. Each set adds its actions to a static pool shared by all sets in Start and
 * removes them in OnDestroy. One frame after Start, actions flagged PlayOnAwake are activated.
 * TriggerECAction activates actions whose BroadcastID matches the message. Activation checks
 * dependencies against the triggered state of pooled actions, then loads and plays the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BELNEZA.Client.Gamedata;

[Serializable]
public class ECActionSet : FXMessageListener 
{
	/// <summary>
	/// Shared by every set, so a dependency can name an action owned by another set.
	/// </summary>
	public static List<ECAction> ECPool = new List<ECAction>();

	[SerializeField]
	public List<ECAction> ECActions = new List<ECAction>();

	[Serializable]
	public class ECAction : IRenderable
	{
		public string UniqueID = string.Empty;
		public string BroadcastID = string.Empty;
		public GameObject ECTarget;
		public GameObject EC;
		public bool Persistent;
		public bool PlayOnAwake;
		public bool HasDependency;
		public bool CleanUpOnLoad;
		private bool _markedForClean;
		private bool _triggered;
		public List<DependencyInfo> Dependencies = new List<DependencyInfo>();

		[Serializable]
		public class DependencyInfo : IRenderable
		{
			public string DependencyID;
			public DependencyReqs DependencyRequirement;

			public bool Render()
			{
				return false;
			}

			public bool Collapsed{get;set;}

			public string DisplayName
			{
				get
				{
					return DependencyID;
				}
			}
		}

		public enum DependencyReqs
		{
			TRIGGERED, NOT_TRIGGERED
		}

		public ECAction()
		{
			// The field initializer leaves UniqueID empty, so each new instance gets a fresh GUID.
			if(string.IsNullOrEmpty(UniqueID))
				UniqueID = Guid.NewGuid().ToString();
		}

		public bool Collapsed{get;set;}

		public string DisplayName
		{
			get
			{
				return ECTarget == null? "New EC Action" : ECTarget.name;
			}
		}

		public void Activate()
		{
			if(!CheckDependency())
				return;
			// Set before loading the effect, so the action counts as triggered for dependents even
			// when the effect is not found.
			_triggered = true;

			FX fx = FXManager.Instance.LoadFX(EC.name, ECTarget, BELNEZA.AssetManager.AssetStorage.TEMPORARY, true);
			if(fx == null)
			{
				Debug.LogError("Could not find activate fx for: " + EC.name);
			}
			else
			{
				fx.loop = this.Persistent;
				fx.Play();
			}
			if(!_markedForClean && CleanUpOnLoad && ECTarget != null)
			{
				_markedForClean = true;
			}
		}

		public bool CheckDependency()
		{
			if(!HasDependency)
				return true;
			// Counts satisfied entries. For example, with two dependencies of which one matches,
			// count is 1, not 2, so the check fails. An empty list passes, since 0 equals 0.
			int count = 0;
			for(int i = 0; i < Dependencies.Count; i++)
			{
				DependencyInfo dependency = Dependencies[i];
				// An empty entry asks for nothing.
				if(dependency == null)
				{
					count++;
					continue;
				}
				foreach(ECAction pooled in ECPool)
				{
					if(pooled == null)
						continue;
					if(pooled.UniqueID != dependency.DependencyID)
						continue;
					// A match needs the pooled action's triggered state to equal the requirement.
					// With NOT_TRIGGERED, it matches only while that action has not fired.
					if(pooled._triggered != (dependency.DependencyRequirement == DependencyReqs.TRIGGERED))
						continue;
					count++;
					break;
				}
			}

			return count == Dependencies.Count;
		}

		public bool Render()
		{
			return false;
		}
	}

	public void Start()
	{
		for(int i = 0; i < ECActions.Count; i++)
		{
			ECAction action = ECActions[i];
			if(action == null)
				continue;
			if(ECPool.Contains(action))
				continue;
			ECPool.Add(action);
		}

		// Waits one frame so that sets starting in the same frame have pooled their actions before
		// dependencies are checked.
		StartCoroutine(BattleManagerWaitRoutine(() =>
		{
			for(int i = 0; i < ECActions.Count; i++)
			{
				ECAction action = ECActions[i];
				if(action == null)
					continue;
				if(action.PlayOnAwake)
					action.Activate();
			}
		}));
    }

	public void OnDestroy()
	{
		for(int i = 0; i < ECActions.Count; i++)
		{
			ECAction action = ECActions[i];
			if(action == null)
				continue;
			if(!ECPool.Contains(action))
				continue;
			ECPool.Remove(action);
		}
	}

	private IEnumerator BattleManagerWaitRoutine(Action callback)
	{
		yield return null;
		if(callback != null)
			callback();
	}

	public void Render()
	{
	}

	[FXEventMessage("TriggerECAction")]
	public void TriggerECAction(string id ="")
	{
		if(!Application.isPlaying ||string.IsNullOrEmpty(id) || _broadcastReceived)
			return;
		for(int i = 0;i<ECActions.Count; i++)
		{
			ECAction action = ECActions[i];
			if(action == null)
				continue;
			if(id != action.BroadcastID)
				continue;
			// Once set, later calls return at the guard above, but every matching action in this
			// call still activates.
			_broadcastReceived = true;
			action.Activate();
		}
	}

	private bool _broadcastReceived;
}
