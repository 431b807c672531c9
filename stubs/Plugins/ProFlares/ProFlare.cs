// Plug-in stand-in for ProFlares (lens flares): a flare and its batch keep the values set on them and draw nothing.
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public float GlobalScale = 100f;
    public float GlobalBrightness = 1f;
    public Color GlobalTintColor = Color.white;
}

public class ProFlareBatch : MonoBehaviour
{
    public Camera GameCamera;
    public Camera FlareCamera;

    public void SwitchCamera(Camera newCamera)
    {
        GameCamera = newCamera;
    }

    public void ForceRefresh()
    {
    }
}
