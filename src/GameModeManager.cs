/*
 * Switches the app between modes, each one a GameMode prefab loaded from Resources as
 * "GameMode/<type name>". SetMode fades the UI windows out and then calls StartSetMode, which
 * records the type and data and runs SwitchMode. SwitchMode fades out and unloads the old mode,
 * then instantiates the new one and fades out its windows. It then clears cached FX events,
 * unloads unused assets and loads the new mode. After a garbage collection and a render-setting
 * restore, it fades the mode in, calls OnReady and broadcasts ON_GAME_MODE_READY. The isBusy flag
 * rejects overlapping switches unless the request is forced.
 */
using System;
using UnityEngine;
using System.Collections;
using BELNEZA.Events;

public class BaseModeConfig {
	public GameModeManager.GameModeType PrevModeType;
	public System.Object PrevModeData;
}

public abstract class GameMode : MonoBehaviour
{
	public System.Object Data;
	public abstract IEnumerator OnLoad();
	public abstract IEnumerator OnUnload();

	public abstract void OnReady ();

	public abstract IEnumerator FadeIn();
	public abstract IEnumerator FadeOut();
}

public class GameModeManager : MonoBehaviour
{
	public enum GameModeType
	{
		TitleScreenMode,
		MainMode,
		BattleMode,
		CampaignMode,
		EventCampaignMode,
		BookMode,
		CharacterManagementMode,
		GuildMode,
		PVPMode,
		ProtoMode,
		Undefined,
		AutomationMode,
		HailMode,
		HailMenuMode,
        TransitionMode,
    }

	private static GameModeManager _instance;
	
	private GameObject currentGameMode;
	private bool isBusy = false;
    private static float _startTimestamp;

	public GameModeType CurrentModeType { get; private set; }

	public System.Object CurrentModeData { get; private set; }
	
	public GameObject GameModeObject
	{
		get{ return currentGameMode;}
	}
	
	public static GameModeManager Instance
	{
		get
		{
			// The getter falls back to a scene search when Awake has not yet assigned the
			// instance.
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(GameModeManager)) as GameModeManager;
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		CurrentModeType = GameModeType.Undefined;
		_instance = this;
	}
	
	IEnumerator SwitchMode(GameModeType modeType, GameObject g, System.Object data = null, bool forceLoad = false)
	{
		// The screen is kept awake for the whole switch and returned to the system setting after
		// FadeIn.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(currentGameMode != null)
		{
			GameMode currentGameModeObject = currentGameMode.GetComponent<GameMode>();
			
			if(currentGameModeObject != null)
			{
				// A request for the mode already loaded ends the coroutine early unless it is
				// forced.
				if(!forceLoad && g.GetComponent<GameMode>().name == currentGameModeObject.name)
				{
					yield break;
				}

	
				yield return StartCoroutine(currentGameModeObject.FadeOut());
				
				yield return StartCoroutine(currentGameModeObject.OnUnload());

				Destroy(currentGameMode);
			}
		}

		currentGameMode = Instantiate(g);
		// The prefab name is copied so later comparisons match it instead of Unity's "(Clone)"
		// suffix.
		currentGameMode.name = g.name;
		DontDestroyOnLoad(currentGameMode);
		GameMode gm = currentGameMode.GetComponent<GameMode>();
		gm.Data = data;

		yield return StartCoroutine(gm.FadeOut()); // Fadeout current Hail windows

		if (FXManager.Instance != null) {
			FXManager.Instance.ClearCachedEvents();
		}
		yield return Resources.UnloadUnusedAssets();

		yield return StartCoroutine(gm.OnLoad());

		System.GC.Collect();
		
		// Restoring custom render settings for every camera again
		if (RenderProfileManager.Instance.ActiveProfile != null)
		{
			RenderProfileManager.Instance.ActiveProfile.SetupEveryCamera();
			RenderProfileManager.Instance.ActiveProfile.SetupScene();
		}

		yield return StartCoroutine(gm.FadeIn());
		
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		gm.OnReady();
		
		isBusy = false;
		
		GameEventsManager.Instance.BroadcastMessage("ON_GAME_MODE_READY", modeType);
	}
	
	public void SetMode(GameModeType gt, System.Object data = null, Action onFadedOut = null, bool forceLoad = false)
	{
		// A request for the current mode type is ignored unless forceLoad is set.
		if (!forceLoad && this.CurrentModeType == gt)
		{
			return;
		}

		_startTimestamp = Time.fixedTime;

	    Hail.UI.WindowsManager.FadeOut(
			() =>
			{
				if (onFadedOut != null)
			    {
			        onFadedOut.Invoke();
			    }

			    StartSetMode(gt, data, forceLoad);
			});
	}

	void StartSetMode(GameModeType gt, System.Object data = null, bool forceLoad = false)
	{
	    if (isBusy)
	    {
	        if (!forceLoad)
	        {
	            return;
	        }
	        // A forced request made while busy stops the running switch coroutine and starts a new
	        // switch.
	        StopAllCoroutines();
	    }

	    isBusy = true;

        string strMode = gt.ToString();
        GameObject gmPrefab = (GameObject)Resources.Load("GameMode/" + strMode, typeof(GameObject));

        if (gmPrefab != null)
        {
            // The type and data are recorded only when the prefab loads, and before the switch
            // itself completes.
            CurrentModeType = gt;
            CurrentModeData = data;
            
            StartCoroutine(SwitchMode(gt, gmPrefab, data, forceLoad));
        }
        else
        {
            HailDebug.Warning("Failed to load " + gt.ToString() + ".prefab");
        }
    }
}
