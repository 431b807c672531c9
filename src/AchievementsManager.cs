/*
 * Reports achievement progress to the platform Social API, keyed by each entry's GooglePlayRef,
 * and reloads achievements before running a callback; the static Instance stays null until Awake
 * runs.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Newtonsoft.Json.Linq;
using BELNEZA.Client.Gamedata;

public class AchievementsManager : MonoBehaviour
{
	static AchievementsManager _instance;
	static Action<bool> bbg;

	public static AchievementsManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void UpdateAchievement (AchievementData data, float progress)
	{
		if (data == null) return;

		string achievementID = null;
		achievementID = data.GooglePlayRef;
		if (achievementID == null) return;

		//unlock on Google
		Social.ReportProgress (achievementID, progress, result => { });
	}

	public void LoadAchievements (Action cb)
	{
		// With no authenticated local user, cb is never called.
		if (Social.localUser != null && Social.localUser.authenticated) {
			Social.LoadAchievements (achievements => {
				cb();
			});
		}
	}
}
