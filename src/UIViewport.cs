using UnityEngine;

/// <summary>
/// Attaching this script to an Orthographic camera lets you specify the viewport rectangle for it.
/// You can then use this viewport rectangle as the mask to crop an image.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
    /// <summary>
    /// Camera used to determine the origin of the viewport.
    /// </summary>

    public Camera sourceCamera;

    /// <summary>
    /// Upper-left corner of the table.
    /// </summary>

    public Transform topLeft;

    /// <summary>
    /// Lower-right table corner.
    /// </summary>

    public Transform bottomRight;

    /// <summary>
    /// Size to use when the viewport is at 100%.
    /// </summary>

    public float fullSize = 1f;

    Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            // Screen points with the origin at the bottom-left, which is why the rect's y comes
            // from the lower-right corner.
            Vector3 o = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 s = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Normalised viewport rect. On a 1000x800 screen, corners at (100,700) and (500,300)
            // give x 0.1, y 0.375, width 0.4, height 0.5.
            Rect r = new Rect(o.x / Screen.width, s.y / Screen.height,
                (s.x - o.x) / Screen.width, (o.y - s.y) / Screen.height);

            // The orthographic size follows the rect height. With fullSize 1, half-screen height
            // gives 0.5.
            float distance = fullSize * r.height;

            // Assigns only on change, so the camera is not re-set every frame.
            if (r != mCam.rect) mCam.rect = r;
            if (mCam.orthographicSize != distance) mCam.orthographicSize = distance;
        }
    }
}
