// Plug-in stand-in for Unity's standard-assets image effects: the post-effect base, which finds every effect supported and draws nothing itself.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources()
        {
            return isSupported;
        }

        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return true;
        }

        /// <summary>The material to draw with: m2Create if it uses the shader, else a new one; null without a shader.</summary>
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (s == null)
            {
                enabled = false;
                return null;
            }
            if (m2Create != null && m2Create.shader == s) return m2Create;
            return new Material(s);
        }

        /// <summary>Turns the effect off, as on a device without support.</summary>
        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
            enabled = false;
        }
    }
}
