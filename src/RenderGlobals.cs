using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// RenderGlobals sets shader globals used throughout the game.
[ExecuteInEditMode]
public class RenderGlobals : MonoBehaviour  
{
	static Dictionary<string, List<Shader>> shadersDictionary = null;

	public static Dictionary<string, List<Shader>> GetShaderDictionary()
	{
		// Built lazily once. Shaders that Shader.Find cannot resolve are skipped, so a list may be
		// shorter than the names or empty, and the cache is never rebuilt.
		if (shadersDictionary == null)
		{
			shadersDictionary = new Dictionary<string, List<Shader>>();
			List<Shader> shaderList = new List<Shader>();
			FindShaderAndAddToList("BELNEZA/Character/Character Ultimate", shaderList);
			FindShaderAndAddToList("BELNEZA/Character/Character Ultimate Transparent MasterAlpha", shaderList);
			FindShaderAndAddToList("BELNEZA/Character/Character Ultimate Transparent", shaderList);
			shadersDictionary.Add("Character", shaderList);

			shaderList = new List<Shader>();
			FindShaderAndAddToList("BELNEZA/Environment/Environment No Lightmap", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Playfield", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Sway", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Ultimate", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Ultimate Transparent", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/UnlitMobile", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Water", shaderList);
			FindShaderAndAddToList("BELNEZA/Environment/Environment Water Transparent", shaderList);
			shadersDictionary.Add("Environment", shaderList);

			shaderList = new List<Shader>();
			FindShaderAndAddToList("BELNEZA/BELNEZA_PostEffectsBg", shaderList);
			shadersDictionary.Add("PostEffects", shaderList);	
		}
		return shadersDictionary;
	}

	static void FindShaderAndAddToList(string name, List<Shader> list)
	{
		Shader s = Shader.Find(name);
		if (s != null)
		{
			list.Add(s);
		}
	}
	
	
	public float _ShimmerPosition;
	public const int NumTeams = 2;
	
	[Range(0.0f, 360.0f)]

	public float _DropShadowDirectionDeg;
	public float _DropShadowDirectionRad;

	public GameObject ShadowPlane;
	public Cubemap ReflectionMap;
	public Material LowEndWaterMaterial;

	public Texture _GridTex;
	float gridMix;
	public float GridMix
	{
		get { return gridMix; }
		set 
		{
			// Values are clamped to 0..1. SHOW_GRID is enabled only while the mix is above zero.
			gridMix = Mathf.Clamp(value, 0.0f, 1.0f);
			if (gridMix <= 0.0f)
			{
				Shader.DisableKeyword("SHOW_GRID");
			}
			else
			{
				Shader.EnableKeyword("SHOW_GRID");
			}
		}
	}

	// post effect controller
	[System.NonSerialized]
	private PostEffectsController mainCameraPFXController = null;

	public float GlobalVertexLightMul;
	public float UIVertexLightMul;
	public float SkyboxVertexLightMul;
	public float VignetteContrast;

	// The names given to the children that house the various directional lights. (Used in FindOrCreateDirectionalLight() below)
	const string kEnvironmentLightName		= "Environment Light";
	const string kCharacterLight1Name		= "Character Light 1";
	const string kCharacterLight2Name		= "Character Light 2";
	const string kParticleLightName			= "Particle Light";
	const string kUILightName				= "UI Light";
	const string kShadowLightName			= "Shadow Light";

	// The propety prefixes used to send data to the shaders.  (Used in FindOrCreateDirectionalLight() below)
	const string kEnvironmentLightPropertyPrefix		= "_EnvironmentLight";
	const string kCharacterLight1PropertyPrefix			= "_CharacterLight1";
	const string kCharacterLight2PropertyPrefix			= "_CharacterLight2";
	const string kParticleLightPropertyPrefix			= "_ParticleLight";
	const string kWindPropertyPrefix						= "_Wind";
	const string kUILightPropertyPrefix					= "_UILight";
	const string kShadowLightPropertyPrefix				= "_ShadowLight";

	// the propety suffixes that are combined with the appropriate prefix to determine which shader if
	// being addressed. (Used in FindOrCreateDirectionalLight() below)
	const string kDirectionPropertySuffix				= "Direction";
	const string kDiffuseColorPropertySuffix			= "DiffuseColor";
	const string kSpecularColorPropertySuffix			= "SpecularColor";

	// DirectionalLightController instances that control the various directional lights used in the scene.
	public DirectionalLightController EnvironmentDirectionalLight;
	public DirectionalLightController CharacterDirectionalLight1;
	public DirectionalLightController CharacterDirectionalLight2;
	public DirectionalLightController ParticleDirectionalLight;
	public DirectionalLightController UIDirectionalLight;
	public DirectionalLightController ShadowDirectionalLight;

	// There are two sets of point lights.  There are required to split them into two sets of four
	// for no other reason than Unity doesn't handle 8-component vectors very gracefully.  Since
	// the lighting processing is split into two half-size operations (two vec4 components instead
	// of one vec8 component), the overall amount of processing and data required should be about
	// the same. (Used for resource allocation)
	public const int kNumPointLightDataSets = 2;
	public const int kMaxNumPointLights = 8;

	// These are the max number of environment and character point lights that fit into all the
	// buckets available for point lights.
	public const int kNumEnvironmentPointLights = 3;
	public const int kNumCharacterPointLights = 5;

	/// <summary>
	/// Shader keywords enabled by RenderGlobals.  The sortedlist is populated by each controller.
	/// </summary>
	[HideInInspector]
	public SortedList<string, bool> GeneralShaderKeywords;
	[HideInInspector]
	public SortedList<string, bool> EnvironmentShaderKeywords;
	[HideInInspector]
	public SortedList<string, bool> CharacterShaderKeywords;


	public Camera mainCamera;
	public Camera uiCamera;
	public Camera proFlaresCamera;

	static RenderGlobals _instance;
	public static float BottomCullPercentage = 0.176f;

	public static RenderGlobals Instance
	{
		get { return _instance; }
	}

	#region Inspector Props
	/// <summary>
	/// Lightmap multipliers.  The lightmap rgb are multiplied by these amounts to brighten the lightmaps.
	/// </summary>
	public float _LMLightMultiply = 2.5f;
	public float _LMAmbientLevel = 0.25f;

