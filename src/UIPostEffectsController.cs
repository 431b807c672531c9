/*
 * Replaces the back layers of a stacked UI with a blurred snapshot while a popup is shown.
 * PrepareToBlur picks UI or in-game blur settings and supplies the layer stack and target image.
 * BlurBackground then hides the current and higher layers and sets captureFrame, so the next
 * OnPreRender sends the UI camera into blurredBackground and OnPostRender shows that capture on
 * the dimmer image. IterativelyBlurBackground then blurs it in place over several frames,
 * ping-ponging with a temporary texture, while the back layers are hidden and the post-effects
 * camera is disabled. UnBlurBackground restores the layers, the camera and the dimmer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// OnPreRender and OnPostRender are only called because this component sits on a camera, which
/// RequireComponent guarantees for the GetComponent call in Start.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UIPostEffectsController : MonoBehaviour
{
    private List<Image> imagesToHide;
    private List<TextMeshProUGUI> textsToHide;
    private List<Image> imagesFromPopup;
    private List<TextMeshProUGUI> textsFromPopup;

    /// <summary>
    /// Camera carrying the PostEffectsController; disabled while the blurred image is shown and
    /// re-enabled by UnBlurBackground.
    /// </summary>
    private Camera superCamComponent;
    private Camera uiCamComponent;
    /// <summary>
    /// Image that displays the blurred texture; PrepareToBlur can swap it for a caller-supplied
    /// image, deactivating the previous one.
    /// </summary>
    private Image dimmerComponent;

    private GameObject uiCameraCopyObject;
    private Camera uiCameraCopy;

    /// <summary>
    /// Layer roots ordered back to front, supplied by PrepareToBlur; the Hide and Show helpers
    /// index into it, so it must be set before BlurBackground runs.
    /// </summary>
    private GameObject[] uiLayerGameObjects;
    private int uiCurrentLayerIndex = -1; //The current layer is the top one. Index increases with the number of the layer, so 0 is farthest back, n is the last one.

    /// <summary>
    /// Capture and blur target. The object is allocated once and only Released on unblur, so later
    /// blurs reuse it at its first-allocated size.
    /// </summary>
    private RenderTexture blurredBackground;
    private PostEffectsController postEffectsController;
    /// <summary>
    /// Set when InitializeBlurTexture had to enable a disabled PostEffectsController for the copy,
    /// so that OnPostRender switches it back off.
    /// </summary>
    private bool disablePFXControllerAfterCopy = false;

    /// <summary>
    /// Inspector triggers: Update runs the matching method once and clears the flag.
    /// </summary>
    public bool Blur;
    public bool UnBlur;

    /// <summary>
    /// blurIsOn holds from the first BlurBackground call until UnBlurBackground; captureFrame holds
    /// only between that first call and the next OnPostRender.
    /// </summary>
    private bool blurIsOn = false;
    private bool captureFrame = false;

    /// <summary>
    /// Working settings, overwritten from the ui_ or game_ presets by PrepareToBlur.
    /// </summary>
    private float blurSize = 1.0f;
    private float blurFade = 0.5f;
    private int blurIterations = 4;
    private float bloomColorIntensity = 1.0f;

    /// <summary>
    /// Screen size is divided by this for the blur texture, e.g. 1920x1080 with 4 gives 480x270.
    /// </summary>
    private int rtDivisor = 4;
    private int rtW;
    private int rtH;
    private RenderTextureFormat rtFormat;

    private static UIPostEffectsController instance = null;

    private Shader pfxShader;
    private Shader dimmerShader;
    private Material pfxMaterial;
    private Material dimmerMaterial;

    private Color bloomColor = Color.white;

    /// <summary>
    /// Presets for popups over menus (ui_) and in gameplay (game_); the game preset runs fewer
    /// iterations on a half-resolution texture instead of a quarter-resolution one.
    /// </summary>
    [Range(0.25f, 5.5f)]
    public float ui_blurSize = 3.0f;
    [Range(0.0f, 1.0f)]
    public float ui_blurFade = 0.5f;
    [Range(1, 8)]
    public int ui_blurIterations = 4;
    [Range(0.0f, 10.0f)]
    public float ui_bloomColorIntensity = 1.0f;
    [Range(1, 4)]
    public int ui_rtDivisor = 4;

    [Range(0.25f, 5.5f)]
    public float game_blurSize = 2.0f;
    [Range(0.0f, 1.0f)]
    public float game_blurFade = 1.0f;
    [Range(1, 8)]
    public int game_blurIterations = 2;
    [Range(0.0f, 10.0f)]
    public float game_bloomColorIntensity = 1.0f;
    [Range(1, 4)]
    public int game_rtDivisor = 2;

    public static UIPostEffectsController Instance { get { return instance; } }

    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    private Image loadingLayerImage;

    // Use this for initialization
    void Start()
    {
        uiCamComponent = GetComponent<Camera>();
        instance = this;
        // Blur-pass shader; pfxMaterial is only built when it is found.
        pfxShader = Shader.Find("BELNEZA/BELNEZA_PostEffectsBg");
        if (pfxShader == null)
        {
           Debug.LogError("Could not find shader");
        }
        else // setup material for use
        {
            pfxMaterial = new Material(pfxShader);
        }

        // Assigned to the dimmer's copied material, so the blurred image is drawn with this shader
        // instead of the dimmer's own.
        dimmerShader = Shader.Find("BELNEZA/UI/NoBlend");
        if (dimmerShader == null)
        {
            Debug.LogError("Could not find shader");
        }

        //Find the loading layer (if any)
        GameObject loadingLayerRoot = BELNEZA.Keystone.Utils.FindGameObject("LoadingLayer", transform.parent.gameObject, true, false);
        if (loadingLayerRoot != null)
        {
            loadingLayerImage = loadingLayerRoot.GetComponent<Image>();
        }

        // Allocated with whatever rtDivisor is current when Start runs (4 unless PrepareToBlur
        // came first); later presets change rtW and rtH but not this texture's size.
        CreateBlurredBackgroundTexture();

        // Now setup the other render buffers and copy objects
        if (uiCamComponent == null) { uiCamComponent = FindUICam(); }
        if (dimmerComponent == null) { dimmerComponent = FindDimmer(); }
        if (superCamComponent == null) { superCamComponent = FindSuperCam(); }

        // The dimmer's material is copied so that the swapped shader and texture do not touch the
        // original material.
        if (dimmerMaterial == null && dimmerComponent != null)
        {
            dimmerMaterial = new Material(dimmerComponent.material);
            dimmerMaterial.name = "Blurred BG Material";
            dimmerMaterial.shader = dimmerShader;
        }
    }

    /// <summary>
    /// Must precede BlurBackground. It copies the chosen preset into the working fields and records
    /// the layer stack. currentLayer marks the first layer kept sharp, and lower indices end up in
    /// the blurred background.
    /// </summary>
    public void PrepareToBlur(GameObject[] layers, int currentLayer, Image targetImage, bool inGame = false)
    {
        if (inGame)
        {
            blurSize = game_blurSize;
            blurFade = game_blurFade;
            blurIterations = game_blurIterations;
            bloomColorIntensity = game_bloomColorIntensity;
            rtDivisor = game_rtDivisor;
        }
        else
        {
            blurSize = ui_blurSize;
            blurFade = ui_blurFade;
            blurIterations = ui_blurIterations;
            bloomColorIntensity = ui_bloomColorIntensity;
            rtDivisor = ui_rtDivisor;
        }
        uiLayerGameObjects = layers;
        uiCurrentLayerIndex = currentLayer;

        // A null targetImage keeps the current dimmer.
        if(targetImage != null)
        {
            if (dimmerComponent != null && dimmerComponent != targetImage)
            {
                dimmerComponent.gameObject.SetActive(false);
            }
            dimmerComponent = targetImage;
        }
    }

    /// <summary>
    /// Hides the layer by giving it a CanvasGroup with alpha 0 that does not block raycasts, adding
    /// one if it is missing.
    /// </summary>
    private void HideLayer(GameObject go)
    {
        if (go != null)
        {
            CanvasGroup cg = go.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = go.AddComponent<CanvasGroup>();
            }
            if (cg != null)
            {
                cg.alpha = 0;
                cg.blocksRaycasts = false;
                cg.ignoreParentGroups = false;
                cg.interactable = true;
            }
        }
    }

    /// <summary>
    /// Removes whatever CanvasGroup the layer has, so a CanvasGroup it carried before HideLayer is
    /// lost too; Destroy takes effect at the end of the frame.
    /// </summary>
    private void ShowLayer(GameObject go)
    {
        if (go != null)
        {
            CanvasGroup cg = go.GetComponent<CanvasGroup>();
            if (cg != null)
            {
                Destroy(cg);
            }
        }
    }

    /// <summary>
    /// Covers the layer at uiCurrentLayerIndex and every layer above it, e.g. layers 3 and 4 when
    /// there are 5 layers and the index is 3.
    /// </summary>
    private void HideCurrentLayer()
    {
        for (int layer = uiCurrentLayerIndex; layer < uiLayerGameObjects.Length; layer++)
        {
            HideLayer(uiLayerGameObjects[layer]);
        }
    }

    private void ShowCurrentLayer()
    {
        for (int layer = uiCurrentLayerIndex; layer < uiLayerGameObjects.Length; layer++)
        {
            ShowLayer(uiLayerGameObjects[layer]);
        }
    }

    /// <summary>
    /// Covers the layers below the current index, e.g. 0 to 2 for index 3.
    /// </summary>
    private void HideBackLayers()
    {
        for (int layer = 0; layer < uiCurrentLayerIndex; layer++)
        {
            HideLayer(uiLayerGameObjects[layer]);
        }
    }
    private void ShowAllLayers()
    {
        for (int layer = 0; layer < uiLayerGameObjects.Length; layer++)
        {
            ShowLayer(uiLayerGameObjects[layer]);
        }
    }

    void CreateBlurredBackgroundTexture()
    {
        // Integer division, e.g. 1080 / 4 = 270.
        rtW = Screen.width / rtDivisor;
        rtH = Screen.height / rtDivisor;
        rtFormat = RenderTextureFormat.ARGB32;

        // Set the rendertexture which will be used for blurring.
        if (blurredBackground == null)
        {
            blurredBackground = new RenderTexture(rtW, rtH, 24, rtFormat);
        }
        if (blurredBackground == null)
        {
            rtDivisor *= 2;
            rtW = Screen.width / rtDivisor;
            rtH = Screen.height / rtDivisor;
            blurredBackground = new RenderTexture(rtW, rtH, 24, rtFormat);
        }
    }

    /// <summary>
    /// The first call starts a capture. A later call, made while the blur is on and the capture has
    /// finished, reapplies layer visibility and the dimmer material, e.g. after PrepareToBlur
    /// changed the current layer or image.
    /// </summary>
    public void BlurBackground()
    {
        if (!blurIsOn)
        {
            if (postEffectsController == null) { postEffectsController = FindPostEffectsController(); }

            CreateBlurredBackgroundTexture();

            if (uiCamComponent == null) { uiCamComponent = FindUICam(); }
            if (dimmerComponent == null) { dimmerComponent = FindDimmer(); }

            if (dimmerComponent != null)
            {
                // The dimmer is hidden so it does not appear in the captured frame.
                dimmerComponent.gameObject.SetActive(false);
            }

            // The current and higher layers are hidden before the capture, so the snapshot holds
            // only the back layers.
            HideCurrentLayer();
            StartCoroutine(InitializeBlurTexture());
            // Tells the next OnPreRender and OnPostRender pair to render into blurredBackground.
            captureFrame = true;
            // HUD optimizations stay paused until UnBlurBackground resumes them.
            RenderGlobals.PauseHudOptimizations(true);
        }
        else if (!captureFrame)
        {
            HideBackLayers();
            ShowCurrentLayer();

            if (dimmerComponent != null)
            {
                if(dimmerMaterial == null)
                {
                    dimmerMaterial = new Material(dimmerComponent.material);
                    dimmerMaterial.name = "Blurred BG Material";
                    dimmerMaterial.shader = dimmerShader;
                }
                
                dimmerMaterial.SetTexture("_MainTex", blurredBackground);
                dimmerComponent.material = dimmerMaterial;
                dimmerComponent.color = Color.white;
                dimmerComponent.gameObject.SetActive(true);
            }
        }

        blurIsOn = true;
    }

    /// <summary>
    /// When no blur is on, only the flag is cleared.
    /// </summary>
    public void UnBlurBackground()
    {
        if (blurIsOn)
        {
            EnableSuperCam(true);
            // Frees the texture's GPU memory but keeps the object for the next blur.
            ReleaseBlurredBackground();
            ShowAllLayers();

            if (dimmerComponent == null) { dimmerComponent = FindDimmer(); }

            if (dimmerComponent != null)
            {
                // With its material cleared, the Image falls back to its default material.
                dimmerComponent.material = null;
                dimmerComponent.gameObject.SetActive(false);
            }
            RenderGlobals.PauseHudOptimizations(false);
        }
        blurIsOn = false;
    }

    // Render the scene to be blurred before blurring
    void OnPreRender()
    {
        if (captureFrame)
        {
            // Redirecting the UI camera's target for this one frame captures the scene into
            // blurredBackground instead of the screen.
            uiCamComponent.targetTexture = blurredBackground;
        }
    }

    //
    // Blur the scene and then present it on the popup panel
    //
    void OnPostRender()
    {
        if (captureFrame)
        {
            // The target is restored and the capture is blitted to the screen so this frame still
            // shows an image; captureFrame is then cleared so the capture happens only once.
            uiCamComponent.targetTexture = null;
            Graphics.Blit(blurredBackground, null);
            captureFrame = false;
            PresentBlurredBackground();

            if (disablePFXControllerAfterCopy)
            {
                postEffectsController.enabled = false;
            }
            disablePFXControllerAfterCopy = false;
        }
    }

    /// <summary>
    /// Puts the capture on the dimmer and keeps the current layers sharp. It then disables the
    /// post-effects camera and hides the back layers, which the blurred image now stands in for,
    /// and blurs the image over the following frames.
    /// </summary>
    void PresentBlurredBackground()
    {
        if (dimmerComponent != null)
        {
            if (dimmerMaterial == null)
            {
                dimmerMaterial = new Material(dimmerComponent.material);
                dimmerMaterial.name = "Blurred BG Material";
                dimmerMaterial.shader = dimmerShader;
            }
            
            dimmerMaterial.SetTexture("_MainTex", blurredBackground);
            dimmerComponent.material = dimmerMaterial;
            dimmerComponent.color = Color.white;
            dimmerComponent.gameObject.SetActive(true);
        }

        ShowCurrentLayer();
        EnableSuperCam(false);
        HideBackLayers();
        StartCoroutine(IterativelyBlurBackground());
    }

    /// <summary>
    /// Started before the capture frame. It fills blurredBackground through the
    /// PostEffectsController copy when a controller exists, otherwise it only creates the GPU
    /// texture, then waits frame by frame until the texture reports it is created.
    /// </summary>
    IEnumerator InitializeBlurTexture()
    {
        if (postEffectsController != null)
        {
            postEffectsController.CopyToRenderTexture(blurredBackground);
            // A disabled controller is enabled for the copy and flagged to be switched off again
            // in OnPostRender.
            if (postEffectsController.enabled == false)
            {
                postEffectsController.enabled = true;
                disablePFXControllerAfterCopy = true;
            }
        }
        else
        {
            blurredBackground.Create();
        }

        while (!blurredBackground.IsCreated())
        {
            yield return waitForEndOfFrame;
        }
    }

    /// <summary>
    /// Each iteration blurs once and yields a frame, so the blur grows visibly over blurIterations
    /// frames. With the ui preset, widthMod is 4 / 8 = 0.5 and adjustedBlurSize is 3.0 * 0.6 = 1.8,
    /// so _BlurSize runs 0.9, 1.9, 2.9, 3.9 and _BlurFade is 1 - (1 - 0.5) / 4 = 0.875.
    /// </summary>
    IEnumerator IterativelyBlurBackground()
    {
        yield return waitForEndOfFrame; //wait for pfxController RT copy to complete first

        float widthMod = rtDivisor / 8.0f;
        float adjustedBlurSize = blurSize * 0.6f;

        // Temporary ping-pong target sized from rtW and rtH; released and destroyed once blurring
        // ends.
        RenderTexture secondary = new RenderTexture(rtW, rtH, 24, rtFormat);
        secondary.filterMode = FilterMode.Bilinear;

        pfxMaterial.SetFloat("_BlurFade", 1.0f - ((1.0f - blurFade) / blurIterations));

        for (var i = 0; i < blurIterations; i++)
        {
            pfxMaterial.SetFloat("_BlurSize", adjustedBlurSize * widthMod + (i * 1.0f));
            pfxMaterial.SetVector("_BlurDirection", new Vector4(1.0f, 1.0f, 0.0f, 0.0f));

            var pass = 1;

            // pingpong the render between blurredBackground and secondary rtb
            if ((i % 2) == 0)
            {
                Graphics.Blit(blurredBackground, secondary, pfxMaterial, pass);
                dimmerMaterial.SetTexture("_MainTex", secondary);
                dimmerComponent.canvasRenderer.SetMaterial(dimmerMaterial, secondary);
            }
            else
            {
                Graphics.Blit(secondary, blurredBackground, pfxMaterial, pass);
                dimmerMaterial.SetTexture("_MainTex", blurredBackground);
                dimmerComponent.canvasRenderer.SetMaterial(dimmerMaterial, blurredBackground);
            }
            yield return waitForEndOfFrame;
        }

        // Keep the final result in blurredBackground so the temporary texture can be freed.
        if ((blurIterations % 2) == 1)
        {
            Graphics.Blit(secondary, blurredBackground);
            dimmerMaterial.SetTexture("_MainTex", blurredBackground);
            dimmerComponent.canvasRenderer.SetMaterial(dimmerMaterial, blurredBackground);
        }
        secondary.Release();
        Destroy(secondary);
    }

    void ReleaseBlurredBackground()
    {
        if (blurredBackground != null)
        {
            blurredBackground.Release();
        }
    }

    void Update()
    {
        if (Blur)
        {
            BlurBackground();
            Blur = false;
        }

        if (UnBlur)
        {
            UnBlurBackground();
            UnBlur = false;
        }
    }

    /// <summary>
    /// Releases and destroys the texture owned by this component.
    /// </summary>
    void OnDestroy()
    {
        if (blurredBackground != null)
        {
            blurredBackground.Release();
            Destroy(blurredBackground);
        }
        blurredBackground = null;
    }

    /// <summary>
    /// Looks at a fixed path under the UI camera's parent; returns null when no UI camera is found.
    /// </summary>
    private Image FindDimmer()
    {
        if (uiCamComponent == null) { uiCamComponent = FindUICam(); }

        if (uiCamComponent != null)
        {
            Transform target = uiCamComponent.transform.parent.Find("MainUICanvas/PopupLayer/Dimmer");
            return target.GetComponent<Image>();
        }
        else
        {
            return null;
        }
    }

    private PostEffectsController FindPostEffectsController()
    {
        if (superCamComponent == null) { superCamComponent = FindSuperCam(); }

        if (superCamComponent != null)
        {
            return superCamComponent.GetComponent<PostEffectsController>();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first camera carrying a PostEffectsController, skipping any camera parented to
    /// the PVP chest clone. Camera.allCameras lists only enabled cameras, so after
    /// EnableSuperCam(false) only the cached superCamComponent can re-enable it.
    /// </summary>
    private Camera FindSuperCam()
    {
        foreach (var cam in Camera.allCameras)
        {
            if (cam.gameObject.GetComponent<PostEffectsController>())
            {
                if (cam.transform.parent != null && cam.transform.parent.name.Equals("PVPChestCam(Clone)"))
                {
                    //if this camera is parented to the PVP Chest, no need to disable it
                    continue;
                }
                return cam;
            }
        }
        return null;
    }

    private void EnableSuperCam(bool enable)
    {
        if (superCamComponent == null) { superCamComponent = FindSuperCam(); }

        if (superCamComponent != null)
        {
            superCamComponent.enabled = enable;
        }
    }

    /// <summary>
    /// Prefers a Camera on the parent object, then the first camera that has this component, again
    /// skipping the PVP chest clone.
    /// </summary>
    private Camera FindUICam()
    {
        Camera target = null;
        if (transform.parent != null)
        {
            target = transform.parent.GetComponent<Camera>();
        }

        if (target == null)
        {
            foreach (var t in Camera.allCameras)
            {
                if (t.gameObject.GetComponent<UIPostEffectsController>())
                {
                    if (t.transform.parent != null && t.transform.parent.name.Equals("PVPChestCam(Clone)"))
                    {
                        //this camera (an Overlay) is actually parented to the chest; don't apply effects to it
                        continue;
                    }
                    return t;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// With setup, the camera clears to transparent black; otherwise it clears depth only and draws
    /// over what earlier cameras rendered.
    /// </summary>
    private void SetupUICam(bool setup)
    {
        if (uiCamComponent == null) { uiCamComponent = FindUICam(); }

        if (setup)
        {
            uiCamComponent.clearFlags = CameraClearFlags.SolidColor;
            uiCamComponent.backgroundColor = new Color(0f, 0f, 0f, 0f);
        }
        else
        {
            uiCamComponent.clearFlags = CameraClearFlags.Depth;
        }
    }
}
