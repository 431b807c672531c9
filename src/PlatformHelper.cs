/*
 * Base platform component kept as a singleton that survives scene loads. It exposes a device ID
 * and a disk-space check whose platform parts are virtual hooks. Initialize finds or creates the
 * PlatformHelper object and attaches AndroidHelper, which overrides those hooks. On its own, the
 * base reports unlimited space and shows no popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlatformHelper : MonoBehaviour 
{    
    #region Public Variables

    #region Unity Variables
    protected static PlatformHelper _instance;

    public static PlatformHelper Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    protected string _deviceID = string.Empty;
	public string DeviceID
	{
		get
		{
			return _deviceID;
		}
	}

    #endregion

    #region Public Functions


    #region Unity Functions
    private void Awake()
    {
        // Instance refers to whichever helper woke last; subclasses can later replace this default
        // ID through UpdateDeviceUniqueId.
        _instance = this;
        _deviceID = SystemInfo.deviceUniqueIdentifier;
		DontDestroyOnLoad(this);
    }
	public static void Initialize()
	{
		bundleSizeList.Clear();
		
		GameObject go = GameObject.Find("PlatformHelper");
		if (go == null)
		{
			go = new GameObject();
			go.name = "PlatformHelper";
		}
		
		// AndroidHelper is added whatever the current platform is.
		go.AddComponent<AndroidHelper>();
	}
    #endregion

	public bool DoWeHaveEnoughDiskSpace(ulong spaceRequired = 0)
	{
		string bundlePath = BELNEZA.AssetManager.Instance.GetBundlePath();
		//get what we need for a bundle + 20mb for app data files
		spaceRequired += (20 * 1000 * 1000);
		
		// making use of the assumption that Kb are 1024 bytes
		spaceRequired /= 1024 * 1024;

		// Both sides are compared in whole 1,048,576-byte units. A request of 50,000,000 bytes
		// becomes 70,000,000 and then 66 units; with 60 free, the shortfall of 6 fills the
		// localized message's placeholder.
		var fs = GetFreeDiskspace() / (ulong)(1024 * 1024);

		if(spaceRequired > fs)
		{
			ulong amountLeft = spaceRequired - fs;

			string body = LocalizationManager.Instance.Localize("ID_BOOT_INSUFFICENT_STORAGE_DESC");
			string header = LocalizationManager.Instance.Localize("ID_BOOT_INSUFFICIENT_STORAGE_TITLE");

			string bodyWithData = string.Format(body, amountLeft);
			
			ShowMessagePopup(header, bodyWithData);
			return false;
		}
		
		return true;
	}

	//default no limit
	public virtual ulong GetFreeDiskspace()
	{
		return ulong.MaxValue;
	}
	
    #region Message Popup

    /// <summary>
    /// Android - display a localized AlertDialog on the UI thread
    /// </summary>
    public virtual void ShowMessagePopup(string header, string body)
    {
    }
    #endregion

    #region Device ID
    public virtual void UpdateDeviceUniqueId()
	{
	}
	#endregion
	
	#region BundleSizes
	/// <summary>
	/// Static, so shared across instances and emptied by Initialize; entries map the JSON fields
	/// bundleId and bundleSize.
	/// </summary>
	public static List<BundleSizeInfo> bundleSizeList = new List<BundleSizeInfo>();
	
	[System.Serializable]
	public class BundleSizeInfo
	{
		[JsonProperty(PropertyName = "bundleId")]
		public string id = string.Empty;
		[JsonProperty(PropertyName = "bundleSize")]
		public ulong bundleSize;
	}
	#endregion
    #endregion
}
