/*
 * Shows, hides, reorders and tints a dimmer overlay object and its Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{
    public class DimmerController : MonoBehaviour
    {
        public GameObject DimmerObject;
        public Image DimmerImage;

        /// <summary>
        /// Starts every instance with the dimmer hidden. EnableDimmer(true) must be called before
        /// the dimmer appears.
        /// </summary>
        public void Awake()
        {
            EnableDimmer(false);
        }

        /// <summary>
        /// Enables or disables the dimmer.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void EnableDimmer(bool enable)
        {
            DimmerObject.SetActive(enable);
        }

        public void SetAsLastSibling()
        {
            // As the last sibling, the dimmer draws on top of every other child of its parent.
            DimmerObject.transform.SetAsLastSibling();
        }

        public void SetDimmerOpacity(float opacity)
        {
            // Keeps the image's RGB and replaces only its alpha. For example, opacity 0.5 leaves
            // black as (0, 0, 0, 0.5).
            Color currentColor = new Color(DimmerImage.color.r, DimmerImage.color.g, DimmerImage.color.b, opacity);
            DimmerImage.color = currentColor;
        }
    }
}
