/*
 * Plays and stops effect containers for UIFXController components through a singleton that is
 * found or loaded on first use. A plain controller gets its effect loaded under its own ECParent.
 * A render-texture controller shares one UIFXGroup and FX with every controller that uses the same
 * effect name and resolution, and shows it through a RawImage parented under itself.
 * _fxControllerDict maps each playing controller to its config, _renderFxDict maps each render key
 * to the shared config, and StopEC tears a shared group down only when its last controller stops.
 */
using BELNEZA;
using Hail.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Melreno.UI
{
    /// <summary>
    /// UI FX manager.
    /// </summary>
    [ExecuteInEditMode]
    public class UIFXManager : MonoBehaviour
    {
        // Constants.
        private const string FX_GROUP_PREFAB_PATH = "Melreno/FX/UIFXGroup";
        private const string UI_FX_RAW_IMAGE_PATH = "Melreno/FX/UIFXRawImage";
        private const string FX_MANAGER_DEFAULT_PATH = "Melreno/FX/UIFXManager";
        /// <summary>
        /// Vertical spacing between render groups.
        /// </summary>
        private const int RENDER_CAMERA_OFFSET = 100;

        // Serializable Fields.
        [SerializeField]
        private Transform FXGroupContainer;

        // Cached Variables.
        private static UIFXManager _instance;
        public static UIFXManager Instance
        {
            get
            {
                // Looks first for an existing object named UIFXManager. A loaded fallback is
                // renamed to match so that later lookups find it, and it is kept out of scenes
                // saved in the editor.
                if (_instance == null)
                {
                    GameObject FXManagerGO = GameObject.Find("UIFXManager");
                    if (FXManagerGO == null)
                    {
                        FXManagerGO = UIPrefabsManager.Load(FX_MANAGER_DEFAULT_PATH, false, true, false, false);
                        FXManagerGO.name = "UIFXManager";
                        FXManagerGO.hideFlags = HideFlags.DontSaveInEditor;
                    }
                    if (Application.isPlaying) 
                    {
                        // Applied only in play mode; in edit mode the object stays in the current
                        // scene.
                        DontDestroyOnLoad(FXManagerGO);
                    }
                    _instance = FXManagerGO.GetComponent<UIFXManager>();
                }
                return _instance;
            }
        }

        // Keeps track of the effect containers and the UI element that renders it.
        private Dictionary<UIFXController, FXConfig> _fxControllerDict = new Dictionary<UIFXController, FXConfig>();

        // Keeps track of all instantiated fxs used for effects with a render texture.
        private Dictionary<string, FXConfig> _renderFxDict = new Dictionary<string, FXConfig>();

        /// <summary>
        /// Shared between controllers for render-texture effects. YPosition records the group's
        /// height so that GetAvailableYPosition can avoid it.
        /// </summary>
        private class FXConfig
        {
            public FX FX;
            public UIFXGroup FXGroup;
            public int YPosition;

            public void SetRawImageTexture(UIFXController controller)
            {
                if (FXGroup == null)
                {
                    return;
                }
                FXGroup.SetRawImageTexture(controller);
            }
        }

        public void PlayEC(UIFXController controller)
        {
            if (controller == null || string.IsNullOrEmpty(controller.ECString))
            {
                return;
            }

            // Playing a controller that is already registered restarts it. The old registration is
            // stopped first, so the Add calls below never see a duplicate key.
            if (_fxControllerDict.ContainsKey(controller))
            {
                StopEC(controller);
            }

            if (controller.IsRenderTexture)
            {
                // Done before the lookup so that a controller joining an existing group has a
                // RawImage to receive the shared texture.
                SetUpRenderTexture(controller);
                // For example, two controllers playing the same effect at 256 by 256 build the
                // same key and share one FX, while a third at 512 by 512 gets its own group.
                string renderKey = controller.ECString + controller.TextureResolution;
                if (_renderFxDict.ContainsKey(renderKey))
                {
                    _renderFxDict[renderKey].SetRawImageTexture(controller);
                    _fxControllerDict.Add(controller, _renderFxDict[renderKey]);
                    return;
                }

                int yPosition = GetAvailableYPosition();

                var uiFXGroup = UIPrefabsManager.Load<UIFXGroup>(FX_GROUP_PREFAB_PATH);
                uiFXGroup.transform.SetParent(FXGroupContainer, false);
                uiFXGroup.transform.localPosition = new Vector3(0, yPosition, 0);

                var fxContainer = uiFXGroup.GetFXContainer();
                var fx = FXManager.Instance.LoadFX(controller.ECString, fxContainer, AssetManager.AssetStorage.TEMPORARY, true);
                // On a failed load nothing is registered, so IsECFinished reports true and the
                // controller's PlayECRoutine ends at once.
                if (fx == null)
                {
                    Destroy(uiFXGroup.gameObject);
                    return;
                }
                fx.Play();

                var fxConfig = new FXConfig { FX = fx, FXGroup = uiFXGroup, YPosition = yPosition };
                fxConfig.SetRawImageTexture(controller);
                _renderFxDict.Add(renderKey, fxConfig);

                _fxControllerDict.Add(controller, fxConfig);
            }
            else // If the FXController is a bare bone effect, then we don't need a render texture.
            {
                // This path registers the controller even when LoadFX returns null, and StopEC
                // then only removes the entry.
                if (controller.ECParent == null)
                {
                    return;
                }
                FXConfig fxConfig = new FXConfig();
                fxConfig.FX = FXManager.Instance.LoadFX(controller.ECString, controller.ECParent, AssetManager.AssetStorage.TEMPORARY, false);
                if (fxConfig.FX != null)
                {
                    fxConfig.FX.Play();
                }
                _fxControllerDict.Add(controller, fxConfig);
            }
        }

        public void StopEC(UIFXController controller)
        {
            if (!_fxControllerDict.ContainsKey(controller))
            {
                return;
            }
            // A config without an FX is only unregistered.
            if (_fxControllerDict[controller].FX == null)
            {
                _fxControllerDict.Remove(controller);
                return;
            }

            if (controller.IsRenderTexture)
            {
                var fxConfig = _fxControllerDict[controller];
                bool stillInUse = false;
                // Scans the other controllers for one that points at the same shared config.
                foreach (var fxController in _fxControllerDict.Keys)
                {
                    if (fxController == controller)
                    {
                        continue;
                    }
                    if (_fxControllerDict[fxController] != fxConfig) 
                    {
                        continue;
                    }
                    stillInUse = true;
                    break;
                }
                if (stillInUse)
                {
                    // While others still use the FX, only this controller's RawImage object is
                    // destroyed and the group keeps playing.
                    if (controller.RawImage != null)
                    {
                        controller.RawImage.texture = null;
                        Destroy(controller.RawImage.gameObject);
                    }
                }
                else
                {
                    // For the last user, looping is turned off before stopping, and then the whole
                    // group and its render key are removed. The key is rebuilt from the
                    // controller, so it matches only if ECString and TextureResolution are
                    // unchanged since PlayEC.
                    _fxControllerDict[controller].FX.loop = false;
                    _fxControllerDict[controller].FX.Stop();
                    Destroy(_fxControllerDict[controller].FXGroup.gameObject);
                    _renderFxDict.Remove(controller.ECString + controller.TextureResolution);
                }
            }
            else
            {
                _fxControllerDict[controller].FX.loop = false;
                _fxControllerDict[controller].FX.Stop();
            }
            _fxControllerDict.Remove(controller);
        }

        public bool IsECFinished(UIFXController controller)
        {
            if (!_fxControllerDict.ContainsKey(controller) || _fxControllerDict[controller].FX == null)
            {
                return true;
            }
            // An effect counts as finished only when the FX reports completion and is not in the
            // PLAYING state.
            return _fxControllerDict[controller].FX.HasFinished() && _fxControllerDict[controller].FX.currentState != FXBase.FXState.PLAYING;
        }

        /// <summary>
        /// Creates a new raw image game object
        /// </summary>
        /// <param name="controller">Controller.</param>
        private void SetUpRenderTexture(UIFXController controller)
        {
            if (!controller.IsRenderTexture)
            {
                return;
            }

            // An existing RawImage is kept, so repeated plays reuse the same image object.
            if(controller.RawImage != null)
            {
                return;
            }

            controller.RawImage = UIPrefabsManager.Load<RawImage>(UI_FX_RAW_IMAGE_PATH);
            if(controller.RawImage == null)
            {
                return;
            }
            controller.RawImage.transform.SetParent(controller.transform, false);
            controller.RawImage.color = controller.TextureColor;
        }

        /// <summary>
        /// Calculates the available y position.
        /// </summary>
        /// <returns>The available y position.</returns>
        private int GetAvailableYPosition()
        {
            // Pairs each used height with the slot sequence 0, 100, 200 and so on, one slot per
            // existing group.
            List<int> existingPositions = new List<int>();
            List<int> newPositions = new List<int>();
            int count = 0;
            foreach(FXConfig fxConfig in _renderFxDict.Values)
            {
                existingPositions.Add(fxConfig.YPosition);
                newPositions.Add(count * RENDER_CAMERA_OFFSET);
                count++;
            }
            if(newPositions.Count <= 0)
            {
                return 0;
            }
            // After sorting, the first slot whose expected height is missing is free. For example,
            // used heights 0 and 200 give slots 0 and 100; at index 1, 200 differs from 100, so
            // 100 is returned.
            existingPositions.Sort();
            for(int i = 0; i < existingPositions.Count; ++i)
            {
                if (existingPositions[i] != newPositions[i])
                {
                    return newPositions[i];
                }
            }
            // When there is no gap, the next slot follows the last one: with heights 0 and 100 in
            // use, 200 is returned. With no groups at all, 0 was already returned above.
            return newPositions[newPositions.Count - 1] + RENDER_CAMERA_OFFSET;
        }
    }
}