	/// <summary>
	/// Character Shimmer properties.
	/// </summary>
	public float _ShimmerBias = 0.99f;
	public float _ShimmerPower = 2.0f;
	public float _ShimmerSpeed = 2.3f;
	public float _ShimmerPosOffset = 0.25f;
	public float _ShimmerPosMultiply = 4.0f;

	/// <summary>
	/// Character edge-detection borders.
	/// </summary>
	public float _CharacterOutlineThickness = 0.25f;
	public Color _CharacterOutlineColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

	# region Cheap fresnel values used for characters.

	public float _CheapFresnelIntensity = 1.0f;
	public float _CheapFresnelPower = 2.0f;
	public Color _CheapFresnelColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	#endregion

	# region Team hue shift values
	/// <summary>
	/// Hue, Saturation, and Value vectors used in the character shader to hue-shift the team color. (0-2)
	/// </summary>
	public Vector4 TeamHue = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
	public Vector4 TeamSaturation = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
	public Vector4 TeamValue = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

	Matrix4x4 _TeamHueShiftRedVectors = new Matrix4x4();
	Matrix4x4 _TeamHueShiftGreenVectors = new Matrix4x4();
	Matrix4x4 _TeamHueShiftBlueVectors = new Matrix4x4();
	#endregion

	// Drop shadow values
	public float _DropShadowLength = 3.0f;
	public Vector4 _DropShadowParameters = new Vector4();
	public Color _DropShadowColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

	// Shadow skirt values for characters.
	public Vector4 _ShadowParameters = new Vector4(0.6f, 0.0f, 0.0f, 0.0f);

	// WideColor
	public Vector4 _WideColorMultiply = new Vector4(1.1f, 1.07f, 1.085f, 1.0f);
	public Vector4 _WideColorAdd = new Vector4(-0.05f, -0.05f, -0.05f, 0.0f);

	// Global lightprobes multiplier for the environment / character lightprobes
	public float LightProbesMultiplier = 1.0f;

	#endregion

	public Color ParticleTint = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color FogColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public Vector4 FogParameters = new Vector4(10.0f, 100.0f, 100.0f, 0.0f);

	public float GridMaxIntensity = 0.33f;
	public Vector2 _GridOffset = new Vector2(16.0f, 9.0f);



	public Color GlobalVertexLightColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public Color UIVertexLightColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public Color SkyboxVertexLightColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	// Post effect values
	public float VignetteDarkness = 20.1f;
	public float VignetteSharpness = 32.0f;
	public Vector2	VignetteCenter = new Vector2(0.5f, 0.5f);
	public float	VignetteContrastR = 0.5f;
	public float	VignetteContrastG = 0.5f;
	public float	VignetteContrastB = 0.5f;
	public float	BloomIntensity = 0.28f;
	public Color	BloomColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public float	DistortionIntensity = 50.0f;


	Vector4 vector4Half = new Vector4(0.5f, 0.5f, 0.5f, 0.5f);

	// helper vector
	Vector4 vector4Temp = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
	
	
	
	/// <summary>
	/// ********* Global vertex light gradient stuff ***********
	/// </summary>
	[System.NonSerialized]
	public VertexLightMixer GlobalVertexLightMixer = new VertexLightMixer("GlobalVertexLightMixer", (int)OverrideChannel.NUM_CHANNELS);
	[System.NonSerialized]
	public VertexLightMixer UIVertexLightMixer = new VertexLightMixer("UIVertexLightMixer", (int)OverrideChannel.NUM_CHANNELS);

	/// <summary>
	/// The possible ways a vertex light gradient can be overriden by an external script.
	/// </summary>
	public enum OverrideChannel
	{
		MOVE,
		HIT,
		AILMENT,
		NUM_CHANNELS
	}

	[System.NonSerialized]
	public PostEffectsMixer VignetteMixer = new PostEffectsMixer("VignetteMixer", (int)OverrideChannel.NUM_CHANNELS);
	[System.NonSerialized]
	public PostEffectsMixer BloomMixer = new PostEffectsMixer("BloomMixer", (int)OverrideChannel.NUM_CHANNELS);
	[System.NonSerialized]
	public PostEffectsMixer DistortionMixer = new PostEffectsMixer("DistortionMixer", (int)OverrideChannel.NUM_CHANNELS);

	public float GlobalMix
	{
		get { return GlobalVertexLightMixer.ResetMix;}
		set { GlobalVertexLightMixer.ResetMix = value;}
	}

	public float UIMix
	{
		get { return UIVertexLightMixer.ResetMix;}
		set { UIVertexLightMixer.ResetMix = value;}
	}

	public void ResetAllOverrideMixers()
	{
		GlobalVertexLightMixer.ClearOverrideMixes();
		UIVertexLightMixer.ClearOverrideMixes();
		VignetteMixer.ClearOverrideMixes();
		BloomMixer.ClearOverrideMixes();
		DistortionMixer.ClearOverrideMixes();
	}

	/// <summary>
	/// ******** END Global vertex light gradient stuff *********
	/// </summary>
	
	/// <summary>
	/// The list of active environment point lights in the scene.
	/// </summary>
	public List<EnvironmentPointLightController> EnvironmentPointLights = new List<EnvironmentPointLightController>();
	/// <summary>
	/// The list of active character point lights in the scene.
	/// </summary>
	public List<CharacterPointLightController> CharacterPointLights = new List<CharacterPointLightController>();

	// Values that are used in the shaders to perform the point light color calculations.
	private Matrix4x4[] PointLightPositions = new Matrix4x4[kNumPointLightDataSets] { new Matrix4x4(), new Matrix4x4() };
	private Matrix4x4[] PointLightColors = new Matrix4x4[kNumPointLightDataSets] { new Matrix4x4(), new Matrix4x4() };
	private Vector4[]	PointLightIntensities = new Vector4[kNumPointLightDataSets] { new Vector4(), new Vector4() };
	private Vector4[]	PointLightMultipliers = new Vector4[kNumPointLightDataSets] { new Vector4(), new Vector4() };

	// shader properties used to set point light properties
	string[,] pointLightShaderPropertyNames = new string[kNumPointLightDataSets, 4];

	public GameObject SkyboxObject = null;

	#region _RenderGlobals Methods

	/// <summary>
	/// These indecies are used as references into the PointLight*** arrays above.
	/// </summary>
	const int k_PointLightPositionsIndex = 0;
	const int k_PointLightColorsIndex = 1;
	const int k_PointLightIntensitiesIndex = 2;
	const int k_PointLightMultipliersIndex = 3;

