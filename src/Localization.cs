using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Component class for implementing localized component within the
/// Unity editor.
/// </summary>
[ExecuteInEditMode]
public class Localization : MonoBehaviour
{
    //------------------------------
    // Properties
    //------------------------------
    
    /// <summary>
    /// The identifier of the localized data within the Dictionary
    /// maintained by the localization manager.
    /// </summary>
    public string LOC_ID = "";
    
    //------------------------------
    // Public Methods
    //------------------------------
    
    // Use this for initialization
    void Start()
    {
        Refresh();
    }
    
    /// <summary>
    /// Updates changes to the text component of the gameobject based
    /// on any changes in localization within the game.
    /// </summary>
    public void Refresh() 
    {
        // A TextMesh Pro label takes priority; the legacy Text component is only consulted when no
        // TextMeshProUGUI is present.
        TextMeshProUGUI T = GetComponent<TextMeshProUGUI>();
        // Without a manager instance nothing changes, so a label refreshed before the manager's
        // Awake keeps its authored text.
        if(T != null && LocalizationManager.Instance != null) 
        {
            //Get the font manager instance.
            if(LocalizationManager.Instance.LocFont != null)
                T.font = LocalizationManager.Instance.LocFont;

            //Get the text manager instance.
            if (LOC_ID.Length > 0) 
            {
                // Localize swaps each "ID_" word separately, so LOC_ID may mix keys with plain
                // words.
                T.text = LocalizationManager.Instance.Localize(LOC_ID);
            }
        } 
        else 
        {
            // When the TextMeshProUGUI exists but the manager is missing, this branch does nothing
            // rather than falling back to Text.
            if(T == null)
            {
                // Legacy Text labels never receive the localized font, only the text.
                Text Z = GetComponent<Text>();
                if (Z != null && LocalizationManager.Instance != null && LOC_ID.Length > 0)
                {
                    Z.text = LocalizationManager.Instance.Localize(LOC_ID);
                }
            }
        }
    }
}
