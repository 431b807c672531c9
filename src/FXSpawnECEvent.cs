/*
 * Spawns a child FX when the event starts. The container may remap EC_ID through FXECStart, and a
 * target GameObject is chosen. The FX is then loaded on that target, copies the parent FX's update
 * mode, is registered with the track if instanceId is set, and plays.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using UnityEngine;
using BELNEZA;

[Serializable]
[FXEvent(typeof(FXECTrack))]
public class FXSpawnECEvent : FXEvent
{
	public string EC_ID = string.Empty;
	public string instanceId = string.Empty;
	public EC_SOURCE instanceTransform = EC_SOURCE.SOURCE;
	
	public enum EC_SOURCE
	{
		SOURCE,
		TARGET,
	}

	[NonSerialized]
	[JsonIgnore]
	public FX instance;
	
	public FXSpawnECEvent()
	{
	}
	
	public override void StartEvent()
	{
		if (string.IsNullOrEmpty(EC_ID))
			return;
			
		if (parentTrack.parentContainer != null && parentTrack.parentContainer.FXECStart != null)
		{
			// The remapped id is written back into EC_ID, so later starts pass the already
			// remapped id.
			EC_ID = parentTrack.parentContainer.FXECStart(EC_ID);
		}
		
		Move move = parentTrack.parentContainer as Move;
		GameObject go = null;

		if (move && instanceTransform == EC_SOURCE.TARGET)
		{
			List<FXHitData> temp = new List<FXHitData>();

			// With fromMenu set, the container's ProjectileIndex picks one entry of the move's
			// targetList, and an index out of range ends the event. Without fromMenu, the list
			// stays empty and go stays null.
			if (Setup.fromMenu)
			{
				int projectileIndex = parentTrack.parentContainer.ProjectileIndex;

				if (projectileIndex >= 0 && projectileIndex < move.targetList.Count)
				{
					temp.Add(move.targetList[parentTrack.parentContainer.ProjectileIndex]);
				}
				else
				{
					return;
				}
			}
			
			if (temp.Count > 0)
			{
				go = temp[0].target;
			}
		}
		else
		{
			go = parentTrack.parentContainer.targetEntity;

			// An FXProjectile container replaces targetEntity with its userData.
			if (parentTrack.parentContainer.GetType() == typeof(FXProjectile))
			{
				FXProjectile projectileContainer = parentTrack.parentContainer as FXProjectile;
				go = projectileContainer.userData;
			}
		}
		
		if (go == null)
		{
			return;
		}

		instance = FXManager.Instance.LoadFX(EC_ID, go, AssetManager.AssetStorage.TEMPORARY, true);
		
		if (instance == null)
		{
			return;
		}
		
		FX thisFX = parentTrack.parentContainer as FX;

		if (thisFX != null)
		{
			instance.useStandardUpdate = thisFX.useStandardUpdate;
		}
		
		if (!string.IsNullOrEmpty(instanceId))
		{
			FXECTrack ecTrack = parentTrack as FXECTrack;
			ecTrack.RegisterFXInstance(this);
		}
		
		if (instance != null)
		{
			if (!Setup.fromMenu)
			{
				instance.EnablePreview(true);
			}

			instance.Play();
		}
	}
}
