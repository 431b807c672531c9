/*
 * Runs an Animation only while the object is on screen. Start disables the animation, then adds a
 * child quad with no mesh, material or collider. The quad carries UIAnimationVisibilitySupport,
 * whose visibility callbacks switch the animation on and off.
 */
using UnityEngine;

public class UIAnimationController : MonoBehaviour
{
    Animation animation = null;
    UIAnimationVisibilitySupport ac;

    void Start()
    {
        animation = GetComponent<Animation>();
        EnableAnimation(false);
        GameObject CubeObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
        CubeObj.transform.SetParent(gameObject.transform, false);
        // The collider is removed so the helper quad has no physics presence.
        Destroy(CubeObj.GetComponent<MeshCollider>());
        CubeObj.GetComponent<MeshFilter>().sharedMesh = null;
        CubeObj.GetComponent<MeshRenderer>().sharedMaterial = null;
        UIAnimationVisibilitySupport ac = CubeObj.AddComponent<UIAnimationVisibilitySupport>();
        ac.Init(this);
    }

    public void EnableAnimation(bool enable)
    {
        if(animation != null)
        {
            animation.enabled = enable;
        }
    }
}

public class UIAnimationVisibilitySupport : MonoBehaviour
{
    /// <summary>
    /// The controller to switch; the callbacks do nothing until Init sets it.
    /// </summary>
    UIAnimationController a;
    public void Init(UIAnimationController av)
    {
        a = av;
    }

    void OnBecameVisible()
    {
        if (a != null)
        {
            a.EnableAnimation(true);
        }
    }

    void OnBecameInvisible()
    {
        if (a != null)
        {
            a.EnableAnimation(false);
        }
    }
}
