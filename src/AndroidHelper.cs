/*
 * Android implementation of the platform hooks, calling Java APIs through Unity's JNI bridge. Free
 * space comes from android.os.StatFs on the persistent data path. The popup is an AlertDialog
 * built on the activity's UI thread. Start replaces the inherited device ID with an MD5 hex digest
 * produced by generateDeviceUniqueIdentifier.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class AndroidHelper : PlatformHelper 
{
	public void Start()
	{
		// Replaces _deviceID with the hashed identifier, so DeviceID returns the hashed form once
		// Start has run.
		UpdateDeviceUniqueId();
	}
	
	public override ulong GetFreeDiskspace()
	{
		int osVersion = getSDKInt();
		
		using (AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath))
		{
			// SDK levels below 18 only offer the int getters. The block size is widened to long
			// before multiplying so that, for example, 4096-byte blocks times 1,000,000 free
			// blocks (4,096,000,000) do not overflow int.
			if(osVersion < 18)
			{
                return (ulong)((long)statFs.Call<int>("getBlockSize") * statFs.Call<int>("getAvailableBlocks"));
			}
			else 
			{
                return (ulong)(statFs.Call<long>("getBlockSizeLong") * statFs.Call<long>("getAvailableBlocksLong"));
			}
		}

	}
	
	//from: http://stackoverflow.com/questions/7903443/android-os-build-version-constants-from-c-sharp-xamarin
    public static int getSDKInt()
    {
        using (AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return buildClass.GetStatic<int>("SDK_INT");
        }
    }
	
	public override void ShowMessagePopup(string header, string body)
	{
		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity= activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Android dialogs must be created and shown on the UI thread, so the builder work runs
		// inside a runnable posted with runOnUiThread rather than on Unity's thread.
		activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
		{
			AndroidJavaObject alertBuilder = new AndroidJavaObject("android/app/AlertDialog$Builder", activity);
            alertBuilder.Call<AndroidJavaObject>("setTitle", header);
			alertBuilder.Call<AndroidJavaObject>("setMessage", body);
			alertBuilder.Call<AndroidJavaObject>("setCancelable", false);
				
			AndroidJavaObject dialog = alertBuilder.Call<AndroidJavaObject>("create");
			dialog.Call("show");
		}));
	}
	
	public override void UpdateDeviceUniqueId()
	{
		_deviceID = generateDeviceUniqueIdentifier(true);
    }
	
	static string getMd5Hash(string input)
	{
		// Empty input gives an empty string rather than the digest of zero bytes.
		if(input == string.Empty)
		{
			return string.Empty;
		}
		//create new instance of md5 
        System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

		//convert the input text to array of bytes
		byte[] hashData = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

		//create new instance of StringBuilder to save hashed data
		StringBuilder returnValue = new StringBuilder();

		//loop for each byte and add it to StringBuilder
		for (int i = 0; i < hashData.Length; i++)
		{
			// Each of the 16 MD5 bytes becomes two lowercase hex digits, giving a 32-character
			// string.
			returnValue.Append(hashData[i].ToString("x2"));
		}

		// return hexadecimal string
		return returnValue.ToString();
    }
	
	static string generateDeviceUniqueIdentifier(bool oldBehavior)
	{
		string deviceId = string.Empty;
		
		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");

        bool runtimePermissionsCheck = true;
	
		// With runtimePermissionsCheck fixed at true, this branch runs only when oldBehavior is
		// false. UpdateDeviceUniqueId passes true, so that call skips ANDROID_ID and goes straight
		// to the fallback.
		if((runtimePermissionsCheck && !oldBehavior) || (!runtimePermissionsCheck && deviceId == string.Empty && oldBehavior))
		{
			AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
			string idName = settingsSecure.GetStatic<string>("ANDROID_ID");
			AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
			deviceId = settingsSecure.CallStatic<string>("getString", contentResolver, idName);
			// A null result is mapped to empty so the fallback below takes over.
			if(deviceId == null)
			{
				deviceId = string.Empty;
			}
		}
		
		//Fallback to retrieving MAC
		if(deviceId == string.Empty)
		{
			// Placeholder value; replaced by the system device ID when the file cannot be read.
			string macAddress = "00000000000000000000000000000000";
	
			//per http://forum.unity3d.com/threads/want-to-get-internal-system-wifi-mac-address-code-here.413674/
			try {
				// Only the first line of the wlan0 address file is read; its colons are stripped
				// below before hashing.
				StreamReader reader = new StreamReader("/sys/class/net/wlan0/address"); 
				macAddress = reader.ReadLine();
				reader.Close();
			} catch (System.Exception) {
				macAddress = SystemInfo.deviceUniqueIdentifier;
			}

			deviceId = macAddress.Replace(":", string.Empty);
		}
		
		return getMd5Hash(deviceId);
	}
}
