/*
 * Component that registers with FXManager on Awake or Reset and unregisters on destroy, in edit
 * mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FXMessageListener : MonoBehaviour
{
    private void Awake()
    {
        FXManager.Instance.RegisterMessageListener(this);
    }

    private void Reset()
    {
        FXManager.Instance.RegisterMessageListener(this);
    }

    private void OnDestroy()
    {
        FXManager.Instance.UnRegisterMessageListener(this);
    }
}
