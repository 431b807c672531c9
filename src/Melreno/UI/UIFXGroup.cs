/*
 * Holds one FX container and a camera that renders it into a render texture created on first use.
 * Controllers' RawImages display that texture, and it is released and destroyed together with the
 * group.
 */
using UnityEngine;

namespace Melreno.UI
{
public class UIFXGroup : MonoBehaviour
{
    [SerializeField]
    private Camera UIFXCamera;
    [SerializeField]
    private GameObject FXContainer;

    private RenderTexture _renderTexture;

    private void OnDestroy()
    {
        if (_renderTexture == null)
        {
            return;
        }

        // The camera is detached before the texture is released so that it no longer targets it.
        if (UIFXCamera != null && UIFXCamera.targetTexture == _renderTexture)
        {
            UIFXCamera.targetTexture = null;
        }

        _renderTexture.Release();
        Destroy(_renderTexture);
        _renderTexture = null;
    }

    public GameObject GetFXContainer()
    {
        return FXContainer;
    }

    public void SetUpRenderTexture(Vector2 resolution)
    {
        // Created only once, so a later call with a different resolution keeps the first size.
        if (_renderTexture == null)
        {
            _renderTexture = new RenderTexture((int) resolution.x, (int) resolution.y, 0, RenderTextureFormat.Default);
        }

        if (UIFXCamera.targetTexture != _renderTexture)
        {
            UIFXCamera.targetTexture = _renderTexture;
        }
    }

    public void SetRawImageTexture(UIFXController controller)
    {
        if (controller == null)
        {
            return;
        }

        var controllerRawImage = controller.RawImage;
        if (controllerRawImage == null)
        {
            return;
        }

        // The controller's TextureResolution matters only if the texture does not exist yet.
        SetUpRenderTexture(controller.TextureResolution);
        controllerRawImage.texture = _renderTexture;
    }
}

}// Melreno.UI
