using UnityEngine;

/// <summary>
/// Carries the offline error strings of one language in the boot scene, found by object name
/// (see LocalizationManager).
/// </summary>
public class BootOfflineLoc : MonoBehaviour
{
	public TextAsset locData;
}
