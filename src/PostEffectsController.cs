/*
 * Applies bloom, vignette and an optional screen-space distortion to the camera image through one
 * material, choosing the shader pass from the enabled effects. Each OnRenderImage first calls
 * CheckResources to find the shader and build the material, then publishes the color-normal
 * rotation matrix built in Start. The Setup methods then fill material parameters and temporary
 * textures before one final blit. Start also registers the controller with RenderGlobals.
 * CopyToRenderTexture arms a one-shot copy of the next processed frame into an outside texture,
 * which PerformCopyToExternalRenderTexture consumes and disarms.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

/// <summary>
/// ExecuteInEditMode makes Start, Update and OnRenderImage run in the editor too, which is why
/// OnDisable destroys the material with DestroyImmediate.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PostEffectsController : PostEffectsBase
{
	// bloom
	public bool enableBloom = true;

	[Range(0.0f, 1.5f)]
	public float threshold = 0.25f;
	[Range(0.0f, 100f)]
	public float intensity = 0.75f;
	/// <summary>
	/// Multiplied by 0.6 and then 0.5 in SetupBloom, so the default 1.0 gives a base spread of 0.3.
	/// </summary>
	[Range(0.25f, 5.5f)]
	public float blurSize = 1.0f;
	/// <summary>
	/// Each iteration adds one blur pass over the quarter-size bloom texture and widens the spread
	/// by 1, so with default size 2 iterations blur at 0.3 and then 1.3.
	/// </summary>
	[Range(1, 4)]
	public int blurIterations = 2;
	public Color  bloomColor = Color.white;
	[Range(0.0f, 10f)]
	public float  bloomColorIntensity = 1.0f;

	// vignette
	public bool enableVignette = true;

	[Tooltip("Center point.")]
    public Vector2 Center = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// SetupVignette scales these sliders before use: Sharpness, Contrast and EdgeBlending by 0.01
	/// and Darkness by 0.02.
	/// </summary>
	[Range(-100, 100)]
    [Tooltip("Smoothness of the vignette effect.")]
    public float Sharpness = 32;
	[Range(0, 100)]
    [Tooltip("Amount of vignetting on screen.")]
    public float Darkness = 28;
	[Range(0, 200)]
    [Tooltip("Expands or shrinks the overall range of tonal values in the vignette area.")]
    public float Contrast = 20;
	[Range(0, 200)]
    [Tooltip("Blends the contrast change toward the edges of the vignette effect.")]
    public float EdgeBlending;
    public Vector3 ContrastCoeff = new Vector3(0.5f, 0.5f, 0.5f);
	
	// distortion
	[Range(0, 32)]
    [Tooltip("Specify which Layer should be rendered to the distortion buffer.")]
    public int distortionLayer = 9;
	/// <summary>
	/// Both layers become bits of the distortion camera's culling mask, so the defaults 9 and 10
	/// give 512 | 1024 = 1536.
	/// </summary>
	[Range(0, 32)]
    [Tooltip("Specify which Layer should be rendered to the distortion buffer AND normal buffer.")]
    public int distortionAndColorLayer = 10;
	/// <summary>
	/// Divides both sides of the distortion buffer, so a 1920x1080 source with a value of 2 gets a
	/// 960x540 buffer.
	/// </summary>
	[Range(1, 4)]
    [Tooltip("Controls the size of the distortion buffer: 1 = 1/1, 2 = 1/2, 3 = 1/3, 4 = 1/4")]
    public int distortionFraction = 1;
	/// <summary>
	/// Sent as the x component of _DistortionParameters; capped at 100 when the half-float format
	/// is unavailable.
	/// </summary>
	[Range(0, 200)]
    [Tooltip("Full value for color equals one pixel of distortion, scaled by this value.")]
    public float distortionScale = 1;

	// misc
	public bool enableDistortion;
	public bool blitShadowsOnly;

	private Matrix4x4 _ColorNormalRotationMatrix = new Matrix4x4(); //used to rotate normal-encoded colors to match the camera facing "Top"

	// output
	bool copyToExternalRenderTexture;
	/// <summary>
	/// Target of the one-shot copy; cleared after each copy, so every frame to be copied needs its
	/// own CopyToRenderTexture call.
	/// </summary>
	RenderTexture externalRenderTexture;

	// shader and material
	public Shader pfxShader;
	/// <summary>
	/// Created on demand by CheckResources and destroyed in OnDisable, after which the next
	/// CheckResources builds it again.
	/// </summary>
	private Material pfxMaterial;

	public bool IsUsed { get { return enableBloom || enableVignette || enableDistortion; } }

	#region Render Texture Shadow Cam Occlusion

	private Camera distortionCamComponent;
	private GameObject distortionCamObject;
	private Camera mainCamera;
	private RenderTexture shadowTexture;
	private GameObject shadowObject;
	private Camera shadowCamera;

	[Range(1, 4)]
	public int shadowDivisor = 1;

    public enum Resolution
    {
        Low = 0,
        High = 1,
    }
	#endregion

	/// <summary>
	/// Runs at the start of every OnRenderImage; the current material is passed back in so it can
	/// be reused, and a false result makes the caller fall back to a plain copy.
	/// </summary>
	public override bool CheckResources () 
	{
		CheckSupport(false);
		
		if (pfxShader == null)
		{
			pfxShader = Shader.Find("BELNEZA/BELNEZA_PostEffectsUltimate");
		}
		if (pfxShader == null)
		{
			Debug.LogError("Could not find shader");
		}
		
		pfxMaterial = CheckShaderAndCreateMaterial(pfxShader, pfxMaterial);

		if (!isSupported)
		{
			ReportAutoDisable ();
		}
		return isSupported;
	}

	/// <summary>
	/// Only stores the target; the copy happens during the next OnRenderImage.
	/// </summary>
	public void CopyToRenderTexture(RenderTexture renderTexture)
	{
		externalRenderTexture = renderTexture;
		copyToExternalRenderTexture = true;
	}
	
	void Start() 
	{
		mainCamera = gameObject.GetComponent<Camera>();

		//Clear depth texture mode flags
		mainCamera.depthTextureMode = DepthTextureMode.None;
		
		//If we currently have a main Camera and want distortion, turn on the depth texture flag
		if(mainCamera && enableDistortion)
		{
			mainCamera.depthTextureMode = DepthTextureMode.Depth;
		}
		
		
		//====== Setup the color-normal's rotation matrix ======//
		Vector3 colorNormalVec 	= new Vector3(0.5f, 0.5f, 1.0f); //(0, 0, 1)
		Vector3 camFacingUp 	= new Vector3(0.0f, 1.0f, 0.0f);

		// Builds a basis around the encoded normal n = (0.5, 0.5, 1): right = up × n = (1, 0,
		// -0.5), about (0.894, 0, -0.447) after normalizing; newCamUp = n × right, about (-0.183,
		// 0.913, -0.365).
		Vector3 right = Vector3.Cross(camFacingUp, colorNormalVec);
		right.Normalize();

		Vector3 newCamUp = Vector3.Cross(colorNormalVec, right);
		newCamUp.Normalize();

		// The rows hold right, newCamUp and the unnormalized colorNormalVec, so multiplying a
		// direction by the matrix gives its components along those axes; row 3 leaves w untouched.
		_ColorNormalRotationMatrix.SetRow(0, new Vector4(right[0],		right[1],		right[2], 		0));
		_ColorNormalRotationMatrix.SetRow(1, new Vector4(newCamUp[0], 	newCamUp[1], 	newCamUp[2], 	0));
		_ColorNormalRotationMatrix.SetRow(2, new Vector4(colorNormalVec[0], colorNormalVec[1], colorNormalVec[2], 0));
		_ColorNormalRotationMatrix.SetRow(3, new Vector4(0, 0, 0, 1));

		//  DISTORTION
		//============
		//Force disable distortion
		enableDistortion = false;

		// A RenderGlobals instance must exist before this Start runs; otherwise the controller is
		// only logged and stays unregistered.
		if (RenderGlobals.Instance != null)
		{
			RenderGlobals.Instance.RegisterPostEffectsController(this);
		}
		else
		{
			Debug.LogError ("No RenderGlobals found.");
		}
	}

	/// <summary>
	/// Clearing both references lets CreateDistortionCamera search for or build the camera again.
	/// </summary>
	void DestroyDistortionCamera()
	{
		if (distortionCamObject)
		{
			Destroy (distortionCamObject);
		}
		distortionCamObject = null;
		distortionCamComponent = null;
	}

	/// <summary>
	/// Reuses any scene object named Distortion Camera; only when it creates that object itself
	/// does it add a Camera copied from the main camera and keep a reference to it.
	/// </summary>
	void CreateDistortionCamera()
	{
		if (distortionCamObject == null)
		{
			distortionCamObject = GameObject.Find("Distortion Camera");
		}

		if (distortionCamObject == null)
		{
			distortionCamObject = new GameObject();
			distortionCamObject.name = "Distortion Camera";

			if (distortionCamObject != null && distortionCamComponent == null)
			{
				distortionCamComponent = (Camera)distortionCamObject.AddComponent(typeof(Camera));
				distortionCamComponent.CopyFrom(this.mainCamera);
				distortionCamComponent.clearFlags = CameraClearFlags.SolidColor;
				// Empty pixels get the same encoded normal as colorNormalVec, which Start's
				// comment equates to (0, 0, 1).
				distortionCamComponent.backgroundColor = new Color(0.5f, 0.5f, 1.0f, 1.0f);
				distortionCamComponent.depthTextureMode = DepthTextureMode.None;

				if (distortionCamComponent == null)
				{
					Debug.LogError ("Unable to create Camera");
				}
			}
		}
	}

	void OnDisable() 
	{
		if (pfxMaterial) 
		{
			DestroyImmediate (pfxMaterial);
		}
		
		DestroyDistortionCamera();
	}

	void OnDestroy() 
	{
		if (shadowTexture != null) {
			shadowTexture.Release();
			Destroy(shadowTexture);
		}
	}
	
	/// <summary>
	/// Keeps the distortion camera on the main camera's pose and its Camera disabled, so it renders
	/// only when SetupDistortion calls RenderWithShader.
	/// </summary>
	void Update() 
	{
		if(distortionCamObject != null)
		{
			distortionCamObject.transform.position = mainCamera.transform.position;
			distortionCamObject.transform.rotation = mainCamera.transform.rotation;

			if (distortionCamComponent != null)
			{
				distortionCamComponent.enabled = false;
			}
		}
	}
	
	void OnPreRender()
	{

	}

	/// <summary>
	/// Pass 2 applies vignette alone, pass 3 vignette with bloom, and pass 4 adds distortion; bloom
	/// only takes effect while vignette is enabled, since the other branch copies the source
	/// unprocessed.
	/// </summary>
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if (!CheckResources())
		{
			Graphics.Blit (source, destination);
			Debug.LogError("-=-=-=-  PFX SHADER NOT SUPPORTED  -=-=-=-");
			return;
		}
		
		// Set as a global each frame so any shader can read it, not only pfxMaterial.
		Shader.SetGlobalMatrix ("_ColorNormalRotationMatrix", _ColorNormalRotationMatrix);
		
		RenderTexture tempTexture = null;
		RenderTexture tempBloom = null;
		enableDistortion = false;

		if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf) == false)
			enableDistortion = false;

		if(enableVignette)
		{
			// vignette, bloom and distortion
			if (enableBloom)
			{
				if(enableDistortion) 
				{
					SetupDistortion (source, ref tempTexture);
					SetupBloom(source, ref tempBloom, tempTexture);
					SetupVignette();

					Graphics.Blit(source, destination, pfxMaterial, 4);
					PerformCopyToExternalRenderTexture(source, 4);
				} 
				else 
				{
					SetupBloom(source, ref tempBloom);
					SetupVignette();

					Graphics.Blit(source, destination, pfxMaterial, 3);
					PerformCopyToExternalRenderTexture(source, 3);
				}
			}
			// vignette only, no bloom
			else 
			{
				SetupVignette();
				Graphics.Blit(source, destination, pfxMaterial, 2);
				PerformCopyToExternalRenderTexture(source, 2);
			}
		}
		else
		{
			//Do nothing in this mode
			Graphics.Blit(source, destination);
			// The screen gets a plain copy here, but a pending external copy is still drawn with
			// material pass 6.
			PerformCopyToExternalRenderTexture (source, 6);
		}

		// Temporaries are released only after the final blit, because the material samples them
		// through _Bloom and _Distortion during it.
		if (tempBloom != null) {
			RenderTexture.ReleaseTemporary (tempBloom);
		}
		
		if (tempTexture != null) {
			RenderTexture.ReleaseTemporary (tempTexture);
		}
    }


	/// <summary>
	/// A missing target just disarms the request, and a texture not yet created is created first. A
	/// pass above zero blits through the material, otherwise a plain copy is made; the request is
	/// cleared either way.
	/// </summary>
	void PerformCopyToExternalRenderTexture (RenderTexture source, int pass) {

		if(copyToExternalRenderTexture)
		{
			if (externalRenderTexture == null)
			{
				copyToExternalRenderTexture = false;
				return;
			}
			if (!externalRenderTexture.IsCreated())
			{
				externalRenderTexture.Create();
			}
			if (pass > 0)
				Graphics.Blit(source, externalRenderTexture, pfxMaterial, pass);
			else
				Graphics.Blit(source, externalRenderTexture);

			copyToExternalRenderTexture = false;
			externalRenderTexture = null;
		}

	}

	/// <summary>
	/// With the defaults Sharpness 32, Darkness 28, Contrast 20 and EdgeBlending 0, the shader
	/// receives (0.32, 0.56, 0.2, 0).
	/// </summary>
	void SetupVignette ()
	{
		pfxMaterial.SetVector ("_VignetteParameters", new Vector4 (Sharpness * 0.01f, Darkness * 0.02f, Contrast * 0.01f, EdgeBlending * 0.01f));
		pfxMaterial.SetVector ("_VignetteCoeffs", ContrastCoeff);
		pfxMaterial.SetVector ("_VignetteCenter", Center);
	}

	/// <summary>
	/// Works at a quarter of the source size, so 1920x1080 becomes 480x270. The texture handed back
	/// through bloomTex belongs to the caller, who must release it.
	/// </summary>
	void SetupBloom (RenderTexture source, ref RenderTexture bloomTex, RenderTexture distortionTex = null)
	{
		const int divider = 4;
		const float baseBlurSpread = 0.5f;
		float blurSpread = this.blurSize * 0.6f;

		pfxMaterial.SetVector("_BloomParameters", new Vector4(blurSpread * baseBlurSpread, bloomColorIntensity, threshold, intensity));

		pfxMaterial.SetColor("_BloomColor", bloomColor);
		
		if(distortionTex != null)
		{
			pfxMaterial.SetTexture("_Distortion", distortionTex);
		}

		source.filterMode = FilterMode.Bilinear;

		var divSource = source.width / divider;
		var divDest = source.height / divider;

		// prefilter
		bloomTex = RenderTexture.GetTemporary (divSource, divDest, 0, source.format);
		bloomTex.filterMode = FilterMode.Bilinear;
		if (distortionTex != null) {
			// Pass 5 prefilters with the distortion texture bound, pass 1 without it.
			Graphics.Blit(source, bloomTex, pfxMaterial, 5);
		} else {
			Graphics.Blit(source, bloomTex, pfxMaterial, 1);
		}
		// iterations
		for (var i = 0; i < blurIterations; i++) { 
			pfxMaterial.SetVector("_BloomParameters", new Vector4(blurSpread  * baseBlurSpread + (i * 1.0f), bloomColorIntensity, threshold, intensity));
			
			// vertical blur
			var tmp = RenderTexture.GetTemporary (divSource, divDest, 0, source.format);
			tmp.filterMode = FilterMode.Bilinear;
			// Blurs into the fresh texture with pass 0 and releases the previous one, so only one
			// bloom texture survives the loop.
			Graphics.Blit (bloomTex, tmp, pfxMaterial, 0);
			RenderTexture.ReleaseTemporary (bloomTex);
			bloomTex = tmp;
		}
		
		pfxMaterial.SetTexture ("_Bloom", bloomTex);

		// Restores the base spread so the final composite blit does not see the last iteration's
		// widened value.
		pfxMaterial.SetVector("_BloomParameters", new Vector4( blurSpread * baseBlurSpread, bloomColorIntensity, threshold, intensity));
	}

	/// <summary>
	/// Does nothing without a distortion camera; otherwise renders the two layers into a new
	/// temporary buffer that the caller must release, and binds it as _Distortion.
	/// </summary>
	void SetupDistortion(RenderTexture source, ref RenderTexture temp)
	{
		if(distortionCamComponent != null)
		{
			distortionCamComponent.cullingMask = (1 << distortionLayer) | (1 << distortionAndColorLayer);

			// Always create a new temp buffer
			if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf))
			{
				temp = RenderTexture.GetTemporary (source.width / distortionFraction, source.height / distortionFraction, 0, RenderTextureFormat.ARGBHalf);
			}
			else
			{
				Debug.LogError ("ARGBHalf is not supported on this device - distortion should already be disabled, but it is not" );
				distortionScale = Mathf.Min(distortionScale, 100.0f);
				//try rendering using 8 bits (buffer packing required).
				temp = RenderTexture.GetTemporary (source.width / distortionFraction, source.height / distortionFraction, 0, source.format);
				enableDistortion = false;
			}


			if(temp == null)
			{
				Debug.LogError ("-=-=-=-  tempTexture is NULL -=-=-=-" );
				enableDistortion = false;
			}

			distortionCamComponent.targetTexture = temp;

			Shader distortionShader = Shader.Find("BELNEZA/Internal/BELNEZA_DistortionLayer");
			if (distortionShader == null)
			{
				Debug.LogError ("-=-=-=-  BELNEZA/Internal/BELNEZA_DistortionLayer: SHADER NOT FOUND  -=-=-=-");
			}

            // Replacement rendering draws each visible object with the subshader of
            // distortionShader whose RenderType tag matches the object's own; objects with no
            // match are skipped.
            distortionCamComponent.RenderWithShader(distortionShader, "RenderType");

			pfxMaterial.SetVector("_DistortionParameters", new Vector4(distortionScale, 0.0f, 0.0f, 0.0f));
			pfxMaterial.SetTexture("_Distortion", temp);
		}
	}
}
