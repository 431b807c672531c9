/*
 * Holds the user's camera and microphone choices for ReplayKit and keeps them as JSON in
 * PlayerPrefs. GetReplayKitOptions loads them once and caches them. SaveReplayKitOptions replaces
 * the cache and writes it back. The static EnableCamera and EnableMicrophone properties read only
 * the cache.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BELNEZA.Keystone.UI
{
	public class ReplayKitOptions
	{
		//
		// Types
		//

		public enum RecordType
		{
		    BROADCAST,
		    RECORD
		}

		//
		// Variables
		//

		private static ReplayKitOptions _currentOptions;

		private const string USER_PREF_REPLAY_KIT_OPTIONS_KEY = "USER_PREF_REPLAY_KIT_OPTIONS_KEY";

		//
		// Public
		//

		public bool CameraEnabled;

		public bool MicrophoneEnabled;

		/// <summary>
		/// This returns false until GetReplayKitOptions or SaveReplayKitOptions has filled the
		/// cache.
		/// </summary>
		public static bool EnableMicrophone { get { return _currentOptions == null ? false : _currentOptions.MicrophoneEnabled; } }

		public static bool EnableCamera { get { return _currentOptions == null ? false : _currentOptions.CameraEnabled; } }

	    public static ReplayKitOptions GetReplayKitOptions()
	    {
	        if ( _currentOptions == null )
	        {
	            ReplayKitOptions options = null;

	            // PlayerPrefs returns an empty string for a missing key, and that leads to the
	            // default options.
	            string jsonOptions = PlayerPrefs.GetString( USER_PREF_REPLAY_KIT_OPTIONS_KEY );

	            if ( !string.IsNullOrEmpty( jsonOptions ) )
	            {
	                options = JsonConvert.DeserializeObject<ReplayKitOptions>( jsonOptions );
	            }
	            else
	            {
	                options = new ReplayKitOptions();
	            }

	            // After this, PlayerPrefs is never read again, so outside edits to the key are not
	            // picked up.
	            _currentOptions = options;
	        }

	        return _currentOptions;
	    }

	    public static void SaveReplayKitOptions( BELNEZA.Keystone.UI.ReplayKitOptions options )
	    {
	        _currentOptions = options;
	        // PlayerPrefs.Save writes the change to storage straight away, without waiting for the
	        // application to quit.
	        PlayerPrefs.SetString( USER_PREF_REPLAY_KIT_OPTIONS_KEY, JsonConvert.SerializeObject( options ) );
	        PlayerPrefs.Save();
	    }
	}
}
