/*
 * Forces props' renderers on or off. Each Update sets a prop's main renderer, and its child
 * renderers when asked, to the desired propEnable value whenever they differ. Renderers are looked
 * up lazily and are not serialized, so they are fetched again after loading.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class FXPropController : MonoBehaviour {

    [System.Serializable]
    public class FXPropState
    {
        /// <summary>
        /// The prop whose renderers are controlled; entries with no transform are skipped.
        /// </summary>
        public Transform propTransform;
        /// <summary>
        /// When set, every renderer under the prop follows propEnable too; GetComponentsInChildren
        /// includes the main renderer among them.
        /// </summary>
        public bool propChildUpdate = false;
        [System.NonSerialized]
        public Renderer RendererMain = null;
        [System.NonSerialized]        
        public Renderer[] childRenderer = null;
        public bool propEnable = true;
    }

    public List<FXPropState> propList = new List<FXPropState>();

    public List<bool> storeState = new List<bool>();

    public void Awake() { 

        // When started from the menu, a controller with no props removes itself.
        if (Setup.fromMenu) {
            if (propList.Count == 0) {
                //Shouldnt happen a blank should not have been saved from moves
                Destroy(this);
            }
        }
    }

    public void RestorePropStates()
    {
        for (int i = 0; i < propList.Count; ++i)
        {
            FXPropState pState = propList[i];

            if (pState != null && pState.propTransform != null)
            {
                if (pState.RendererMain != null)
                {
                    // Only entries whose renderer has already been fetched are set back to
                    // enabled, and the next Update applies the change.
                    pState.propEnable = true;
                }
            }
        }


    }

    void StorePropStates()
    {

        // Holds only renderer states that differ from propEnable, so its indices do not line up
        // with propList.
        storeState.Clear();

        for (int i = 0; i < propList.Count; ++i)
        {
            FXPropState pState = propList[i];

            if (pState != null && pState.propTransform != null)
            {
                if (pState.RendererMain == null)
                {
                    pState.RendererMain = pState.propTransform.gameObject.GetComponent<Renderer>();
                    pState.childRenderer = pState.propTransform.gameObject.GetComponentsInChildren<Renderer>();
                }

                if (pState.RendererMain != null && pState.RendererMain.enabled != pState.propEnable)
                {
                    storeState.Add(pState.RendererMain.enabled);
                }
            }
        }
    }

    void Update()
    {
        for (int i = 0; i < propList.Count; ++i)
        {
            FXPropState pState = propList[i];

            if (pState != null && pState.propTransform != null)
            {
                // A prop without a Renderer on its own object is looked up again every frame and
                // otherwise left alone.
                if (pState.RendererMain == null)
                {
                    pState.RendererMain = pState.propTransform.gameObject.GetComponent<Renderer>();
                    pState.childRenderer = pState.propTransform.gameObject.GetComponentsInChildren<Renderer>();
                }
                if (pState.RendererMain != null && pState.RendererMain.enabled != pState.propEnable)
                {
                    pState.RendererMain.enabled = pState.propEnable;
                    // Child renderers are switched only when the main renderer differs, so
                    // children changed on their own are not corrected.
                    if (pState.propChildUpdate && pState.childRenderer != null)
                    {
                        for (int j = 0; j < pState.childRenderer.Length; j++)
                        {
                            pState.childRenderer[j].enabled = pState.propEnable;
                        }
                    }
                }
            }
        }
    }
}
