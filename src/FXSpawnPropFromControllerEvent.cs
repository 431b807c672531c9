/*
 * Spawns a prop from the target entity's prop controller. It takes the entry at propIndex, walks
 * up from that transform to the nearest object tagged prop, and registers that object with the
 * prop manager. The result is then activated with the track instance's transform info.
 */
using UnityEngine;

[System.Serializable, FXEvent(typeof(FXPropTrack))]
public class FXSpawnPropFromControllerEvent : FXEvent
{
    public int propIndex = 0;
    public string propId = string.Empty;

    public const string PROP_TAG = "prop";

    public override void StartEvent()
    {
        FXPropController propController = parentTrack.parentContainer.targetEntity.GetComponent<FXPropController>();

        if (propController != null)
        {
            // An index at or past the end of the list skips the spawn without any message.
            if (propController.propList.Count > 0 && propIndex < propController.propList.Count)
            {
                GameObject propCam = propController.propList[propIndex].propTransform.gameObject;
                if (propCam == null)
                {
                    return;
                }

                GameObject propCamTag = FindFirstWithTag(PROP_TAG, propCam);
                if (propCamTag == null)
                {
                    return;
                }

                GameObject newProp = FXPropManager.Instance.RegisterProp(propCamTag, propId);
                if (newProp == null)
                {
                    return;
                }

                // The tag-based source may lack an FXTransform, so
                // one is added.
                FXTransform targetProp = newProp.GetComponent<FXTransform>();

                if (targetProp == null)
                {
                    targetProp = newProp.AddComponent<FXTransform>();
                }

                // The placement comes from the FXTransform on the track's own prefab instance,
                // which must be present.
                targetProp.Initialize(parentTrack.PrefabInstance.GetComponent<FXTransform>().transformInfo);
                newProp.SetActive(true);

                //ensure the dithering shader doesnt glitch out
                MaterialOverrideMixer ditheringFix = newProp.GetComponentInChildren<MaterialOverrideMixer>();
                // Only the first MaterialOverrideMixer found under the prop is disabled.
                if (ditheringFix != null)
                {
                    ditheringFix.enabled = false;
                }

            }
        }
    }
    /// <summary>
    /// Checks root first, then each ancestor up to the top of its hierarchy, and returns the
    /// closest one with the tag. Children are not searched, and null means nothing matched.
    /// </summary>
    public GameObject FindFirstWithTag(string tag, GameObject root)
    {
        if (root.tag == tag)
        {
            return root;
        }

        GameObject temp = root;

        while (temp != null && temp.transform.parent != null)
        {
            temp = temp.transform.parent.gameObject;

            if (temp.tag == tag)
            {
                return temp;
            }
        }

        return null;
    }
}
