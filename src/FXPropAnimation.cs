/*
 * Plays the prop's Animation on Start and, in play mode, removes the prop once that animation
 * stops. A prop with an id goes through FXPropManager by id, which destroys it; one without is
 * dropped from the no-id list and destroyed directly. An Animation component is needed on the same
 * object.
 */
using UnityEngine;

public class FXPropAnimation : MonoBehaviour {

    FXProp propInfo;
    Animation anim;

    public bool destroyOnAnimEnd = true;

    public void Start()
    {
        propInfo = this.GetComponent<FXProp>();
        anim = this.GetComponent<Animation>();
        anim.Play();
    }

    public void Update()
    {

        if (anim && !anim.isPlaying && Application.isPlaying)
        {

            if (propInfo == null)
            {
                Debug.LogError("Not a prop! No FXProp");
                GameObject.Destroy(this.gameObject);
            }
            else if (string.IsNullOrEmpty(propInfo.propId))
            {
                // A prop registered without an id is kept in the manager's no-id list instead.
                FXPropManager.Instance.NoIdPropList.Remove(propInfo);
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                FXPropManager.Instance.UnRegisterPropById(propInfo.propId);
            }

        }

    }

}
