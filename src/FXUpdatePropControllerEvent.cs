/*
 * When the event starts, sets the enable and child-update flags of one entry in the target
 * entity's prop controller.
 */
using UnityEngine;
using System.Linq;

[System.Serializable, FXEvent(typeof(FXPropTrack))]
public class FXUpdatePropControllerEvent : FXEvent
{
    public int propIndex = 0;
    public bool updateChildren = false;

    public bool isEnabled = true;

    public override void Initialize()
    {
        if (parentTrack != null && parentTrack.parentContainer != null)
        {
            // The container is marked as needing automatic visibility as soon as this event is
            // initialized, whether or not it ever starts.
            parentTrack.parentContainer.requiredAutoVisiblity = true;
        }
    }

    public override void StartEvent()
    {
        FXPropController propController = parentTrack.parentContainer.targetEntity.GetComponent<FXPropController>();

        if (propController != null)
        {
            // An index at or past the end of the list leaves the controller unchanged.
            if (propController.propList.Count > 0 && propIndex < propController.propList.Count)
            {
                propController.propList[propIndex].propChildUpdate = updateChildren;
                propController.propList[propIndex].propEnable = isEnabled;
            }
        }
    }
}
