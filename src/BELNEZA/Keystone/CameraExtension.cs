using UnityEngine;

namespace BELNEZA.Keystone
{
    /// <summary>
    /// Returns the correct horizontal field of view for the camera
    /// </summary>
    public static class CameraExtension
    {
        /// <summary>
        /// Works out the horizontal angle from the vertical FOV and aspect: hfov =
        /// 2·atan(tan(vfov/2)·aspect). For a vertical 60° and an aspect of 16/9 this gives about
        /// 91.5°.
        /// </summary>
        public static float HorizontalFieldOfView(this Camera camera)
        {
            float radianVerticalFoV = camera.fieldOfView * Mathf.Deg2Rad;
            float horzFoVRad = 2f * Mathf.Atan(Mathf.Tan(radianVerticalFoV / 2f) * camera.aspect);
            float deg = Mathf.Rad2Deg * horzFoVRad;

            return deg;
        }
    }
}
