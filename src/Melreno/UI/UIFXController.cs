using BELNEZA;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BELNEZA.Keystone;

namespace Melreno.UI
{
    /// <summary>
    /// UI FX controller.
    /// </summary>
    [ExecuteInEditMode]
    public class UIFXController : MonoBehaviour
    {
        /// <summary>
        /// Because of ExecuteInEditMode, this only takes effect in play mode.
        /// </summary>
        public bool PlayOnEnable = false;
        [HideInInspector]
        public string ECString;
        [HideInInspector]
        public bool IsRenderTexture;
        [HideInInspector]
        public Vector2 TextureResolution = new Vector2(256f,256f);
        [HideInInspector]
        public Color TextureColor = Color.white;
        [HideInInspector]
        public GameObject ECParent;
        /// <summary>
        /// Base sorting order. Each occluding object gets the next value above it, e.g. 4 with
        /// three objects gives 5, 6 and 7.
        /// </summary>
        [HideInInspector]
        public int FXSortOrder = 4;
        [HideInInspector]
        public GameObject[] OccludingObjects; //list of objects this FX occludes


        /// <summary>
        /// Canvas changes are deferred to LateUpdate through this flag, so repeated toggles in one
        /// frame apply once.
        /// </summary>
        private bool _refreshOccludingObjects; // Flag to aid in the setting up of occluding object sorting orders.
        private bool _occludingObjectsToggled; // Flag to mark the occluding objects as on or off.
        private int _currentFXOrder; // Keeps track of the current order as we refresh each occluding object.

        // Callbacks.
        private List<Action> _completeActions = new List<Action>();

        // External cache variables.
        public RawImage RawImage { get; set; }

        private void Awake() 
        {
            // Defaults the effect parent to this object so direct effects always have somewhere to
            // load.
            if(ECParent == null)
            {
                ECParent = gameObject;
            }
        }

        private void OnEnable()
        {
            // OnEnable and OnDisable also run in the editor, so effect playback and cleanup are
            // limited to play mode.
            if (Application.isPlaying) 
            {
                if (PlayOnEnable) 
                {
                    PlayEC();
                }
            }
        }

        private void OnDisable()
        {
            if (Application.isPlaying) 
            {
                // The occluders are refreshed right away because a disabled component gets no
                // LateUpdate.
                SetOccludingState(false);
                RefreshOccludingObjects();
                StopEC();
            }
        }

        private void LateUpdate()
        {
            if(_refreshOccludingObjects)
            {
                _refreshOccludingObjects = false;
                RefreshOccludingObjects();
            }
        }

        /// <summary>
        /// Play the effect container at the default parent.
        /// </summary>
        public void PlayEC()
        {
            // Without an effect name nothing plays and no callbacks fire.
            if(string.IsNullOrEmpty(ECString))
            {
                return;
            }
            SetOccludingState(true);
            UIFXManager.Instance.PlayEC(this);
            // StartCoroutine requires this object to be active.
            StartCoroutine(PlayECRoutine());
        }

        /// <summary>
        /// Stop the effect container.
        /// </summary>
        public void StopEC()
        {
            if(UIFXManager.Instance != null)
            {
                UIFXManager.Instance.StopEC(this);
            }
            // Completion callbacks fire even if nothing was playing. They are cleared afterwards,
            // so the polling routine's later finish call finds none.
            OnECFinished();
        }

        /// <summary>
        /// Registers a callback to be called when the effecct finishes playing.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void RegisterCallback(Action callback)
        {
            // Null and duplicate callbacks are ignored, so each one fires at most once per
            // completion.
            if(callback == null || _completeActions.Contains(callback))
            {
                return;
            }
            _completeActions.Add(callback);
        }

        /// <summary>
        /// Unregisters the complete callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void UnregisterCallback(Action callback)
        {
            if(callback == null || !_completeActions.Contains(callback))
            {
                return;
            }
            _completeActions.Remove(callback);
        }

