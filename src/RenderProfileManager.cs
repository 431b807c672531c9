/*
 * Holds one set of graphics options, filled from JSON or by the built-in presets, and applies it
 * to Unity: global shader keywords and LOD limits, post-effect components on cameras, the quality
 * level, the frame-rate target and an optional scene object. RenderProfileManager owns the active
 * profile. On Awake one coroutine fetches a profile, either from the server through ClientManager
 * or as a local Highest/Lowest preset chosen by the static gfxQualitySetting. A second coroutine
 * waits for that profile, lets a PlayerGFXLevel profile replace it, then applies shaders, quality
 * level and frame rate. RenderProfile.Draw is an IMGUI panel whose changes re-run the same apply
 * methods. SetupShaders writes the static particleDetail, and SetupScene reads the static
 * alphasGeoGroup that OnLevelWasLoaded refreshes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Client;

/// <summary>
/// Detail levels are the strings "Off", "Low", "Medium" and "High", and numeric settings are stored
/// as strings. Field defaults equal the Highest preset except that postfx_shadows is false and the
/// width and fps strings are "0".
/// </summary>
public class RenderProfile
{
	[JsonProperty("postfx_shadows")]
	public bool postfx_shadows;
	[JsonProperty("postfx_planar_reflections")]
	public bool postfx_planar_reflections;
	[JsonProperty("postfx_fsaa")]
	public bool postfx_fsaa;
	[JsonProperty("general_lowest")]
	public bool general_lowest;
	[JsonProperty("_id")]
	public string _id = string.Empty;
	[JsonProperty("character_fresnel")]
	public bool character_fresnel = true;
	[JsonProperty("character_specular")]
	public bool character_specular = true;
	[JsonProperty("character_outline")]
	public bool character_outline = true;
	[JsonProperty("character_normalmap")]
	public bool character_normalmap = true;
	[JsonProperty("character_reflections")]
	public bool character_reflections = true;
	[JsonProperty("enviro_reflections")]
	public bool enviro_reflections = true;
	[JsonProperty("enviro_fresnel")]
	public bool enviro_fresnel = true;
	[JsonProperty("enviro_specular")]
	public bool enviro_specular = true;
	[JsonProperty("enviro_normalmap")]
	public bool enviro_normalmap = true;
	[JsonProperty("enviro_fog")]
	public bool enviro_fog = true;
	[JsonProperty("enviro_vertex_animation")]
	public bool enviro_vertex_animation = true;
	[JsonProperty("enviro_detail")]
	public string enviro_detail = "High";
	[JsonProperty("postfx_bloom")]
	public bool postfx_bloom = true;
	[JsonProperty("postfx_vignette")]
	public bool postfx_vignette = true;
	[JsonProperty("postfx_distortion")]
	public bool postfx_distortion = true;
	[JsonProperty("fx_trails")]
	public string fx_trails = "High";
	[JsonProperty("fx_flare")]
	public bool fx_flare = true;
	[JsonProperty("fx_particles")]
	public string fx_particles = "High";
	/// <summary>
	/// Has no JsonProperty attribute, and SetupShaders recomputes it from general_lowest each time
	/// it runs, so any stored value is overwritten there.
	/// </summary>
	public bool fx_point_lights = true;
	[JsonProperty("system_quality")]
	public string system_quality = "Fantastic";
	/// <summary>
	/// Written to JSON under the key "screen_height". It is parsed by screen_width_int, and
	/// ResolutionManager.Setup passes it to CapResolution, where 0 leaves the resolution unchanged.
	/// </summary>
	[JsonProperty("screen_height")]
	public string screen_width_string = "0";
	/// <summary>
	/// Parsed by general_fps_target_int and passed to PerformanceStats.SetTargetFPS by SetupVsync.
	/// </summary>
	[JsonProperty("general_fps_target")]
	public string general_fps_target_string = "0";
    
    /// <summary>
    /// CurrentShaderLOD adds these shader LOD steps together. kShaderLOD_Max works out to 200 + 400
    /// + 800 = 1400.
    /// </summary>
    public static int kShaderLOD_Lowest = 100;
    public static int kShaderLOD_LightingMode = 50;
    public static int kShaderLOD_Regular = 200;
    public static int kShaderLOD_Shadows = 400;
    public static int kShaderLOD_Outline = 800;
    public static int kShaderLOD_Max = (kShaderLOD_Regular + kShaderLOD_Shadows + kShaderLOD_Outline);
    
	/// <summary>
	/// Returns 0 whenever the string is not a plain integer, for example "" or "1080p", so callers
	/// treat such input like "0".
	/// </summary>
	public int screen_width_int 
	{
		get
		{
			int val = 0;
			if (int.TryParse( screen_width_string, out val) == false)
			{
				return 0;
			}
			return val;
		}
	}
	
	public int general_fps_target_int
	{
		get
		{
			int val = 0;
			if (int.TryParse( general_fps_target_string, out val) == false)
			{
				return 0;
			}
			return val;
		}	
	}
    
    /// <summary>
    /// Starts at the regular step and adds the shadow and outline steps for the flags that are on.
    /// general_lowest replaces the whole sum with the lowest step. For example, shadows and outline
    /// both on give 200 + 400 + 800 + 1 = 1401, shadows only gives 601, and general_lowest gives
    /// 101.
    /// </summary>
    public int CurrentShaderLOD()
    {
        int lod = kShaderLOD_Regular;
        
        if (general_lowest == false)
        {
            if (postfx_shadows == true)
            {
                lod += kShaderLOD_Shadows;
            }
            if (character_outline == true)
            {
                lod += kShaderLOD_Outline;
            }
        }
        else
        {
            lod = kShaderLOD_Lowest;
        }
        
        // Every result is one above the summed steps, so the top value is 1401, not
        // kShaderLOD_Max.
        return (lod + 1);
    }
	
	/// <summary>
	/// Lowest() sets general_lowest to false, so it must run first and general_lowest is set to
	/// true afterwards.
	/// </summary>
	public void Unsupported()
	{
		Lowest();
		_id 		= "_Unsupported (Local)";
		general_lowest = true;
	}
	
	/// <summary>
	/// Base preset that Low, Medium, High and Unsupported build on. It clears general_lowest, so it
	/// gives the reduced feature set without the lowest LOD path. With outline and shadows off,
	/// CurrentShaderLOD returns 201.
	/// </summary>
	public void Lowest()
	{
		_id 							= "Lowest (Local)";
		character_fresnel 				= false;
		character_specular				= false;
		character_outline 				= false;
		character_normalmap 			= false;
		character_reflections 			= false;
		enviro_reflections				= false;
		enviro_fresnel 					= false;
		enviro_specular 				= false;
		enviro_normalmap 				= false;
		enviro_fog 						= false;
		enviro_vertex_animation 		= false;
		enviro_detail 					= "Low";
		postfx_bloom 					= false;
		postfx_vignette 				= false;
		postfx_distortion 				= false;
		fx_trails 						= "Low";
		fx_flare 						= false;
		fx_particles 					= "Low";
		system_quality 					= "Fastest";
		general_lowest 					= false;
		postfx_shadows					= false;
		screen_width_string				= "720";
		general_fps_target_string 		= "30";
	}
	
	/// <summary>
	/// Each preset from Low to High calls the one below it and then overrides a few fields, so
	/// changing Lowest also changes all of them.
	/// </summary>
	public void Low()
	{
		Lowest();
		_id 								= "Low (Local)";
		character_fresnel 					= true;
		postfx_vignette 					= true;
		fx_trails 							= "Medium";
		fx_particles 						= "Low";
		system_quality 						= "Fast";
		general_fps_target_string			= "30";
	}
	
	/// <summary>
	/// Turns shadows on while character_outline stays off from Lowest, so CurrentShaderLOD gives
	/// 601.
	/// </summary>
	public void Medium()
	{
		Low();
		_id 								= "Medium (Local)";
		postfx_shadows						= true;
		enviro_normalmap 					= true;
		postfx_bloom 						= true;
		fx_flare 							= true;
		screen_width_string					= "720";
		general_fps_target_string 			= "60";
	}
	
	/// <summary>
	/// Adds outline, so CurrentShaderLOD reaches 1401. Fields not set here keep their Lowest
	/// values, such as character_specular, enviro_fresnel and postfx_distortion.
	/// </summary>
	public void High()
	{
		Medium();
		_id 								= "High (Local)";
		character_outline 					= true;
		enviro_specular 					= true;
		enviro_reflections 					= true;
		enviro_vertex_animation 			= true;
		enviro_fog 							= true;
		screen_width_string					= "1080";
		general_fps_target_string 			= "60";
	}

	/// <summary>
	/// Sets every field explicitly and calls no other preset, so the result does not depend on the
	/// profile's earlier state.
	/// </summary>
	public void Highest()
	{
		_id 								= "Highest (Local)";
		character_fresnel 					= true;
		character_specular					= true;
		character_outline 					= true;
		character_normalmap 				= true;
		character_reflections 				= true;
		enviro_reflections					= true;
		enviro_fresnel 						= true;
		enviro_specular 					= true;
		enviro_normalmap 					= true;
		enviro_fog 							= true;
		enviro_vertex_animation 			= true;
		enviro_detail 						= "High";
		postfx_bloom 						= true;
		postfx_vignette 					= true;
		postfx_distortion 					= true;
		postfx_shadows 						= true;
		general_lowest 						= false;
		fx_trails 							= "High";
		fx_flare 							= true;
		fx_particles 						= "High";
		system_quality 						= "Fantastic";
		screen_width_string					= "1080";
		general_fps_target_string 			= "60";
	}
	
	public void Ultra()
	{
		_id 								= "Ultra (Local)";
		Highest();
		system_quality 						= "Ultra2x";
		general_fps_target_string 			= "60";
		// A width of "0" makes ResolutionManager.CapResolution return without changing the
		// resolution.
		screen_width_string					= "0";
	}

	/// <summary>
	/// Picks a preset from system memory in megabytes and the GPU name. 512 MB or less gives
	/// Lowest, and above 2048 MB gives High. Otherwise it gives Medium, except for the Apple rule
	/// below.
	/// </summary>
	public void BestGuess()
	{
		int mem = SystemInfo.systemMemorySize;
		
		if (mem <= 512)
		{
			Lowest();
		}
		else if (SystemInfo.graphicsDeviceName.Contains("Apple"))
		{
			// Takes the first run of digits in the GPU name. A number from 8 to 99 selects
			// Highest. For example 12 gives Highest, while 7 or 100 falls back to the memory test.
			var num = System.Text.RegularExpressions.Regex.Match(SystemInfo.graphicsDeviceName, @"\d+").Value;
			var theNum = System.Int32.Parse(num);
			if (theNum < 100 && theNum > 7) {
				Highest();
			}  else if (mem > 2048) {
				High();
			} else {
				Medium();
			}
		}
		else if (mem > 2048) 
		{
			High();
		}
		else
		{
			Medium();
		}
	}
	
	/// <summary>
	/// Only cameras that carry a PostEffectsController are configured, and Camera.allCameras lists
	/// only enabled cameras.
	/// </summary>
	public void SetupEveryCamera()
	{
		foreach (Camera c in Camera.allCameras)
		{
			if (c.gameObject.GetComponent<PostEffectsController>())
			{
				SetupCamera(c);
			}
		}
	}
	
	/// <summary>
	/// general_lowest forces the flare object and all three post effects off whatever their own
	/// flags say.
	/// </summary>
	public void SetupCamera(Camera c)
	{
		GameObject proFlareGo = BELNEZA.Keystone.Utils.FindGameObject("ProFlareSetup", c.gameObject, false, false);
		if (proFlareGo != null)
		{
			if (general_lowest == true)
			{
				proFlareGo.SetActive(false);
			}
			else
			{
				proFlareGo.SetActive(fx_flare);
			}
		}
		
		PostEffectsController pfxController = c.GetComponent<PostEffectsController>();		
			
		if (pfxController != null)
		{
			if (general_lowest == true)
			{
				pfxController.enableBloom = false;
				pfxController.enableVignette = false;
				pfxController.enableDistortion = false;
			}
			else
			{
				pfxController.enableBloom = postfx_bloom;
				pfxController.enableVignette = postfx_vignette;
				pfxController.enableDistortion = postfx_distortion;
			}
			// SHADOWS_ON is a global keyword, so this setting applies to every shader, not just
			// this camera.
			SetShaderKeyword("SHADOWS_ON", postfx_shadows);
			// A controller that reports IsUsed as false is disabled after its flags are set.
			if( !pfxController.IsUsed )
				pfxController.enabled = false;
		}
		else
		{
			Debug.LogWarning("pfxController == null");
		}
	}
	
	/// <summary>
	/// Without a dictionary only Shader.globalMaximumLOD is set, and per-shader maximumLOD values
	/// are left as they are.
	/// </summary>
	public void SetupShaders(Dictionary<string,List<Shader>> shaderDictionary=null)
	{
		fx_point_lights = general_lowest ? false : true;
		
		SetShaderKeyword("SHADOWS_ON", postfx_shadows);
		
		// These keywords switch features off, so each one is enabled when its flag is false.
		SetShaderKeyword("CHR_REFLECTION_OFF",		!character_reflections	);
		SetShaderKeyword("CHR_FRESNEL_OFF",  		!character_fresnel		);
		SetShaderKeyword("CHR_SPECULAR_OFF",		!character_specular		);
		// Emissive follows the specular flag, and no field of its own exists for it.
		SetShaderKeyword("CHR_EMISSIVE_OFF", 		!character_specular		);
		SetShaderKeyword("CHR_NORMALMAP_OFF", 		!character_normalmap	);

		SetShaderKeyword("ENV_REFLECTION_OFF",		!enviro_reflections		);
		SetShaderKeyword("ENV_FRESNEL_OFF", 		!enviro_fresnel 		);
		SetShaderKeyword("ENV_SPECULAR_OFF",		!enviro_specular		);
		SetShaderKeyword("ENV_EMISSIVE_OFF",		!enviro_specular		);
		SetShaderKeyword("ENV_NORMALMAP_OFF",  		!enviro_normalmap		);
		SetShaderKeyword("ENV_FOG_OFF",				!enviro_fog				);
		SetShaderKeyword("ENV_VERTEX_ANIMATION_OFF",!enviro_vertex_animation);
        
        Shader.globalMaximumLOD = CurrentShaderLOD();
        if(shaderDictionary != null)
		{
			// Only the "Character" and "Environment" lists get the per-shader limit, and any other
			// key is ignored.
			int lod = CurrentShaderLOD();
			if (shaderDictionary.ContainsKey("Character"))
			{
				foreach (Shader shader in shaderDictionary["Character"])
				{
					shader.maximumLOD = lod;
				}
			}
			if (shaderDictionary.ContainsKey("Environment"))
			{
				foreach (Shader shader in shaderDictionary["Environment"])
				{
					shader.maximumLOD = lod;
				}
			}
		}
		
		// Matching is exact. "Off", lowercase values and any other string fall to the default and
		// become LOW.
		switch(fx_particles)
		{
			case "High": 
				RenderProfileManager.particleDetail = RenderProfileManager.ParticleDetail.PARTICLEDETAIL_HIGH;
				break;
			case "Medium": 
				RenderProfileManager.particleDetail = RenderProfileManager.ParticleDetail.PARTICLEDETAIL_MEDIUM;
				break;
			case "Low": 
				RenderProfileManager.particleDetail = RenderProfileManager.ParticleDetail.PARTICLEDETAIL_LOW;
				break;
			default:
				RenderProfileManager.particleDetail = RenderProfileManager.ParticleDetail.PARTICLEDETAIL_LOW;
				break;
		}
	}
	
	/// <summary>
	/// The object stays active for every detail value except exactly "Low", so "Off" and "Medium"
	/// both keep it on. alphasGeoGroup is null until OnLevelWasLoaded finds an "Alphas" object.
	/// </summary>
	public void SetupScene()
	{
		if (RenderProfileManager.alphasGeoGroup != null)
		{
			RenderProfileManager.alphasGeoGroup.SetActive((enviro_detail != "Low"));
		}
	}

	public void SetQualityLevel()
	{
		SetQualityLevelByName(system_quality);
	}
	
	//Sets Quality Level by name  (don't pass in a LOD index!!!)
	private void SetQualityLevelByName(string name)
	{
		// Searches QualitySettings.names for an exact match and falls back to index 3 when none is
		// found. The true argument lets Unity also apply the expensive changes that come with the
		// level.
		var idx = 0;
        var qualityNames      = QualitySettings.names;
        var qualitySettingIdx = 3; //default to quality setting index 3
        for (idx = 0; idx < qualityNames.Length; idx++)
        {
            if (qualityNames[idx] == name)
            {
                qualitySettingIdx = idx;
                break;
            }
        }
        QualitySettings.SetQualityLevel(qualitySettingIdx, true);
	}
	
	/// <summary>
	/// An unparsable target string arrives here as 0.
	/// </summary>
	public void SetupVsync()
	{
		PerformanceStats.SetTargetFPS(general_fps_target_int);
	}

	/// <summary>
	/// Keywords are global, so they affect every shader that declares them.
	/// </summary>
	public static void SetShaderKeyword(string keyword, bool on)
	{
		if(on)
		{
			Shader.EnableKeyword(keyword);
		}
		else
		{
			Shader.DisableKeyword(keyword);
		}		
	}
    
	/// <summary>
	/// Draw() draws the controls without horizontal groups, while Draw(options) groups them in
	/// rows.
	/// </summary>
	public void Draw()
	{
		Draw(false, null);
	}
	
	public void Draw(params GUILayoutOption[] options)
	{
		Draw(true, options);
	}
	
	public void Draw(bool horizontalGrouping, params GUILayoutOption[] options)
	{
		// Clearing the flag first means a change seen at the end came from controls drawn in this
		// call.
		GUI.changed = false;
		
		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		// Shows the current global LOD and screen size, which may differ from the profile until
		// the settings have been applied.
		GUILayout.Label(_id +", ShaderLOD: "+ Shader.globalMaximumLOD + " " + Screen.width + "x" + Screen.height, options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		GUILayout.Space(5);

		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
        general_lowest			= ToggleWrapper("general_lowest", 			 general_lowest,		 options);
		general_fps_target_string= FPSTargetWrapper("fps_target", 		general_fps_target_string,	 	 options);
		postfx_shadows			= ToggleWrapper("postfx_shadows", 			 postfx_shadows,		 options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}

		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		character_outline		= ToggleWrapper("character_outline",		 character_outline,		 options);
		character_normalmap		= ToggleWrapper("character_normalmap",		 character_normalmap,	 options);
		character_specular		= ToggleWrapper("character_specular",		 character_specular,	 options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}		
		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		character_fresnel		= ToggleWrapper("character_fresnel",		 character_fresnel,		 options);
		character_reflections	= ToggleWrapper("character_reflections",	 character_reflections,	 options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		
		GUILayout.Space(5);
		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}

		enviro_normalmap	    = ToggleWrapper("enviro_normalmap", 		 enviro_normalmap, options);
		enviro_specular		    = ToggleWrapper("enviro_specular", 			 enviro_specular, options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		enviro_fresnel		    = ToggleWrapper("enviro_fresnel", 			 enviro_fresnel, options);
		enviro_reflections		= ToggleWrapper("enviro_reflections", 		 enviro_reflections, options);

		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		
		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}

		enviro_fog				= ToggleWrapper("enviro_fog", 				 enviro_fog, options);
		enviro_vertex_animation = ToggleWrapper("enviro_vertex_animation",	 enviro_vertex_animation, options);

		enviro_detail			= LodWrapper(	"enviro_detail", 			 enviro_detail, options);
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}

		GUILayout.Space(5);


		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		postfx_bloom = 			ToggleWrapper("postfx_bloom", 			postfx_bloom,			options);
		postfx_vignette = 		ToggleWrapper("postfx_vignette", 		postfx_vignette, 		options);
		postfx_fsaa = 			ToggleWrapper("postfx_fsaa", 			postfx_fsaa, 			options);

		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}

		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		GUILayout.Space(5);
 		
 		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}

		GUILayout.Space(5);

		if (horizontalGrouping)
		{
			GUILayout.BeginHorizontal();
		}
		fx_flare = 				ToggleWrapper("fx_flare", 				fx_flare, 				options);
		fx_particles = 			LodWrapper(	  "fx_particles", 			fx_particles, 			options);

		fx_trails = 			LodWrapper(	  "fx_trails", 				fx_trails, 				options);

		if (horizontalGrouping)
		{
			GUILayout.EndHorizontal();
		}
		
		// The button re-runs the apply steps even when no value changed.
		bool forceChangeSettings = false;
		if (GUILayout.Button("Re-apply existing settings", options))
		{
			forceChangeSettings = true;
		}
		
		// Re-applies shaders with the shader dictionary, then cameras, scene and frame rate.
		// RenderGlobals.Instance is only called when it exists.
		if (GUI.changed || forceChangeSettings)
		{
			SetupShaders(RenderGlobals.GetShaderDictionary());
			SetupEveryCamera();
			SetupScene();
			SetupVsync();
			
			if (RenderGlobals.Instance != null)
			{
				RenderGlobals.Instance.CheckReplaceWaterShaderForLowEnd(this);
			}
		}
	}

	/// <summary>
	/// Draws a green "ON" or red "OFF" button, flips the value when it is clicked, and restores
	/// GUI.color afterwards.
	/// </summary>
	public static bool ToggleWrapper(string text, bool value, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		
		bool ret = value;
		if (value == true)
		{
			GUI.color 	= Color.green;
			if (GUILayout.Button(text +" ON", options))
			{
				ret = false;
			}
		}
		else
		{
			GUI.color 	= Color.red;
			if (GUILayout.Button(text +" OFF", options))
			{
				ret = true;
			}
		}		
		GUI.color 	= defaultColor;
		
		return ret;
	}


	/// <summary>
	/// Cycles Off → Low → Medium → High → Off with case-insensitive matching. A value outside these
	/// four draws no button and is returned unchanged.
	/// </summary>
	public static string LodWrapper(string text, string lod, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		if (lod.Equals("Off", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.gray;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "Low";
			}
		}
		else if (lod.Equals("Low", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.red;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "Medium";
			}
		}
		else if (lod.Equals("Medium", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.yellow;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "High";
			}
		}
		else if (lod.Equals("High", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.green;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "Off";
			}
		}
		GUI.color 	= defaultColor;
		
		return lod;
	}

	/// <summary>
	/// Cycles "0" → "30" → "60" → "0". Any other string draws no button and is returned unchanged.
	/// </summary>
	public static string FPSTargetWrapper(string text, string lod, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		if (lod.Equals("0", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.gray;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "30";
			}
		}
		else if (lod.Equals("30", StringComparison.OrdinalIgnoreCase))
		{			
			GUI.color 	= Color.yellow;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "60";
			}
		}
		else if (lod.Equals("60", StringComparison.OrdinalIgnoreCase))
		{
			GUI.color 	= Color.green;
			if (GUILayout.Button(text +":"+ lod, options))
			{
				lod = "0";
			}
		}
		GUI.color 	= defaultColor;
		
		return lod;
	}
	
	
	/// <summary>
	/// Writes QualitySettings.antiAliasing directly, cycling 0 → 2 → 4 → 0. Other sample counts
	/// such as 8 draw no button.
	/// </summary>
	public static void FSAAWrapper(string text, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		
		string antiAliasingDesc;
		if (QualitySettings.antiAliasing == 0)
		{
			antiAliasingDesc = "Off";
			GUI.color 	= Color.gray;
			if (GUILayout.Button(text +":"+ antiAliasingDesc, options))
			{
				QualitySettings.antiAliasing = 2;
			}
		}
		else if (QualitySettings.antiAliasing == 2)
		{
			antiAliasingDesc = "2x";
			GUI.color 	= Color.yellow;
			if (GUILayout.Button(text +":"+ antiAliasingDesc, options))
			{
				QualitySettings.antiAliasing = 4;
			}
		}
		else if (QualitySettings.antiAliasing == 4)
		{
			antiAliasingDesc = "4x";
			GUI.color 	= Color.green;
			if (GUILayout.Button(text +":"+ antiAliasingDesc, options))
			{
				QualitySettings.antiAliasing = 0;
			}
		}
		GUI.color 	= defaultColor;
	}
	
	
	/// <summary>
	/// Float equality is exact. A click moves to the next entry and wraps around, so values {0.5,
	/// 1, 2} with value 2 yield 0.5.
	/// </summary>
	public static float MultiFloatSelect(string text, float[] values, float value, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		bool found = false;
		for (int i = 0; i < values.Length; i++)
		{
			// Each entry equal to the value draws its own button, and the loop stops after the
			// first click.
			if (value == values[i])
			{
				found = true;
				if (GUILayout.Button(text +":"+ value.ToString(), options))
				{
					int idx = i + 1;
					if (idx > values.Length-1)
					{
						idx = 0;
					}
					value = values[idx];
					break;
				}
			}
		}
		// A value not in the array shows one button that resets it to the first entry.
		if (found == false)
		{
			if (GUILayout.Button(text +":"+ value.ToString(), options))
			{
					value = values[0];
			}
		}
		GUI.color 	= defaultColor;

		return value;
	}
	

	/// <summary>
	/// Draws a label row and then one button per value, formatted with "F". The button for the
	/// current value is green, and clicking a button selects its value.
	/// </summary>
	public static float MultiButtonFloatSelect(string text, float[] values, float value, params GUILayoutOption[] options)
	{
		Color defaultColor 	= GUI.color;
		
		GUILayout.BeginHorizontal();
		GUILayout.Label(text);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		// value can change partway through the loop, so buttons later in the same pass are
		// coloured against the new value.
		for (int i = 0; i < values.Length; i++) 
		{
			if (values[i] == value)
			{
				GUI.color = Color.green;
			}
			else
			{
				GUI.color = defaultColor;
			}
			if (GUILayout.Button(values[i].ToString("F"), options))
			{
				value = values[i];
			}
		}
		GUILayout.EndHorizontal();
		
		GUI.color 	= defaultColor;

		return value;
	}
}

public class RenderProfileManager : MonoBehaviour
{
	/// <summary>
	/// Matches JSON of the form {"profiles": [...]}.
	/// </summary>
	public class RenderingProfileWrapper
    {
		[JsonProperty("profiles")]
		public List<RenderProfile>	profiles;
    }
	
	/// <summary>
	/// Set by Awake, so the most recently awakened manager becomes Instance.
	/// </summary>
	private static RenderProfileManager _instance;
	public  static RenderProfileManager Instance
	{
		get { return _instance; }
	}
	
	private RenderProfile	_activeProfile;
	public RenderProfile	ActiveProfile
	{
		get
		{
			return _activeProfile;
		}
		
		set
		{
			_activeProfile = value;
		}
	}
	
	/// <summary>
	/// Set only by the server path of GetActiveProfile, from the server reply or from the BestGuess
	/// fallback. It stays null with the HIGHEST and LOWEST settings.
	/// </summary>
	private RenderProfile	_serverProfile;
	public RenderProfile	ServerProfile
	{
		get { return _serverProfile; }
	}
	
	
	/// <summary>
	/// When no server profile exists, the current active profile is simply re-applied. No shader
	/// dictionary is passed, so only the global LOD limit changes.
	/// </summary>
	public void ResetToServerProfile()
	{
		if (_serverProfile != null)
		{
			_activeProfile = _serverProfile;
		}
		
		ActiveProfile.SetupShaders();
		ActiveProfile.SetupEveryCamera();
		ActiveProfile.SetupScene();
		ActiveProfile.SetupVsync();
	}
	
	public List<RenderProfile> 	profiles = new List<RenderProfile>();
	
	/// <summary>
	/// Returns null when no manager has awakened yet.
	/// </summary>
	public static RenderProfile		GetActiveProfile()
	{
		if (Instance != null)
		{
			return Instance.ActiveProfile;
		}
		
		return null;
	}
	
	public enum GFXQualitySetting : int 
	{
		SERVER		= 0,
		HIGHEST		= 1,
		LOWEST		= 2,
		NUM_SETTINGS,
	}
	
	/// <summary>
	/// Read once by GetActiveProfile when Awake starts it, so it must be set before the manager
	/// awakens to take effect.
	/// </summary>
	public static GFXQualitySetting gfxQualitySetting = GFXQualitySetting.SERVER;
	
	public enum ParticleDetail : int 
	{
		PARTICLEDETAIL_HIGH = 0,
		PARTICLEDETAIL_MEDIUM,
		PARTICLEDETAIL_LOW,
		PARTICLEDETAIL_IGNORE
	}
	/// <summary>
	/// Stays IGNORE until SetupShaders maps fx_particles onto it.
	/// </summary>
	public static ParticleDetail particleDetail = ParticleDetail.PARTICLEDETAIL_IGNORE;
	
	public static GameObject alphasGeoGroup;
	
	public bool lowPerformance;
    /// <summary>
    /// Static and never cleared, so only the first manager in the process runs SetupSelf's apply
    /// steps.
    /// </summary>
    private static bool setupComplete = false;
	
	private void Awake()
	{
		_instance = this;
		
		// The profile arrives through this coroutine, and SetupSelf polls for it in parallel.
		StartCoroutine( GetActiveProfile(null) );
		
        StartCoroutine(SetupSelf());
	}
	
	private IEnumerator SetupSelf()
	{
        if (setupComplete == true)
        {
            yield break;
        }
        
        // Waits frame by frame. If GetActiveProfile exits early, for example when
        // Setup.LoadBattleSim is set, this waits until other code assigns ActiveProfile.
        while (_activeProfile == null)
        {
            yield return new WaitForEndOfFrame();
        }
        
		// Checked against the fetched profile before any player-prefs profile replaces it.
		if (_activeProfile._id.Contains("_Unsupported") == true)
		{
			this.lowPerformance = true;
		}
		
        // A profile saved in player prefs takes precedence over the fetched one.
        RenderProfile customProfile = PlayerGFXLevel.GetProfileFromPlayerPrefs();
        if (customProfile != null)
        {
            ActiveProfile = customProfile;
        }
		
		// Applies shaders, quality level and frame rate only. Cameras and the scene object are
		// configured by SetupCamera, SetupEveryCamera and SetupScene.
		_activeProfile.SetupShaders(RenderGlobals.GetShaderDictionary());		
		_activeProfile.SetQualityLevel();
		_activeProfile.SetupVsync();
        
        setupComplete = true;
	}
	
	/// <summary>
	/// Each loaded scene gets a fresh lookup. GameObject.Find leaves the field null when no active
	/// "Alphas" object exists.
	/// </summary>
	private void 	OnLevelWasLoaded(int level)
	{
		alphasGeoGroup = null;

		alphasGeoGroup = GameObject.Find("Alphas");
	}
	
	/// <summary>
	/// The server path only sends the request and ends, so ActiveProfile and cb are set later,
	/// inside the reply callback. The local presets assign the profile at once and never call cb.
	/// </summary>
	public IEnumerator GetActiveProfile(System.Action cb)
	{
		if (Setup.LoadBattleSim)
		{
			yield break;
		}
		
		switch(gfxQualitySetting)
		{
			case GFXQualitySetting.SERVER:
			{
				while( ClientManager.Instance == null )
				{
					yield return new WaitForEndOfFrame();
				}
		
				while( ClientManager.Instance.UserService == null )
				{
					yield return new WaitForEndOfFrame();
				}
			
				//Send Device Config to Server to get server profile.
				BELNEZA.Client.Model.DeviceConfig dc = new BELNEZA.Client.Model.DeviceConfig();
				dc.Model = SystemInfo.deviceModel;
				dc.OS = BELNEZA.Keystone.Utils.GetOperatingSystem();
				dc.Ram = SystemInfo.systemMemorySize;
				dc.GPU = SystemInfo.graphicsDeviceName;
				dc.CPU = SystemInfo.processorType;
				dc.Pixels = Screen.width * Screen.height;
				
				// Both fields point at the same object, so later edits to the active profile also
				// show in ServerProfile.
				ClientManager.Instance.UserService.GetServerProfile( dc , ( err , data ) => {
					ActiveProfile = data;
					_serverProfile = data;
					
					string asJson = JsonConvert.SerializeObject(data);
					// A null reply serializes as "null", which triggers the BestGuess preset. That
					// preset is then recorded as the server profile as well.
					if(asJson == "null" || string.IsNullOrEmpty(asJson))
					{
						//Use our builtin best guess if we didn't get a server profile back from the data store.
						ActiveProfile = new RenderProfile();
						ActiveProfile.BestGuess();
						
						_serverProfile = ActiveProfile;
					}

					if (cb != null)
					{
						cb();
					}
				} );
			}
			break;
			
			case GFXQualitySetting.HIGHEST:
			{
				_activeProfile = new RenderProfile();
                _activeProfile.Highest();
                
                yield break;
			}

			case GFXQualitySetting.LOWEST:
			{	
				_activeProfile = new RenderProfile();
				_activeProfile.Lowest();
				
				yield break;
			}
		}
	}

	/// <summary>
	/// Linear search by exact _id. It returns the first match, or null when nothing matches.
	/// </summary>
	public RenderProfile GetProfile(string id)
	{
		for (int i = 0; i < profiles.Count; i++)
		{
			if (id == profiles[i]._id)
			{
				return profiles[i];
			}
		}
		
		return null;
	}
}
