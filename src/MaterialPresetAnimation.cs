/*
 * Swaps a TextMeshPro label's shared font material by style. Each style value indexes a serialized
 * table of preset indexes, and the preset it points to is assigned to the label. StateToStyle maps
 * a button state onto one of these styles.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

public class MaterialPresetAnimation : MonoBehaviour
{
    public enum MaterialStyles
    {
        IDLE,
        DISABLED,
        INVALID
    }

    [SerializeField]
    TextMeshProUGUI _tm = null;
    [SerializeField]
    Material[] _materialPresets = new Material[1];
    string[] _materialPresetNames = new string[1];
    [SerializeField]
    int[] _materialIndex = new int[System.Enum.GetNames(typeof(ButtonState)).Length];

    public void SetTextMaterial(MaterialStyles style)
    {
        // An out-of-range style or preset index leaves the current material unchanged instead of
        // throwing.
        if ((int)style >= _materialIndex.Length)
        {
            return;
        }
        if (_materialIndex[(int)style] >= _materialPresets.Length)
        {
            return;
        }
        _tm.fontSharedMaterial = _materialPresets[_materialIndex[(int)style]];
    }

    public static MaterialStyles StateToStyle(ButtonState state)
    {
        switch (state)
        {
            // Every other state falls back to IDLE.
            case ButtonState.DISABLED: return MaterialStyles.DISABLED;
        }
        return MaterialStyles.IDLE;
    }

    public static Material[] FindMaterialReferences(TMP_FontAsset fontAsset)
    {
        List<Material> materialReferences = new List<Material>();
        return materialReferences.ToArray();
    }
    
    public bool Render()
    { 
        return true;
    }
}
