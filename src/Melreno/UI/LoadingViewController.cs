using UnityEngine;
using Hail.UI;

namespace Melreno.UI
{
    /// <summary>
    /// Controller to manage the loading view.
    /// </summary>
    public class LoadingViewController : WindowController
    {
        [SerializeField]
        private BELNEZA.Keystone.UI.NonDrawingGraphic InputBlocker;

        /// <summary>
        /// Toggles the input block.
        /// </summary>
        /// <param name="on">If set to <c>true</c> on.</param>
        public void ToggleInputBlock(bool on)
        {
            // With raycastTarget on, the blocker catches UI raycasts, so elements beneath it get
            // no input.
            InputBlocker.raycastTarget = on;
        }
    }
}
