using UnityEngine;
using System.Collections;
using BELNEZA.Events;

/// <summary>
/// Bridge to capture methods on the Android activity, called by name over JNI, so the activity must
/// define them.
/// </summary>
public class ReplayManager : MonoBehaviour {
	//gui
	public static bool showGUI = false;
	string lastError = "";

	public enum OVERLAY_STATE
	{
		SHOWN         = 1,
		STARTED       = 2,
		STOPPED       = 3,
		DISMISSED     = 4
	}

	/// <summary>
	/// Determines whether Android Replay is supported or not on the current device
	/// </summary>
	/// <returns><c>true</c> if this instance is replay system available; otherwise, <c>false</c>.</returns>
	public static bool IsReplaySystemAvailable()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		bool available = false;
		if( currentActivity != null)
		{
			available = currentActivity.Call<bool>("IsCaptureSupported");
		}
				
		return available;
	}

	public static void StartCaptureIntent()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}

		// When the overlay is already open, an alert is shown instead of starting a new capture.
		if (IsCaptureOverlayOpen()) 
		{
			BELNEZA.Keystone.UI.Alert.Config alertConfig = new BELNEZA.Keystone.UI.Alert.Config()
			{
				Title = LocalizationManager.Instance.Localize( "ID_BUTTON_RECORDING" ),
				Message = LocalizationManager.Instance.Localize( "ID_BUTTON_RECORDING" ),
				UILayer = Hail.UI.UILayer.POPUP
			};

			BELNEZA.Keystone.UI.Alert.Show( alertConfig );

			return;
		}

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// The availability check above already required a non-null activity.
		currentActivity.Call( "StartCaptureIntent" );
	}

	public static bool IsCaptureOverlayOpen()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return false;
		}

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		bool overlayOpen = false;
		if (currentActivity != null)
		{
			overlayOpen = currentActivity.Call<bool>("IsCaptureOverlayOpen");
		}

		return overlayOpen;
	}

	/// <summary>
	/// The event is broadcast for every message before parsing. Text that is not a number parses to
	/// 0, which matches no state.
	/// </summary>
	public void OnCaptureStateChanged(string message)
	{
		GameEventsManager.Instance.BroadcastMessage( "ANDROID_VIDEO_CAPTURE_OVERLAY_STATE_CHANGED" );
		
		int messageNumber = 0;
		int.TryParse (message, out messageNumber);
		// GetHashCode of an int-backed enum equals its value, so this matches 2 (STARTED) and 3
		// (STOPPED).
		if (messageNumber == ReplayManager.OVERLAY_STATE.STARTED.GetHashCode () || messageNumber == ReplayManager.OVERLAY_STATE.STOPPED.GetHashCode ()) 
		{
			StartCoroutine(ForceAudioRoutine());
		}
	}

	/// <summary>
	/// Music and ambience are stopped one frame later and resumed a frame after that. Each step
	/// spans a frame boundary.
	/// </summary>
	private IEnumerator ForceAudioRoutine()
	{
		if (AudioManager.Instance == null) 
		{
			yield break;
		}

		yield return null;

		AudioManager.Instance.ForceStopMusic();
		AudioManager.Instance.ForceStopAmbience();

		yield return null;

		AudioManager.Instance.ForceResumeLastMusicAudio();
		AudioManager.Instance.ForceResumeLastAmbienceAudio();
	}

	/// <summary>
	/// Changes the mode of the recording/broadcast to record camera 
	/// </summary>
	public static void ToggleCamera (bool enable)
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Changes the mode of the recording/broadcast to record microphone
	/// </summary>
	public static void ToggleMicrophone (bool enable)
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Resumes the broadcast on the current state.
	/// </summary>
	public static void ResumeBroadcast()
	{
		// IsBroadcasting repeats the availability check on its own.
		if(!IsReplaySystemAvailable() || !IsBroadcasting())
		{
			return;
		}
	}

	/// <summary>
	/// Determines whether the current device is recording this instance.
	/// </summary>
	/// <returns><c>true</c> if this instance is recording; otherwise, <c>false</c>.</returns>
	public static bool IsRecording()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Determines whether the current device is broadcasting
	/// </summary>
	/// <returns><c>true</c> if this instance is broadcasting; otherwise, <c>false</c>.</returns>
	public static bool IsBroadcasting()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return false;
		}
		
		return false;
	}

	/// <summary>
	/// Starts recording
	/// </summary>
	public static void StartRecording( bool microphoneEnabled = true )
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Starts broadcasting
	/// </summary>
	public static void StartBroadcast()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Stops broadcasting
	/// </summary>
	public static void StopBroadcast()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Stops recording
	/// </summary>
	public static void StopRecording()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}
	
	/// <summary>
	/// AudioManager.Instance must exist here; it is not null-checked.
	/// </summary>
	public void PreviewDismissed( string result )
	{
		// enable audio
		AudioManager.Instance.ToggleMute( false );
	}

	/// <summary>
	/// Determines if preview is available
	/// </summary>
	/// <returns><c>true</c> if this instance is preview available; otherwise, <c>false</c>.</returns>
	public static bool IsPreviewAvailable()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return false;
		}
		
		return false;
	}

	/// <summary>
	/// Presents the recording preview
	/// </summary>
	public static void PreviewRecording()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}

	/// <summary>
	/// Discardlast recording
	/// </summary>
	public static void DiscardRecording()
	{
		if (!IsReplaySystemAvailable ()) 
		{
			return;
		}
	}
}