        /// <summary>
        /// Sets or removes canvas component (for rendering on top of UI)
        /// </summary>
        /// <param name="on">If set to <c>true</c> on.</param>
        public void SetOccludingState(bool on)
        {
            // Render-texture effects draw into a RawImage and need no sorting overrides. Without
            // occluders there is nothing to do.
            if (IsRenderTexture || OccludingObjects == null || OccludingObjects.Length == 0)
            {
                return;
            }
            // The counter is reset so each refresh numbers the occluders from FXSortOrder upward.
            _currentFXOrder = FXSortOrder;
            _refreshOccludingObjects = true;
            _occludingObjectsToggled = on;
        }

        /// <summary>
        /// Play the effect routine, stops when finished.
        /// </summary>
        /// <returns>The EC routine.</returns>
        private IEnumerator PlayECRoutine()
        {
            // Polls once a frame. IsECFinished is also true when the manager is not tracking this
            // controller, such as after PlayEC returned early.
            while(!UIFXManager.Instance.IsECFinished(this))
            {
                yield return null;
            }
            UIFXManager.Instance.StopEC(this);
            OnECFinished();
        }

        /// <summary>
        /// To be called when the attached effect has finished.
        /// </summary>
        private void OnECFinished()
        {
            SetOccludingState(false);
            // Callbacks are one-shot: the list is cleared after each completion, so they must be
            // registered again for each play.
            for(int i = 0; i < _completeActions.Count; ++i)
            {
                if (_completeActions[i] != null)
                {
                    _completeActions[i]();
                }
            }
            _completeActions.Clear();
        }

        /// <summary>
        /// Refreshes the occluding objects.
        /// </summary>
        private void RefreshOccludingObjects()
        {
            if (IsRenderTexture || OccludingObjects == null || OccludingObjects.Length == 0)
            {
                return;
            }
            for (int i = 0; i < OccludingObjects.Length; ++i)
            {
                if (OccludingObjects[i] == null)
                {
                    continue;
                }
                Canvas canvas = OccludingObjects[i].GetComponent<Canvas>();
                GraphicRaycaster gRaycaster = OccludingObjects[i].GetComponent<GraphicRaycaster>();
                if (_occludingObjectsToggled)
                {
                    // An overriding Canvas lifts this object above the effect. The
                    // GraphicRaycaster lets graphics under that nested canvas still receive
                    // clicks.
                    if (canvas == null)
                    {
                        canvas = OccludingObjects[i].AddComponent<Canvas>();
                    }
                    canvas.overrideSorting = true;
                    ++_currentFXOrder;
                    canvas.sortingOrder = _currentFXOrder;
                    if (gRaycaster == null)
                    {
                        gRaycaster = OccludingObjects[i].AddComponent<GraphicRaycaster>();
                    }
                }
                else
                {
                    // The raycaster goes before the canvas because GraphicRaycaster requires a
                    // Canvas on the same object.
                    if (gRaycaster != null)
                    {
                        // Destroy is not allowed in edit mode, so DestroyImmediate is used there.
                        if (Application.isPlaying)
                        {
                            Destroy(gRaycaster);
                        }
                        else
                        {
                            DestroyImmediate(gRaycaster);
                        }
                    }
                    if (canvas != null)
                    {
                        if (Application.isPlaying)
                        {
                            Destroy(canvas);
                        }
                        else
                        {
                            DestroyImmediate(canvas);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether an effect container with the specified filename exists.
        /// </summary>
        /// <returns><c>true</c> if an effect container with the specified filename exists; otherwise, <c>false</c>.</returns>
        /// <param name="name">Filename.</param>
        public static bool ECExists(string name)
        {
            if(AssetManager.useBundles)
            {
                AssetBundle bundle = null;
                AssetManager.Instance.GetBundle("fx_bundle", out bundle);
                // Bundle entry names are matched in lower case. The file check below uses the name
                // as given.
                string path = "assets/bundles/fx_bundle/ec/" + name.ToLower() + ".prefab";
                if (bundle != null && bundle.Contains (path)) 
                {
                    return true;
                }
                return false;
            }
            else
            {
                return File.Exists(AssetManager.Instance.GetBundlePath() + "fx_bundle/ec/" + name + ".prefab");
            }
        }
    }
}
