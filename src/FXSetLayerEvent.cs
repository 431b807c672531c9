/*
 * When the event starts, it sets the layer of the track's prefab instance through Utils.SetLayer
 * and passes includeChildren along.
 */
using BELNEZA.Keystone;
using UnityEngine;
 
 [System.Serializable]
 [FXEvent(typeof(FXParticleTrack))]
 [FXEvent(typeof(FXTrailEvent))]
 public class FXSetLayerEvent : FXEvent
 {
 	public int layer;
 	public bool includeChildren = true;
 	
 	public FXSetLayerEvent()
 	{
 	}
 	
 	public override void StartEvent()
 	{
 		if (parentTrack != null && parentTrack.PrefabInstance != null)
 		{
 			Utils.SetLayer(parentTrack.PrefabInstance.transform, layer, includeChildren);
 		}
 	}
 }