	#region Initialization

	/// <summary>
	/// Sets up the singleton and various light structures.
	/// </summary>
	void Awake()
	{
		InitialSetup();
	}

	public const string kDisableHudOptimizations = "kDisableHudOptimizations";
	[System.NonSerialized]
	public static bool DisableHudOptimizations = false;
	[System.NonSerialized]
	public static bool isHudUp = false;

	void Start()
	{
		StartCoroutine(DoLowEndWaterWhenProfileExists());
		FindSkyboxObject();
	}

	public void FindSkyboxObject()
	{
		if (SkyboxObject == null)
		{
			GameObject noMerge = GameObject.Find("LevelContainer/WorldRoot/No_Merge");

			if (noMerge != null)
			{
				// Only direct children of No_Merge are searched, and the first match by name is
				// kept.
				for (int i = 0; i < noMerge.transform.childCount; ++i)
				{
					Transform t = (noMerge.transform.GetChild(i));
					if (t.name.Contains("Skybox") || t.name.Contains("Sky_Box"))
					{
						if (SkyboxObject == null)
						{
							SkyboxObject = t.gameObject;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For the lowest performance profiles, replaces all instances of Environment Water shader
	/// with Environment Water Low shader.
	/// We have to do it here, because we can't get a RenderProfile until 
	/// after RenderProfileManager has been initialized (which happens in Start()). 
	/// </summary>
	IEnumerator DoLowEndWaterWhenProfileExists()
	{
		// Polls once per frame until a profile exists. If none ever appears, the coroutine never
		// ends.
		while (RenderProfileManager.GetActiveProfile() == null)
		{
			yield return new WaitForEndOfFrame();
		}
		CheckReplaceWaterShaderForLowEnd(RenderProfileManager.GetActiveProfile());
	}

	/// <summary>
	/// For the lowest performance profiles, replaces all instances of Environment Water shader
	/// with a material passed in from RenderGlobals
	/// </summary>
	public void CheckReplaceWaterShaderForLowEnd(RenderProfile profile)
	{
		if (profile != null)
		{
			// The water is replaced only when reflections are off or the profile is the lowest.
			// Without a LowEndWaterMaterial or the water shader, nothing changes.
			if (profile.enviro_reflections && !profile.general_lowest)
			{
				return;
			}
			Material replacementMaterial = null;
			if (LowEndWaterMaterial != null)
			{
				replacementMaterial = LowEndWaterMaterial;
			}
			if (replacementMaterial == null)
			{
				return;
			}

			Shader waterShader = Shader.Find("BELNEZA/Environment/Environment Water");
			if (waterShader == null)
			{
				return;
			}

			GameObject levelContainer = GameObject.Find("LevelContainer");
			if (levelContainer != null)
			{
				MeshRenderer[] renderer = levelContainer.GetComponentsInChildren<MeshRenderer>();
				if (renderer == null)
				{
					return;
				}
				for (int i = 0; i < renderer.Length; i++)
				{
					if (renderer[i] != null)
					{
						// Change our shaders...
						Material[] materials = renderer[i].sharedMaterials;
						bool changed = false;
						if (materials == null)
						{
							continue;
						}
						for (int j = 0; j < materials.Length; j++)
						{
							if (materials[j] == null)
							{
								continue;
							}
							// Shaders are compared by name, so any material using the water shader
							// is swapped.
							if (materials[j].shader.name == waterShader.name)
							{
								materials[j] = replacementMaterial;
								changed = true;
							}
						}

						if (changed)
						{
							// After changing your shaders, you must assign back to materials.
							renderer[i].materials = materials;
						}


					}
				}
			}
		}
	}


	
	/// <summary>
	/// This is called only when component is added to an object in the editor.  DO NOT refer 
	/// to RenderGlobals.Instance within this method!
	/// </summary>
	void Reset()
	{
		SetupSingleton();
	}

	/// <summary>
	/// Sets up the singleton instance.  This should this be called by Awake.
	/// </summary>
	void SetupSingleton()
	{
		// The first instance wins. Later instances leave _instance pointing at the first, and they
		// still write globals every frame.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Grab a singleton and setup any lights and point lights.
	/// </summary>
	void InitialSetup()
	{
		SetupSingleton();

        // The object is renamed so that the lookup by "RenderGlobals" name stays consistent.
        if(transform != null && transform.gameObject != null)
		    transform.gameObject.name = "RenderGlobals";

		FindOrCreateDirectionalLight(ref EnvironmentDirectionalLight, kEnvironmentLightName, kEnvironmentLightPropertyPrefix);
		FindOrCreateDirectionalLight(ref CharacterDirectionalLight1, kCharacterLight1Name, kCharacterLight1PropertyPrefix);
		FindOrCreateDirectionalLight(ref CharacterDirectionalLight2, kCharacterLight2Name, kCharacterLight2PropertyPrefix);
		FindOrCreateDirectionalLight(ref ParticleDirectionalLight, kParticleLightName, kParticleLightPropertyPrefix);
		FindOrCreateDirectionalLight(ref UIDirectionalLight, kUILightName, kUILightPropertyPrefix);
		FindOrCreateDirectionalLight(ref ShadowDirectionalLight, kShadowLightName, kShadowLightPropertyPrefix);

		EnvironmentPointLights = new List<EnvironmentPointLightController>();
		CharacterPointLights = new List<CharacterPointLightController>();
		
		SetShaderGlobals();

		// build the array of shader property names required to send data to the shaders when the point lights are in use
		for (int lightDataSetIndex = 0; lightDataSetIndex < kNumPointLightDataSets; lightDataSetIndex++)
		{
			pointLightShaderPropertyNames[lightDataSetIndex, k_PointLightPositionsIndex] = "_PointLightPositions" + lightDataSetIndex.ToString();
			pointLightShaderPropertyNames[lightDataSetIndex, k_PointLightColorsIndex] = "_PointLightColors" + lightDataSetIndex.ToString();
			pointLightShaderPropertyNames[lightDataSetIndex, k_PointLightIntensitiesIndex] = "_PointLightIntensities" + lightDataSetIndex.ToString();
			pointLightShaderPropertyNames[lightDataSetIndex, k_PointLightMultipliersIndex] = "_PointLightMultipliers" + lightDataSetIndex.ToString();
		}

		// If no camera holds a PostEffectsController at Awake, post effects stay unset until
		// RegisterPostEffectsController is called.
		mainCameraPFXController = FindMainCameraComponent<PostEffectsController>(); // this is super cool.  now you won't have to drag them anymore!

		//   Remove letterbox / pillarbox / etc...
		Shader.SetGlobalVector("_ScissorRect", new Vector4(0.0f, 0.0f, 1.0f, 1.0f));
	}

    void EnableLowPerformanceWarning()
    {
        if(PerformanceStats.Instance != null)
            PerformanceStats.Instance.AllowTelemetry = true;
    }

    void DisableLowPerformanceWarning()
    {
        if(PerformanceStats.Instance != null)
            PerformanceStats.Instance.AllowTelemetry = false;
    }

	public static void SetupHudOptimizations(RenderGlobals renderGlobals)
	{
		renderGlobals.CullBottomPercentOfScreen(BottomCullPercentage);
		RenderProfile.SetShaderKeyword("ENV_FOG_OFF", true);
        // Telemetry is enabled only after 5 seconds. RemoveHudOptimizations turns it off, but it
        // does not cancel the pending Invoke, so a quick hide-then-show can still enable it later.
        renderGlobals.Invoke("EnableLowPerformanceWarning", 5.0f);

		if (renderGlobals.SkyboxObject != null)
			renderGlobals.SkyboxObject.SetActive(false);
	}

	public static void RemoveHudOptimizations(RenderGlobals renderGlobals)
	{
		renderGlobals.CullBottomPercentOfScreen(0.0f);
		if (RenderProfileManager.GetActiveProfile() != null)
		{
			// Fog is restored from the profile's setting, not simply turned on.
			RenderProfile.SetShaderKeyword("ENV_FOG_OFF", !RenderProfileManager.GetActiveProfile().enviro_fog);
		}
        renderGlobals.DisableLowPerformanceWarning();

		if (renderGlobals.SkyboxObject != null)
			renderGlobals.SkyboxObject.SetActive(true);
	}

	/// <summary>
	/// Turns on light culling and environment fog if user has turned them off in render options.
	/// Turns them off again when the hud goes away.
	/// </summary>
	public static void HudIsUp(bool up)
	{
		// With DisableHudOptimizations set, even isHudUp is left unchanged.
		if (DisableHudOptimizations)
		{
			return;
		}

		if (Instance != null)
		{
			if (up)
			{
					SetupHudOptimizations(Instance);
			}
			else
			{
				RemoveHudOptimizations(Instance);
			}
		}
		isHudUp = up;
	}

	/// <summary>
	/// Pauses our HUD optimizations if the user wants us to at the moment.
	/// Turns on light culling and environment fog if the user has turned off in render options, 
	/// Turns them back off if the user wants us to while pausing.
	/// </summary>
	public static void PauseHudOptimizations(bool pause)
	{
		if (Instance != null)
		{
			// Only acts while the HUD is up, so pausing with no HUD leaves the screen untouched.
			if (isHudUp)
			{
				if (pause)
				{
					RemoveHudOptimizations(Instance);
				}
				else
				{
					SetupHudOptimizations(Instance);
				}
			}
		}
	}

	/// <summary>
	/// Cull the bottom percent of the screen.  Used by UI as optimzation, because we 
	/// know that is not the reason why our game is being slowed down by the other half 
	/// of the screen that remains visible.
	/// </summary>
	void CullBottomPercentOfScreen(float percent)
	{
		if (mainCamera == null)
		{
			mainCamera = FindMainCamera();
		}
		if (proFlaresCamera == null)
		{
			proFlaresCamera = FindProFlaresCamera();
		}

		Rect r = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

		// At the moment, the cull mask is in its default arrangement for
		// displaying a letterbox around the screen.  If this fact changes
		// in the future we will need to do something different here to 
		// make sure we are displaying the appropriate parts of the screen.
		if(percent == 0.0f)
		{
			// Remove letterbox / pillarbox / etc...
			Shader.SetGlobalVector("_ScissorRect", new Vector4(0.0f, 0.0f, 1.0f, 1.0f));

			if (mainCamera != null)
			{
				RemoveScissorRectForCamera(mainCamera);
			}

			if (proFlaresCamera != null)
			{
				RemoveScissorRectForCamera(proFlaresCamera);
			}

			if (proFlaresCamera != null && mainCamera != null)
			{
				ProFlareBatch pfb = proFlaresCamera.gameObject.GetComponentInChildren<ProFlareBatch>();
				if (pfb != null)
				{
					pfb.SwitchCamera(mainCamera);
				}
			}			
		}
        else
        {
            // With no game data, r stays full screen but the flare camera and globals are still
            // set.
            if(HailGame.Instance != null && HailGame.Instance.GameData != null)
            {
                if(HailGame.Instance.GameData.GameType == HailGame.GameTypes.REPLAY || HailGame.Instance.GameData.GameType == HailGame.GameTypes.SPECTATE)
                {
                    // Shorten and center the view horizontally as well as vertically.
                    r.x		= 0.0f ;
                    // Replay and spectate split the crop evenly between top and bottom. Other
                    // modes cut only the bottom.
                    r.y		= percent / 2.0f;
                    r.width = 1.0f;
                    r.height = 1.0f - percent;
                }
                else
                {
                    r.x		= 0.0f;
                    r.y		= percent;
                    r.width = 1.0f;
                    r.height = 1.0f - percent;
                }
            }
		
			if (proFlaresCamera != null && mainCamera != null)
			{
				// To get our projected flares to render to the screen when we're setting up our FlareBatches,
				// we require a separate render camera in the world which ensures the projection of our
				// flares stays the same.  We initialize this camera if it is null.
				Camera flareCam = proFlaresCamera.transform.parent.gameObject.GetComponent<Camera>();
				if (flareCam == null)
				{
					// Initial Flare Camera Setup:

					// Our flare camera is the child of where our projection camera is.
					flareCam = proFlaresCamera.transform.parent.gameObject.AddComponent<Camera>();

					// Ensure our render camera always has the same values / settings as the main game camera.
					flareCam.CopyFrom(mainCamera);

					// Ensure our render cameraor is centered at our main cam
					flareCam.transform.localPosition = Vector3.zero;
					flareCam.transform.localRotation = Quaternion.identity;
					flareCam.transform.localScale = Vector3.one;

					// We don't want to actually render this camera - we just use it to help with our math
					flareCam.enabled = false;

					// Switch our flarebatch to render using the new render cam
					ProFlareBatch pfb = proFlaresCamera.gameObject.GetComponentInChildren<ProFlareBatch>();
					if (pfb != null)
					{
						// ProFlareBatch uses our game cam to actually render, BUT SACRIFICES A TON OF SHADER KEYWORDS TO DO SO
						// If we're pillarbox'd however, that sacrifice is going to fail, so we need to use this cam instead
						pfb.SwitchCamera(flareCam);
					}
				}
			}

			SetScissorRectForCamera(r, mainCamera);            

			// Specifying a global value for this is super hacky!  I don't particularly like this.
			Shader.SetGlobalVector("_ScissorRect", new Vector4(r.x, r.y, r.width, r.height));
		}	
	}


	/// <summary>
	/// Removes our scissor-rect for our main draw camera
	/// </summary>
	void RemoveScissorRectForCamera(Camera cam)
	{
		if (cam != null)
		{
			// Render to the full screen
			cam.rect = new Rect(0, 0, 1, 1);

			// Yeah, this is important.
			cam.ResetProjectionMatrix();
		}
	}


	/// <summary>
	/// Sets our scissor-rect for our main draw camera
	/// </summary>
	public static void SetScissorRectForCamera(Rect r, Camera cam)
	{
		if (cam != null)
		{
			if (r.x < 0)
			{
				r.width += r.x;
				r.x = 0;
			}
			if (r.y < 0)
			{
				r.height += r.y;
				r.y = 0;                                
			}

			r.width = Mathf.Min(1 - r.x, r.width);
			r.height = Mathf.Min(1 - r.y, r.height);

			// The camera is reset to full screen so the captured projection is the unscissored
			// one. Without this, calling the method twice would compound the crop.
			cam.rect = new Rect(0, 0, 1, 1);
			cam.ResetProjectionMatrix();

			Matrix4x4 matrix = cam.projectionMatrix;

			cam.rect = r;
			// Orthographic cameras only get the rect set, with no projection correction.
			if (!cam.orthographic)
			{
				// The rect is clamped to the screen first, so a negative x or y shrinks the width
				// or height instead of shifting the view off screen.
				Matrix4x4 viewportMatrix = Matrix4x4.TRS(new Vector3(r.x, r.y, 0), Quaternion.identity, new Vector3(r.width, r.height, 1));
				// Together these keep the full-screen perspective and show only the part inside r,
				// rather than squeezing the whole view into r. Example: with r = (0, 0.176, 1,
				// 0.824), the y scale is 1/0.824 ≈ 1.214 and the shift is -0.176*2/0.824 ≈ -0.427.
				Matrix4x4 inv = Matrix4x4.TRS(new Vector3(1 / r.width - 1, 1 / r.height - 1, 0), Quaternion.identity, new Vector3(1 / r.width, 1 / r.height, 1));
				Matrix4x4 recentre = Matrix4x4.TRS(new Vector3(-r.x * 2 / r.width, -r.y * 2 / r.height, 0), Quaternion.identity, Vector3.one);
				cam.projectionMatrix = recentre * inv * matrix;
			}
		}
	}
	


	/// <summary>
	/// This method is used by levels to collect all lights that are pertinant for the current level,
	/// so we can reset them to a "neutral" state of "unset" (interpolate vertex light values,
	/// etc).  Only called via level scripts.
	/// </summary>
	public void GatherPointLightsInScene()
	{
		EnvironmentPointLightController[] envLights = GameObject.FindObjectsOfType<EnvironmentPointLightController>();
		foreach(EnvironmentPointLightController envLight in envLights)
		{
			SetupPointLight(envLight);
		}

		CharacterPointLightController[] charLights = GameObject.FindObjectsOfType<CharacterPointLightController>();
		foreach(CharacterPointLightController charLight in charLights)
		{
			SetupPointLight(charLight);
		}
	}

	public void RegisterPostEffectsController(PostEffectsController pfxc)
	{
		if (pfxc != null)
		{
			mainCameraPFXController = pfxc;
		}
	}

	/// <summary>
	/// Finds or creates one of our directional light structures and associated object for RenderGlobals.
	/// </summary>
	/// <param name="lightRef">Reference to DirectionalLightController that we will use.</param>
	/// <param name="lightName">The name of both the light struct and its associated object.</param>
	/// <param name="propertyPrefix">The prefix of the shader variable we're sending this structure to each frame.
	/// For example "_EnvironmentLight".  This directional light
	/// control will set + "Direction", + "DiffuseColor", and + "SpecularColor" </param>
	/// <returns>True if a new light object was created.</returns>
	bool FindOrCreateDirectionalLight(ref DirectionalLightController lightRef, string lightName, string propertyPrefix)
	{
		bool createdObject = false;

		// An existing child with the same name is reused. If it has no controller, a new,
		// separately named object is created.
		Transform t = this.transform.Find(lightName);
		if(t != null)
		{
			lightRef = t.gameObject.GetComponent<DirectionalLightController>();
		}

		if(lightRef == null)
		{
			GameObject lightObject = new GameObject();
			lightObject.transform.position = Vector3.zero;

			DirectionalLightController dirLight = lightObject.AddComponent<DirectionalLightController>();
		
			lightObject.name = dirLight.label = lightName;
			
			lightRef = dirLight;
			
			lightObject.transform.SetParent(this.gameObject.transform);

			createdObject = true;
		}

		if(lightRef != null)
		{
			lightRef.SetShaderPropertyNames(
				propertyPrefix + kDirectionPropertySuffix, 
				propertyPrefix + kDiffuseColorPropertySuffix, 
				propertyPrefix + kSpecularColorPropertySuffix
				);
		}

		return createdObject;
	}

	#endregion

	/// <summary>
	/// Keeps the object's rotation at identity.
	/// </summary>
	void Update()
	{
		// Held at identity so the child light objects' directions stay relative to the world.
		gameObject.transform.rotation = Quaternion.identity;

	}

	/// <summary>
	/// Send the global render data to the shaders each frame.
	/// </summary>
	public void LateUpdate()
	{		
		Shader.DisableKeyword("WIDE_COLORS_ON");
		Shader.SetGlobalFloat("_GridIntensity", GridMaxIntensity * GridMix);

		for (int i = 0; i < NumTeams; i++)
		{
			// Calculate our team hue shift functions
			HueShiftProcessor.GetHueShiftVectors(TeamHue[i], TeamSaturation[i], TeamValue[i], out tempRed, out tempGreen, out tempBlue);                

			_TeamHueShiftRedVectors. SetRow(i, tempRed);
			_TeamHueShiftGreenVectors. SetRow(i, tempGreen);
			_TeamHueShiftBlueVectors. SetRow(i, tempBlue);                
		}
		
		Shader.SetGlobalMatrix("_TeamHueShiftRedVectors", _TeamHueShiftRedVectors);
		Shader.SetGlobalMatrix("_TeamHueShiftGreenVectors", _TeamHueShiftGreenVectors);
		Shader.SetGlobalMatrix("_TeamHueShiftBlueVectors", _TeamHueShiftBlueVectors);

		Shader.SetGlobalVector("_ShadowParameters", _ShadowParameters);

		Shader.SetGlobalColor("_CheapFresnelColor", _CheapFresnelColor);
		Shader.SetGlobalFloat("_CheapFresnelIntensity", _CheapFresnelIntensity);
		Shader.SetGlobalFloat("_CheapFresnelPower", _CheapFresnelPower);


		if (ShadowPlane != null)
		{
			Shader.SetGlobalMatrix("_WorldToShadowPlaneMatrix", ShadowPlane.transform.worldToLocalMatrix);
		}

		// Send character outline data to the shaders
		Shader.SetGlobalFloat("_CharacterOutlineThickness", _CharacterOutlineThickness / 10.0f);
		Shader.SetGlobalColor("_CharacterOutlineColor", _CharacterOutlineColor);


		// Send light multipliers (brightness) for the static level lighting maps
		Shader.SetGlobalFloat("_LMAmbientLevel", _LMAmbientLevel);
		Shader.SetGlobalFloat("_LMLightMultiply", _LMLightMultiply);


		// Send character shimmer values to the shaders
		_ShimmerPosMultiply = 1.2f + Mathf.Log(_ShimmerBias + 2.3f, 6.0f) * 2.4f;
		Shader.SetGlobalFloat("_ShimmerBias", _ShimmerBias / 10.0f);
		Shader.SetGlobalFloat("_ShimmerPower", _ShimmerPower);
		Shader.SetGlobalFloat("_ShimmerSpeed", _ShimmerSpeed);
		Shader.SetGlobalFloat("_ShimmerPosOffset", _ShimmerPosOffset);
		Shader.SetGlobalFloat("_ShimmerPosMultiply", _ShimmerPosMultiply);

		// this is the position of the streak for the shimmer
		_ShimmerPosition = -Mathf.Sin((Time.realtimeSinceStartup * _ShimmerSpeed) % 1.57f);
		Shader.SetGlobalFloat("_ShimmerPosition", _ShimmerPosition);

		// Only _DropShadowDirectionRad is read here. _DropShadowDirectionDeg is not converted
		// anywhere in this class.
		_DropShadowParameters.x = Mathf.Cos(_DropShadowDirectionRad);
		_DropShadowParameters.y = Mathf.Sin(_DropShadowDirectionRad);
		_DropShadowParameters.z = _DropShadowLength;
		Shader.SetGlobalVector("_DropShadowParameters", _DropShadowParameters);
		Shader.SetGlobalColor("_DropShadowColor", _DropShadowColor);

		UpdatePointLights();

		// Send point light settings to the shaders
		for (int i = 0; i < kNumPointLightDataSets; i++)
		{
			Shader.SetGlobalMatrix(pointLightShaderPropertyNames[i, k_PointLightPositionsIndex], PointLightPositions[i]);
			Shader.SetGlobalMatrix(pointLightShaderPropertyNames[i, k_PointLightColorsIndex], PointLightColors[i]);
			Shader.SetGlobalVector(pointLightShaderPropertyNames[i, k_PointLightIntensitiesIndex], PointLightIntensities[i]);
			Shader.SetGlobalVector(pointLightShaderPropertyNames[i, k_PointLightMultipliersIndex], PointLightMultipliers[i]);
		}


		// Update each of the directional lights so that they can send their data to the shaders
		CharacterDirectionalLight1.UpdateDirectionalLight();
		CharacterDirectionalLight2.UpdateDirectionalLight();
		EnvironmentDirectionalLight.UpdateDirectionalLight();
		ParticleDirectionalLight.UpdateDirectionalLight();
		UIDirectionalLight.UpdateDirectionalLight();
		ShadowDirectionalLight.UpdateDirectionalLight();


		// Update post effects
		UpdatePostEffects();


		UpdateVertexLights();


		// Update environment fog
		Shader.SetGlobalColor("_FogColor", FogColor);
		Shader.SetGlobalVector("_FogParameters", FogParameters);

		// Update particle tint
		Shader.SetGlobalColor("_ParticleTint", ParticleTint);

		// Set the matrix that takes the view a projects it into the world-space.  Used by the fog shaders.
		if (mainCamera != null)
		{
			Shader.SetGlobalMatrix("_Camera2World", mainCamera.cameraToWorldMatrix);
		}

    }

	/// <summary>
	/// Initiate a ramp-down of the vertex light gradient so that they fade slowly.
	/// </summary>
	/// <param name="seconds">The number of seconds that the gradient should be ramped down.</param>
	public void RampDownAllOverrides(float seconds)
	{
		GlobalVertexLightMixer.RampDown(seconds);
		UIVertexLightMixer.RampDown(seconds);

		VignetteMixer.RampDown(seconds);
		BloomMixer.RampDown(seconds);
		DistortionMixer.RampDown(seconds);
	}
	
	public void UpdateVertexLights()
	{
		Vector4 globalVertexLight = GlobalVertexLightMixer.Evaluate(GlobalVertexLightColor, GlobalVertexLightMul);
		Shader.SetGlobalColor("_GlobalVertexLight", globalVertexLight);

		// The skybox light is centred on 0.5, so a mid-grey colour gives zero. Example: 0.7 with a
		// multiplier of 2 gives 0.4.
		vector4Temp = new Vector4(SkyboxVertexLightColor.r, SkyboxVertexLightColor.g, SkyboxVertexLightColor.b, SkyboxVertexLightColor.a) - vector4Half;
		vector4Temp = vector4Temp * SkyboxVertexLightMul;

		Shader.SetGlobalColor("_SkyboxVertexLight", vector4Temp);
		Shader.SetGlobalColor("_UIVertexLight", UIVertexLightMixer.Evaluate(UIVertexLightColor, UIVertexLightMul));
	}

	Camera FindProFlaresCamera(Camera baseCam = null)
	{
		if (baseCam == null)
		{
			baseCam = FindMainCamera();
		}

		if (baseCam != null)
		{
			Camera[] cams = baseCam.gameObject.GetComponentsInChildren<Camera>();
			foreach (Camera cam in cams)
			{
				if (cam.gameObject.name.Contains("ProFlare"))
				{
					return cam;
				}
			}
		}
		return null;
	}

	Camera FindMainCamera()
	{
		if (Camera.main != null)
		{
			return Camera.main;
		}

		Camera[] cams = Camera.allCameras;
		foreach (Camera cam in cams)
		{
			if (cam.gameObject.name.Contains("SuperCam"))
			{
				return cam;
			}
		}
		return null;
	}

	T FindMainCameraComponent<T>() where T : Component
	{
		// Falls back to the first camera named SuperCam, which may return null even when a camera
		// is found.
		if (Camera.main != null && Camera.main.GetComponent<T>() != null)
        {
            return Camera.main.GetComponent<T>();
        }

        Camera[] cams = Camera.allCameras;
        foreach (Camera cam in cams)
        {
            if (cam.gameObject.name.Contains("SuperCam"))
            {
                return cam.gameObject.GetComponent<T>();
            }
        }
        return null;
    }

	T FindUICameraComponent<T>() where T : Component
	{
		Camera[] cams = Camera.allCameras;
		foreach (Camera cam in cams)
		{
			if (cam.gameObject.name.Contains("UICamera"))
			{
				return cam.gameObject.GetComponent<T>();
			}
		}

		GameObject uiCam = GameObject.Find("MainUI/UICamera");
		if (uiCam != null)
		{
			return uiCam.GetComponent<T>();
		}

		return null;
	}

	/// <summary>
	/// Update any post effects we have on this frame, such as vignette, blur, or bloom.
	/// </summary>
	public void UpdatePostEffects()
	{
		if (mainCameraPFXController != null)
		{
			mainCameraPFXController.distortionScale = DistortionMixer.Evaluate(DistortionIntensity);
			mainCameraPFXController.intensity = BloomMixer.Evaluate(BloomIntensity);
			mainCameraPFXController.bloomColor = BloomColor;
			mainCameraPFXController.Darkness = VignetteMixer.Evaluate(VignetteDarkness);
			mainCameraPFXController.Center = VignetteCenter;
			mainCameraPFXController.Contrast = VignetteContrast;
			mainCameraPFXController.ContrastCoeff.Set(VignetteContrastR, VignetteContrastG, VignetteContrastB);
			mainCameraPFXController.Sharpness = VignetteSharpness;
		}

	}

	/// <summary>
	/// Update the point lights.
	/// </summary>
	public void UpdatePointLights()
	{
		// Environment lights take the first slots and character lights follow, so the combined
		// count must stay within kMaxNumPointLights (3 + 5 = 8). Slots past the end of the lists
		// are cleared every frame so a removed light leaves nothing behind.
		int index = 0;

		// for each environmental light, gather its data and put it into the matrices & vectors
		// that we use to send point light data to the shaders.
		foreach (EnvironmentPointLightController pointLight in EnvironmentPointLights)
		{
			UpdateFromPointLight(pointLight, index);
			index++;
		}

		// for each character light, gather its data and put it into the matrices & vectors
		// that we use to send point light data to the shaders.
		foreach (CharacterPointLightController pointLight in CharacterPointLights)
		{
			UpdateFromPointLight(pointLight, index);
			index++;
		}

		// Everything that doesn't have a light in the scene gets zero'd out.
		for (; index < kMaxNumPointLights; index++)
		{
			// A null light clears the slot.
			UpdateFromPointLight(null, index);
		}
	}

	/// <summary>
	/// Hook up an environmental point light controller into the master list.  This is called on by the
	/// PointLightController's Awake() and must occur before the scene is rendered.  It is up to the
	/// PointLightController to rendezvouz with RenderGlobals and set itself up correctly.
	/// </summary>
	public void SetupPointLight(EnvironmentPointLightController pointLight)
	{
		// Registering a light twice does nothing, so a light never takes two slots.
		if (!EnvironmentPointLights.Contains(pointLight))
		{
			// Is the bucket full?  If so, make room for the new kid in town.
			if (EnvironmentPointLights.Count >= kNumEnvironmentPointLights)
			{
				RemovePointLight(EnvironmentPointLights[0]);
			}

			EnvironmentPointLights.Add(pointLight);
			pointLight.lightBucket = PointLightController.LightBucket.ENVIRONMENT;
			pointLight.hasBeenSetup = true;
		}
	}

	/// <summary>
	/// Hook up a character point light controller into the master list.  This is called on by the
	/// PointLightController's Awake() and must occur before the scene is rendered.  It is up to the
	/// PointLightController to rendezvouz with RenderGlobals and set itself up correctly.
	/// </summary>
	public void SetupPointLight(CharacterPointLightController pointLight)
	{
		if (!CharacterPointLights.Contains(pointLight))
		{
			// We've exceeded our bucket size, so swap out the old for the new.
			if (CharacterPointLights.Count >= kNumCharacterPointLights)
			{
				RemovePointLight(CharacterPointLights[0]);
			}

			CharacterPointLights.Add(pointLight);
			pointLight.lightBucket = PointLightController.LightBucket.CHARACTER;
			pointLight.hasBeenSetup = true;
		}
	}

	/// <summary>
	/// Remove the environment point light from the master list.
	/// </summary>
	public void RemovePointLight(EnvironmentPointLightController pointLight)
	{
		if (EnvironmentPointLights.Contains(pointLight))
		{
			pointLight.lightBucket = PointLightController.LightBucket.NONE;
			EnvironmentPointLights.Remove(pointLight);
		}
	}

	/// <summary>
	/// Remove the character point light from the master list.
	/// </summary>
	public void RemovePointLight(CharacterPointLightController pointLight)
	{
		if (CharacterPointLights.Contains(pointLight))
		{
			pointLight.lightBucket = PointLightController.LightBucket.NONE;
			CharacterPointLights.Remove(pointLight);
		}
	}

	/// <summary>
	/// Get data from the point light and put it into the global shader property vectors that we send to
	/// the shaders.  This is the work-horse behind the scenes that makes point lights work, and is called
	/// every frame.
	/// </summary>
	/// <param name="pointLight">The point light data structure we're gathering our data from.</param>
	/// <param name="index">Number of the point light out of the list of 8 lights we can send to the shaders.</param>
	void UpdateFromPointLight(PointLightController pointLight, int index)
	{
		// Indices outside 0..7 are ignored, so extra lights beyond eight are silently dropped.
		if (index >= kMaxNumPointLights || index < 0)
		{
			return;
		}

		// since the point lights shader vectors are split into two "banks" or "sets" since currently gpu & unity don't support 8-component vectors very well, 
		// we need to be able to traverse our 8 lights in an 0..7 fashion
		int currentDataSetIndex = index / 4;
		int currentShaderComponent = (index % 4);

		if (pointLight != null && pointLight.enabled && pointLight.gameObject.activeInHierarchy)
		{
			PointLightPositions[currentDataSetIndex].SetRow(currentShaderComponent, pointLight.transform.position);
			PointLightColors[currentDataSetIndex].SetRow(currentShaderComponent, pointLight.currentColor);
			PointLightIntensities[currentDataSetIndex][currentShaderComponent] = pointLight.currentIntensity;
			// A multiplier of zero on an active light gives infinity here. Empty slots store 0,
			// not a reciprocal.
			PointLightMultipliers[currentDataSetIndex][currentShaderComponent] = 1.0f / pointLight.multiplier;
		}
		else
		{
			// if there isn't a point light from the point light manager, unset it
			PointLightPositions[currentDataSetIndex].SetRow(currentShaderComponent, Vector4.zero);
			PointLightColors[currentDataSetIndex].SetRow(currentShaderComponent, Color.black);
			PointLightIntensities[currentDataSetIndex][currentShaderComponent] = 0.0f;
			PointLightMultipliers[currentDataSetIndex][currentShaderComponent] = 0.0f;
		}
	}
	
	/// <summary>
	/// Temp storage for team color processing calculations.
	/// </summary>
	Vector4 tempRed = new Vector4();
	Vector4 tempGreen = new Vector4();
	Vector4 tempBlue = new Vector4();

	/// <summary>
	/// This is where we need to set any static global variables.  There seems to be a general game architecture, it
	/// seems, where the scene is setup before our game manager is created.  Since it is only concerned about a few
	/// settings, at the moment we just deal with that here for the most part.
	/// </summary>
	public void SetShaderGlobals()
	{
		Shader.SetGlobalFloat("_LightProbesMultiplier", LightProbesMultiplier);
		Shader.SetGlobalColor("_FogColor", FogColor);
		Shader.SetGlobalVector("_FogParameters", FogParameters);
		Shader.SetGlobalColor("_ParticleTint", ParticleTint);
		Shader.SetGlobalTexture("_GridTex", _GridTex);
		Shader.SetGlobalVector("_GridOffset", _GridOffset);
		Shader.SetGlobalFloat("_GridIntensity", GridMaxIntensity * GridMix);


		if (ReflectionMap == null)
		{
			// With no cubemap assigned, a 1x1 white cubemap is created so shaders still have a
			// reflection texture. Its pixels are set without Apply.
			ReflectionMap = new Cubemap(1, TextureFormat.RGBA32, false);
			ReflectionMap.SetPixel(CubemapFace.NegativeX, 0, 0, new Color(1, 1, 1));
			ReflectionMap.SetPixel(CubemapFace.NegativeY, 0, 0, new Color(1, 1, 1));
			ReflectionMap.SetPixel(CubemapFace.NegativeZ, 0, 0, new Color(1, 1, 1));
			ReflectionMap.SetPixel(CubemapFace.PositiveX, 0, 0, new Color(1, 1, 1));
			ReflectionMap.SetPixel(CubemapFace.PositiveY, 0, 0, new Color(1, 1, 1));
			ReflectionMap.SetPixel(CubemapFace.PositiveZ, 0, 0, new Color(1, 1, 1));	
		}
		Shader.SetGlobalTexture("_ReflectionMap", ReflectionMap);
	}

	void OnDestroy()
	{
		DisableLowPerformanceWarning();
		ResetShaders();
		// Clearing _instance lets a later RenderGlobals become the singleton.
		_instance = null;
	}

    public static void PrepareForBuild()
    {
        if (Instance != null)
        {
            // only designed for Web builds
            RenderProfile profile = new RenderProfile();
            profile.Highest();
            Instance.CheckReplaceWaterShaderForLowEnd(profile);
            Instance.DisableLowPerformanceWarning();
        }
    }

	void ResetShaders()
	{
		// These clear the unsuffixed names, while the per-frame code writes names ending in 0 and
		// 1.
		Shader.SetGlobalMatrix("_PointLightPositions", Matrix4x4.zero);
		Shader.SetGlobalMatrix("_PointLightColors", Matrix4x4.zero);
		Shader.SetGlobalVector("_PointLightIntensities", Vector4.zero);
		Shader.SetGlobalVector("_PointLightMultipliers", Vector4.zero);

		Shader.SetGlobalVector("_EnvironmentLightDirection", Vector4.zero);
		Shader.SetGlobalColor("_EnvironmentLightDiffuseColor", Vector4.zero);
		Shader.SetGlobalColor("_EnvironmentLightSpecularColor", Color.black);

		Shader.SetGlobalVector("_CharacterLight1Direction", Vector4.zero);
		Shader.SetGlobalColor("_CharacterLight1DiffuseColor", Color.black);
		Shader.SetGlobalColor("_CharacterLight1SpecularColor", Color.black);

		Shader.SetGlobalVector("_CharacterLight2Direction", Vector4.zero);
		Shader.SetGlobalColor("_CharacterLight2DiffuseColor", Vector4.zero);
		Shader.SetGlobalColor("_CharacterLight2SpecularColor", Color.black);

		Shader.SetGlobalVector("_UILightDirection", Vector4.zero);
		Shader.SetGlobalColor("_UILightDiffuseColor", Vector4.zero);
		Shader.SetGlobalColor("_ParticleLightSpecularColor", Color.black);

		Shader.SetGlobalColor("_GlobalVertexLight", Color.black);

		Shader.SetGlobalFloat("_LightProbesMultiplier", 0.0f);
		Shader.SetGlobalColor("_FogColor", Color.black);
		Shader.SetGlobalColor("_ParticleTint", Color.black);
		Shader.SetGlobalVector("_FogParameters", Vector4.zero);

		Shader.SetGlobalTexture("_ReflectionMap", null);
	}
	#endregion
}
