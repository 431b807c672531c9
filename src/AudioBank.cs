/*
 * Holds a serialized list that pairs audio events with string ids so they can be set in the Unity
 * inspector; no method of this class reads the list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioBank : MonoBehaviour {

    #region Classes

    [System.Serializable]
    public class AudioBankInfo
    {
        public AudioEvent audioEvent = null;
        public string id = string.Empty;
    }

    #endregion

    #region Variables

    public List<AudioBankInfo> audiobankList = new List<AudioBankInfo>();

    #endregion

    #region Functions

    public void Awake()
    {
    }

    #endregion
}
