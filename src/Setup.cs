/*
 * Boots the app on one persistent object that holds its managers. Start sets engine options,
 * shader keywords, logging and localization. After the splash movie, LetsGo runs BeginSetup, which
 * loads the core bundles, shows the title screen, checks free disk space and logs in.
 * OnClientDataDownloaded runs CheckSubsystems, which downloads and loads the remaining bundles
 * while feeding progress counters on TitleScreenController, applies saved audio volumes and
 * switches to ProtoMode. The static flags are read elsewhere to pick start modes and to decide on
 * server use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA;
using BELNEZA.Keystone;
using Hail;
using static ProtoMode;
using Helpshift;
using OZ;
using Fabric.Crashlytics;
using BELNEZA.Client;
using UI;
using TuneSDK;
public class Setup : MonoBehaviour
{

	public static bool LoadPrototypeOnStart = true;
	public static bool LoadPrototypeArena   = false;
	public static bool LoadQuickStart       = false;
	public static bool LoadHail             = false;
	public static bool LoadAutomation       = false;
	public static bool LoadBattleSim        = false;
	public static bool LoadDemo             = false;

	public static bool OfflineMode		    = false;

	public static bool ReconnectMatch = true;

	public static bool enableTelemetry = true;

	public static bool fromMenu;
	public static bool mainGame;
	public static bool ForceHTTP;
	public static bool ForceSocketIO;
	public static bool FacebookLogin;
	public static bool GameCenterLogin;

	public static string DebugLocale = String.Empty;
	public static string DebugUser = String.Empty;

	public static bool GodMode;

	public static bool FTEEnabled;
	public static bool ShowAllQuests;

	public static bool ServerDebugSlowAndErrorsEnabled;

	public static bool hasIntroMoviePlayed;

    public static bool inactiveEnvironment;
    public static bool isPointingToGreenEnv;

	public static bool fromSelector;

	public static bool menuFlow;
	public static bool iOSCheckAuthenticationOnFirstTime = true;
	
	/// <summary>
	/// fromMenu is false from Awake until Start finishes, and again after OnDestroy.
	/// </summary>
	void Awake() {
		fromMenu = false;
	}
	
	void Start() {
		JsonConfig.Initialize();
		OZ.GameplayUtility.Initialize();

		FTEEnabled = true;

		Crashlytics.SetKeyValue("Build Number", BuildInfo.Number.ToString());

		fromMenu = true;
		// Switches shaders to their runtime variant; OnDestroy swaps the two keywords back.
		Shader.DisableKeyword("EDITOR");
		Shader.EnableKeyword("RUNTIME");
		// The object survives scene loads, so every manager registered on it later persists with
		// it.
		DontDestroyOnLoad(gameObject);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;

		gameObject.AddComponent<MoviePlayer>();
        gameObject.RegisterComponent<global::BELNEZA.Keystone.Core>();
		
		PlatformHelper.Initialize();


        // From here on, every log message passes through HandleLog.
        Application.logMessageReceived += HandleLog;


		// initialize loc here because some code will use it immediatley after we trigger start
        LocalizationManager.Instance.Initialize();
			
        // Localization components that were already awake are refreshed so their text comes from
        // the manager just initialized.
        Localization[] locs = FindObjectsOfType<Localization>();
        foreach (Localization loc in locs) {
            loc.Refresh();
		}


        gameObject.RegisterComponent<DownloadObbOriginal>();
	}

	public void LetsGo() {

		LocalizationManager.Instance.Initialize();


		GameObject bootUI = GameObject.Find("BootUI");
		if (bootUI != null) {
			UnityEngine.Object.Destroy(bootUI);
		}

		// Flushes PlayerPrefs to disk before the long setup coroutine starts.
		PlayerPrefs.Save();

		StartCoroutine(BeginSetup());
	}
	
	public void OnDestroy() {
		fromMenu = false;
		Shader.DisableKeyword("RUNTIME");
		Shader.EnableKeyword("EDITOR");
	}
	
	/// <summary>
	/// True only when none of the offline, quick-start, automation or Hail flags is set; any one of
	/// them keeps the game off the server.
	/// </summary>
	public static bool ShouldCallServer()
	{
		return !OfflineMode && !LoadQuickStart && !LoadAutomation && !LoadHail;
	}
	
	IEnumerator PlaySplash()
	{
		// Setup continues with LetsGo whether the movie played out or was skipped; the skipped
		// flag is ignored.
		MoviePlayer.Instance.PlayMovie ("BELNEZA.mp4", (skipped) =>
		{
			LetsGo();
		});

		yield return null;
	}

	IEnumerator BeginSetup() {
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

		this.gameObject.RegisterComponent<RenderProfileManager>();
		this.gameObject.RegisterComponent<ResolutionManager>();

		// In offline mode no login component is added here.
		if(!OfflineMode)
		{
            this.gameObject.RegisterComponent<LoginManager>();
		}

		// Each yield waits for its bundle to finish, so shaders and UI are both loaded before the
		// title screen mode is set.
		yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("shaders_bundle"));
        yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("ui_bundle"));

		this.gameObject.RegisterComponent<GameModeManager>();
		this.gameObject.RegisterComponent<LoadingScreenManager>();
		this.gameObject.RegisterComponent<HailAudioManager>();

		UI.TitleScreenController.autoLogin = false;
		GameModeManager.Instance.SetMode(GameModeManager.GameModeType.TitleScreenMode);
		
		// Polls once per frame until the title screen mode has created its game object.
		while (!GameModeManager.Instance.GameModeObject) {
			yield return null;
		}

		yield return new UnityEngine.WaitForSeconds (1.0f);

		
		// Free space in bytes is divided by 1048576 (2^20) to get whole mebibytes. For example,
		// 8,388,608 bytes gives 8, which is below the 10 required, so a localized popup shows the
		// required and available values and setup stops here.
		ulong diskspace = PlatformHelper.Instance.GetFreeDiskspace();
		ulong finalSpace = diskspace/1048576;
		ulong diskspaceRequired = 10;
		if(finalSpace < diskspaceRequired)
		{
			string text = string.Format(LocalizationManager.Instance.Localize("ID_OUTOFDISKSPACE_BODY"), diskspaceRequired, finalSpace);
			PlatformHelper.Instance.ShowMessagePopup( LocalizationManager.Instance.Localize("ID_OUTOFDISKSPACE_TITLE"),  text);
			yield break;
		}

		StartTUNE();
		HelpshiftSdk.getInstance().install();
		KeyManager.Initialize();

        gameObject.RegisterComponent<HailSpriteManager>();
		gameObject.RegisterComponent<global::BELNEZA.FTE.FtueManager>();
		gameObject.RegisterComponent<AchievementsManager>();
		gameObject.RegisterComponent<AnalyticsManager>();
		gameObject.RegisterComponent<ProductsManager>();
		gameObject.RegisterComponent<StatsManager>();
		gameObject.RegisterComponent<SettingsManager>();
		gameObject.RegisterComponent<InventoryManager>();
		gameObject.RegisterComponent<ProfileManager>();
		gameObject.RegisterComponent<EventManager>();
		gameObject.RegisterComponent<ChatManager>();
		gameObject.RegisterComponent<LevelInfoList>();
		gameObject.RegisterComponent<ReplayManager>();
        gameObject.RegisterComponent<CardManager>();
        gameObject.RegisterComponent<Hail.QuestManager>();
        gameObject.RegisterComponent<Hail.GlobalNotifierManager>();
        gameObject.RegisterComponent<global::BELNEZA.Events.BackButtonEventManager>();

        // LoadPrototypeOnStart defaults to true, so the title screen logs in automatically unless
        // that flag is cleared first.
        if (LoadPrototypeOnStart)
		{
			UI.TitleScreenController.autoLogin = true;
		}

        AuthenticateAndroid.checkSignInDeclined = true;

		// Login starts only after every manager above is registered.
		LoginManager.Instance.Login();

        yield return null;
	}

    /// <summary>
    /// Called whenever we start downloading a resource from the server.
    /// </summary>
    /// <param name="id">Identifier for the resource being downloaded.</param>
	private void DownloadStart(string id) {
        // Reset the individual progress bar (since we're starting to download a new asset).
		UI.TitleScreenController.currentfiledownload_progress = 0;
	}

    /// <summary>
    /// Called whenever an asset finishes downloading.
    /// </summary>
    /// <param name="id">Identifier for the downloaded asset.</param>
	private void DownloadEnd(string id) {
        // Counts finished assets against totalDownloadCount, which CheckSubsystems sets from the
        // preload list.
        UI.TitleScreenController.currentdownloadCount++;
	}

    /// <summary>
    /// Called when the progress changes for downloading an asset. Used to update the progress bar.
    /// </summary>
    /// <param name="id">Identifier for the downloaded asset.</param>
    /// <param name="progress">The amount of the asset downloaded (from 0.0f to 1.0f)</param>
	private void DownloadProgress(string id, float progress) {
        // This only records the target; Update moves the shown value toward it.
        visualProgress = progress;
	}

    int currentTotal;
    float visualProgress; // Visual feedback variable..
    bool downloadInProgress; // Need to know when the download is in progress or not (otherwise visual feedback breaks).
	void Update() {
        // Visual Feedback to make numbers go up smoothly if download is in progress.
        if (downloadInProgress)
        {
            // At 60 fps Time.deltaTime is about 0.0167, so the bar gains about 0.025 per frame.
            // The clamp holds it at the latest reported progress: with 0.5 reported, it reaches
            // 0.5 after 20 frames and waits there.
            UI.TitleScreenController.currentfiledownload_progress += Time.deltaTime * 1.5f;
            UI.TitleScreenController.currentfiledownload_progress = Mathf.Clamp(UI.TitleScreenController.currentfiledownload_progress, 0, visualProgress); // This will only go up to where the progress says.
        }
	}

	private IEnumerator CheckSubsystems()
	{
		// Adds the server address to crash reports, next to the build number set in Start.
		Crashlytics.SetKeyValue("Build Server", BELNEZA.Client.ClientManager.GetURI());


		// Progress hooks are attached only when a download manager exists; otherwise the preload
		// step runs with download mode left off.
		if(AssetManager.Instance.DownloadResourceManager != null)
		{
			UI.TitleScreenController.EnableDownloadMode(true);
            downloadInProgress = true;

			// One download is expected per preload entry, and DownloadEnd counts them up.
			UI.TitleScreenController.totalDownloadCount = AssetManager.Instance.PreloadList.Count;
            AssetManager.Instance.DownloadResourceManager.OnDownloadStart += DownloadStart;
		    AssetManager.Instance.DownloadResourceManager.OnDownloadUpdate += DownloadProgress;
		    AssetManager.Instance.DownloadResourceManager.OnDownloadEnd += DownloadEnd;
		}

		// Waits for all preload bundles to finish before leaving download mode.
		yield return StartCoroutine(AssetManager.Instance.DownloadPreloadAssetBundles());
		
		// Ten is the total the load bar measures against; each currentLoadCount++ below advances
		// it by one step.
		UI.TitleScreenController.totalLoadCount = 10;
		UI.TitleScreenController.EnableDownloadMode(false);
        downloadInProgress = false;

        yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("audio_bundle"));
        yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("audiostream_bundle"));
		UI.TitleScreenController.currentLoadCount++;

		yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("fx_bundle"));
        yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("characters_bundle"));
		UI.TitleScreenController.currentLoadCount++;

		yield return StartCoroutine(AssetManager.Instance.LoadBundleAsync("characterskeyframe_bundle"));
		UI.TitleScreenController.currentLoadCount++;
        // These managers are registered after the audio and character bundles have loaded, and the
        // UI audio bank is loaded right after.
        this.gameObject.RegisterComponent<AudioManager>();
        this.gameObject.RegisterComponent<SuperCamManager>();

		AudioManager.Instance.LoadAudioBank("UI");

		UI.TitleScreenController.currentLoadCount++;

		HailMenuMode.Preload();

        if (!OfflineMode)
        {
            // wait a bit to finishup initialization, too many things during a client ready callback
            yield return StartCoroutine(ClientManager.Instance.AreAllSubsystemsReady());
        }




        bool foundProfiles = true;
        RenderProfileManager.Instance.GetActiveProfile(() => { foundProfiles = true; });
		while (!foundProfiles && !ClientManager.Instance.IsClientReady)
		{
			yield return null;
		}

		// Applies the saved volumes. UI and SFX_IMPORTANT take the same sfx slider value as SFX.
		AudioManager.Instance.SetVolume(AudioManager.AudioType.MUSIC, SettingsManager.Instance.Settings.Options.musicVol);
		AudioManager.Instance.SetVolume(AudioManager.AudioType.AMBIENCE, SettingsManager.Instance.Settings.Options.ambienceVol);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX, SettingsManager.Instance.Settings.Options.sfxVol);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.UI, SettingsManager.Instance.Settings.Options.sfxVol);
        AudioManager.Instance.SetVolume(AudioManager.AudioType.SFX_IMPORTANT, SettingsManager.Instance.Settings.Options.sfxVol);


		UI.TitleScreenController.currentLoadCount++;

        bool readyToGo = false;
		// On low-performance devices a notice stays up for four seconds before the game mode
		// changes.
		if(RenderProfileManager.Instance.lowPerformance)
		{
			TitleScreenController tc = FindObjectOfType<TitleScreenController>();
			if(tc != null)
			{
				tc.ShowLowPerformance();
			}
			yield return new WaitForSeconds(4);
		}

        {
            // ProtoMode opens with the HailScreen window.
            Config config = new Config
            {
                WindowToLoad = "HailScreen"
            };
            GameModeManager.Instance.SetMode(GameModeManager.GameModeType.ProtoMode, config);
        }

        yield return null;

	}

	private void StartTUNE() {

		global::TuneSDK.Tune.Init("YOUR_TUNE_ADVERTISER_ID", "YOUR_TUNE_CONVERSION_KEY");
		Tune.MeasureSession();
	}

	void OnClientDataDownloaded() 
	{
		// The analytics user id is set before the subsystem checks start.
		AnalyticsManager.Instance.SetupUserId();
        StartCoroutine(CheckSubsystems());
	}
	
	/// <summary>
	/// Runs for every log message but splits only exceptions; the try/catch stops any error inside
	/// the handler from escaping back into logging.
	/// </summary>
	static void HandleLog(string message, string stackTraceString, LogType type)
	{
        try
        {
            if (type == LogType.Exception)
            {
                string[] exceptionParts = getMessageParts(message);
            }
        }
        catch (Exception)
        {
        }
	}

    static string[] getMessageParts(string message)
    {
        char[] delimiter = new char[] { ':' };
        // Splits at the first colon only, so "NullReferenceException: x: y" gives the type and the
        // rest after it. A message with no colon yields "Exception" plus the whole message.
        string[] messageParts = message.Split(delimiter, 2);
        foreach (string part in messageParts)
        {
            part.Trim();
        }

        if (messageParts.Length == 2)
            return messageParts;
        return new string[2] { "Exception", message };
    }
}
