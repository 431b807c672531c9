/*
 * Inspector-set version string and three directory paths for the camera tool.
 */
using UnityEngine;

public class SuperCamConfig : MonoBehaviour 
{
	public string Version;
	public string SequenceDirectory;
	public string CameraDirectory;
	public string UISettingsDirectory;
}
