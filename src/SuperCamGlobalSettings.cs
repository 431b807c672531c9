/*
 * Holds per-screen-ratio camera settings and picks the entry that matches the found super camera's
 * aspect. When no entry matches, it logs an error and returns null.
 */
using UnityEngine;

public class SuperCamGlobalSettings : MonoBehaviour 
{
	public enum ScreenRatio
	{
		RATIO_16_9,
		RATIO_4_3,
		RATIO_3_2
	}

	[System.Serializable]
	public class CamSettings
	{
		public ScreenRatio Ratio = ScreenRatio.RATIO_4_3;
		/// <summary>
		/// The defaults give a linear blend from 0 to 1 over one second.
		/// </summary>
		public AnimationCurve InterruptBlendCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		public float InterruptBlendTime = 1f;
		public float FOVOffset;
	}

	public CamSettings[] Settings;

	public CamSettings GetActiveSettings()
	{
		ScreenRatio targetRatio = GetRatio();
		if (Settings == null)
		{
			Debug.LogError("Could not find super cam global settings for: " + targetRatio);
			return null;
		}
		for (int i = 0; i < Settings.Length; i++)
		{
			CamSettings setting = Settings[i];
			// Null entries are skipped, and the first matching ratio wins.
			if (setting != null && setting.Ratio == targetRatio)
			{
				return setting;
			}
		}
		Debug.LogError("Could not find super cam global settings for: " + targetRatio);
		return null;
	}

	public ScreenRatio GetRatio()
	{
		ScreenRatio r = ScreenRatio.RATIO_4_3;
		SuperCamController superCam = SuperCamUtility.FindCamera();
		if (superCam == null || superCam.Cam == null)
		{
			Debug.LogError("Could not find super camera for screen ratio!");
			return r;
		}

		// An aspect of 1.78 maps to 16:9, 1.5 to 3:2 and 1.33 to 4:3; with no camera, the default
		// 4:3 is used.
		if(superCam.Cam.aspect >= 1.7)
		{
			r = ScreenRatio.RATIO_16_9;
		}
		else if(superCam.Cam.aspect >= 1.5)
		{
			r = ScreenRatio.RATIO_3_2;
		}
		else
		{
			r = ScreenRatio.RATIO_4_3;
		}
		return r;
	}
}
