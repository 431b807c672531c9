// Plug-in stand-in for PigeonCoopToolkit's trails: a trail keeps its settings and draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    [System.Serializable]
    public class PCTrailRendererData
    {
        public float Lifetime = 1f;
    }

    public class SmoothTrail : MonoBehaviour
    {
        public bool Emit = true;
        public PCTrailRendererData TrailData = new PCTrailRendererData();

        /// <summary>Drops the trail's points; there are none to drop.</summary>
        public void CheapClear(Transform origin)
        {
        }
    }
}
