/*
 * Prepares Google Play expansion (OBB) content before the game starts. BeginOBBMount launches an
 * Android helper activity through JNI, finds the expansion folder and asks GooglePlayDownloader to
 * fetch the main OBB when none is found. The loadLevel coroutine then polls until the main file
 * exists, launches the helper again, plays the intro movie and sends "LetsGo" to this GameObject.
 */
using System.Net.Sockets;
using UnityEngine;
using System.Collections;
using Debug = UnityEngine.Debug;
using BestHTTP.Decompression.Zlib;

// This is a simple example of how to use the Downloader Library

public class DownloadObbOriginal : MonoBehaviour {

	string expPath;
	private string logtxt;
	bool alreadyLogged = false;
	
	// Different backgrounds and skins to play with
	public Texture2D background;
	public GUISkin mySkin;
	
	bool downloadStarted = false;
	
	void Awake(){
		// Keeps this object, and so its coroutine, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
		GameObject bootUI = GameObject.Find("BootUI");
		
		//Disable screensaver
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(bootUI) {
			bootUI.BroadcastMessage("OpenBootDownloaderOBB");
		}
	}
	
	public void BeginOBBMount() {
		
		Debug.Log("Application Datapath = " + Application.dataPath);

		RunDummyActivity();
		
		expPath = GooglePlayDownloader.GetExpansionFilePath();
	
		// With no external storage only a log line is written, and loadLevel never starts.
		if (expPath == null) {
			Debug.Log("External storage is not available!");
		} else {
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
			if (mainPath == null)
            {
                Debug.Log("No main path!?!?! From.." + expPath);
				GooglePlayDownloader.FetchOBB();
            }
			
			Debug.Log("Loading level...");
			// Mount Main expansion file and load level after attempting
			StartCoroutine(loadLevel());
		}
	}
	
	/// <summary>
	/// Passes the current Unity activity to the static Launch method of a Java helper class; the
	/// using block disposes the UnityPlayer class handle.
	/// </summary>
	public static void RunDummyActivity() {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass unityActivityClass = new AndroidJavaClass("com.valraria.chaosbattleleague.DummyActivity");

            unityActivityClass.CallStatic("Launch", jo);
        }
	}

	protected IEnumerator loadLevel() {
		Debug.Log("loadLevel start");
        string mainPath;
        // Checks every 0.5 seconds with no limit, so the movie starts only once GetMainOBBPath
        // returns a path.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        }
        while (null == mainPath);

        RunDummyActivity();

        // Play movie..
        MoviePlayer.Instance.PlayMovie("BELNEZA.mp4", (skipped) =>
            {
                gameObject.SendMessage("LetsGo", SendMessageOptions.DontRequireReceiver);
            }, false);
	}
}
