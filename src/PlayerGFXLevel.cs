/*
 * Keeps the player's graphics level, an index from 0 to 5, in a static field and in PlayerPrefs.
 * Load reads it back, or else derives it from the active render profile's id. Apply saves it,
 * builds the matching RenderProfile, makes it active, and then sets up resolution, shaders,
 * cameras, scene and vsync.
 */
using UnityEngine;

public class PlayerGFXLevel
{
	// Named levels (see GetGFXLevelFromProfile); Epic is the "Highest" profile.
	public enum eGFXLevel
	{
		Epic = 4,
	}

	const string kPlayerGFXLevelSetting = "PlayerGFXLevelSetting";
	/// <summary>
	/// Matches the six cases 0 to 5 in GetProfileFromPlayerPrefs.
	/// </summary>
	public const int kNumPlayerGFXLevelSettings = 6;
	
	
	public static int NumPlayerGFXLevelSettings
	{
		get
		{
			return kNumPlayerGFXLevelSettings;
		}
	}
	
	/// <summary>
	/// The setter changes only the static field. Save is what writes it under the PlayerPrefs key.
	/// </summary>
	public static int CurrentPlayerGFXLevel
	{
		get
		{
			return currentPlayerGFXLevel;
		}
		set
		{
			currentPlayerGFXLevel = value;
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// A stored value wins. Without one, the level comes from the active profile, and with neither
	/// the field stays as it was and an error is logged.
	/// </summary>
	public static void Load()
	{
		if (PlayerPrefs.HasKey(kPlayerGFXLevelSetting))
		{
			currentPlayerGFXLevel = PlayerPrefs.GetInt(kPlayerGFXLevelSetting);
		}
		else
		{
			RenderProfile profile = null;
			if (RenderProfileManager.Instance != null)
			{
				profile = RenderProfileManager.Instance.ActiveProfile;
			}
			
			if (profile != null)
				currentPlayerGFXLevel = GetGFXLevelFromProfile(RenderProfileManager.Instance.ActiveProfile);
			else
			{
				Debug.LogError("No player gfx level setting found.  No render profile found.");
			}
		}
	}
	
	public static void Save()
	{
		PlayerPrefs.SetInt(kPlayerGFXLevelSetting, currentPlayerGFXLevel);
		PlayerPrefs.Save();
	}	
	
	public static void Reset()
	{
		if (PlayerPrefs.HasKey(kPlayerGFXLevelSetting))
		{
			PlayerPrefs.DeleteKey(kPlayerGFXLevelSetting);
		}
		
		if (RenderProfileManager.Instance != null && RenderProfileManager.Instance.ActiveProfile != null)
		{
			currentPlayerGFXLevel = GetGFXLevelFromProfile(RenderProfileManager.Instance.ActiveProfile);
		}
	}
	
	public static void Delete()
	{
		if (PlayerPrefs.HasKey(kPlayerGFXLevelSetting))
		{
			PlayerPrefs.DeleteKey(kPlayerGFXLevelSetting);
		}
	}
	
	/// <summary>
	/// Save runs first so GetProfileFromPlayerPrefs reads the current level. A level outside 0 to 5
	/// gives no profile, and the manager's active profile is used instead.
	/// </summary>
	public static void Apply()
	{
		Save();
		
		RenderProfile playerGFXLevelProfile = GetProfileFromPlayerPrefs();
		
		if (RenderProfileManager.Instance != null)
		{
			if (playerGFXLevelProfile != null)
				RenderProfileManager.Instance.ActiveProfile = playerGFXLevelProfile;
			else
				playerGFXLevelProfile = RenderProfileManager.Instance.ActiveProfile;
		}
		
		if (playerGFXLevelProfile == null)
			return;
		
		if (RenderProfileManager.Instance != null && RenderProfileManager.Instance.ActiveProfile != null)
		{
			if (ResolutionManager.Instance != null)
			{
				// A width of 0 restores the original resolution, and any other width caps it.
				if (playerGFXLevelProfile.screen_width_int == 0)
					ResolutionManager.Instance.OriginalResolution();
				else
					ResolutionManager.Instance.CapResolution(playerGFXLevelProfile.screen_width_int);
			}
			
			RenderProfileManager.Instance.ActiveProfile.SetupShaders(null);
			RenderProfileManager.Instance.ActiveProfile.SetupEveryCamera();
			RenderProfileManager.Instance.ActiveProfile.SetupScene();
			RenderProfileManager.Instance.ActiveProfile.SetupVsync();
		}
	}
	
	/// <summary>
	/// Makes a new profile for a stored level. Stored values outside 0 to 5, or no stored key,
	/// return null.
	/// </summary>
	public static RenderProfile GetProfileFromPlayerPrefs()
	{
		if (PlayerPrefs.HasKey(kPlayerGFXLevelSetting))
		{
			RenderProfile newProfile = new RenderProfile();
			
			switch (PlayerPrefs.GetInt(kPlayerGFXLevelSetting)) 
			{
			case 0:
				newProfile.Lowest();
				break;
			case 1:
				newProfile.Low();
				break;
			case 2:
				newProfile.Medium();
				break;
			case 3:
				newProfile.High();
				break;
			case 4:
				newProfile.Highest();
				break;
			case 5:
				newProfile.Ultra();
				break;
			default:
				return null;
			}
			
			return newProfile;
		}
		
		return null;
	}
	
	/// <summary>
	/// The order of the checks matters: "Lowest" and "Highest" also contain "Low" and "High", so
	/// they are tested inside those branches. For example, an id of "WindowsHigh" returns 3 before
	/// the Windows check is reached.
	/// </summary>
	public static int GetGFXLevelFromProfile(RenderProfile profile)
	{
		if (profile == null)
			return 0;
		
		if (profile._id.Contains("Low"))
		{
			if (profile._id.Contains("Lowest"))
				return 0;
			
			return 1;
		}
		else if (profile._id.Contains("Mid") || profile._id.Contains("Medium"))
		{
			return 2;
		}
		else if (profile._id.Contains("High"))
		{
			if (profile._id.Contains("Highest"))
				return 4;
			
			return 3;
		}
		else if (profile._id.Contains("Ultra"))
		{
			return 5;
		}
        else if (profile._id.Contains("Windows"))      // Windows always should have a full set of effects
        {
            return 5;
        }
		
		// An id matching no name gives -1, and Apply then maps no profile to it.
		return -1;
	}
	
	
	static int currentPlayerGFXLevel;
	
	static bool ProflareHasBeenShutOff = false;
}
