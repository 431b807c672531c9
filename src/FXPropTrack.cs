/*
 * Spawns a prop prefab, hands it to the container's FXPropCreatedCallback and then deactivates it.
 * On cleanup, when restorePropsOnCleanup is set, it first asks the target entity's
 * FXPropController to restore prop states.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXPropTrack : FXTrack
{
    public bool restorePropsOnCleanup = false;

    public override void Initialize()
    {
        base.Initialize();
        if(PrefabInstance)
        {
            if (parentContainer.FXPropCreatedCallback != null)
                parentContainer.FXPropCreatedCallback(PrefabInstance);
            // The instance is hidden only after the callback runs, so the callback receives it
            // while it is still active.
            PrefabInstance.SetActive(false);
        }
    }

    public override void ClearPrefab()
    {
        if(restorePropsOnCleanup && parentContainer != null && parentContainer.targetEntity != null)
        {
            FXPropController pc = parentContainer.targetEntity.GetComponent<FXPropController>();
            if(pc != null)
            {
                pc.RestorePropStates();
            }
        }
        base.ClearPrefab();
    }
}
