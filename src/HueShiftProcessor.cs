/*
 * Turns each shared material's _Hue (in degrees), _Saturation and _Value floats into three Vector4
 * rows written to _HueShiftRed, _HueShiftGreen and _HueShiftBlue. On Start, which
 * ExecuteInEditMode also runs in the editor, it caches the shader property IDs once for all
 * instances. It then takes the Renderer's shared materials and computes and writes the rows for
 * each one. Because shared materials are edited, every renderer using those materials sees the
 * result.
 */
using UnityEngine;

[HideInInspector]
[ExecuteInEditMode]
public class HueShiftProcessor : MonoBehaviour
{
    Material[] materials;

    /// <summary>
    /// These cached IDs are static and shared by all instances. They stay 0 until some instance's
    /// Start runs SetupPropIDs, and SetHueShiftForMaterial relies on them being set.
    /// </summary>
    static int PropID_Hue = 0;
    static int PropID_Saturation = 0;
    static int PropID_Value = 0;

    static int PropID_HueShiftRed = 0;
    static int PropID_HueShiftGreen = 0;
    static int PropID_HueShiftBlue = 0;

    static bool haveSetupPropIDs = false;

    static void SetupPropIDs()
    {
        if (haveSetupPropIDs == false)
        {
            PropID_Hue = Shader.PropertyToID("_Hue");
            PropID_Saturation = Shader.PropertyToID("_Saturation");
            PropID_Value = Shader.PropertyToID("_Value");

            PropID_HueShiftRed = Shader.PropertyToID("_HueShiftRed");
            PropID_HueShiftGreen = Shader.PropertyToID("_HueShiftGreen");
            PropID_HueShiftBlue = Shader.PropertyToID("_HueShiftBlue");

            haveSetupPropIDs = true;
        }
    }

    void Start()
    {
        SetupPropIDs();
        Setup();
        SetHueShiftVectors();
    }

    void Setup()
	{
        Renderer renderer = gameObject.GetComponent<Renderer>();

        // Retrieve materials from renderer to our array so we can assign vectors to them
        if ( renderer ) 
		{
            // With no Renderer, materials stays null and SetHueShiftVectors only logs an error.
            materials = renderer.sharedMaterials;  
        }             
    }

    void SetHueShiftVectors()
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                SetHueShiftForMaterial(materials[i]);
            }
        }
        else
        {
            Debug.LogError("Could not find materials");
        }
    }

    static public void SetHueShiftForMaterial( Material material )
    {
        if( material == null)
        {
            return;
        }

        // Take our hue (which are in Degrees) shift values, and blend against
        // them in the Shader, to create a hue shifted color.
        // Also take our saturation and value values so we can blend naturally to them
        float hue = material.GetFloat(PropID_Hue);
        float saturation = material.GetFloat(PropID_Saturation);
        float value = material.GetFloat(PropID_Value);

        Vector4 hueShiftRed;
        Vector4 hueShiftGreen;
        Vector4 hueShiftBlue;

        GetHueShiftVectors(hue, saturation, value, out hueShiftRed, out hueShiftGreen, out hueShiftBlue);

        material.SetVector(PropID_HueShiftRed, hueShiftRed);
        material.SetVector(PropID_HueShiftGreen, hueShiftGreen);
        material.SetVector(PropID_HueShiftBlue, hueShiftBlue);
    }

    /// <summary>
    /// Each row is value times the luma weights 0.299, 0.587 and 0.114, plus hue-rotation terms
    /// scaled by value times saturation. For example, hue 0, saturation 1 and value 1 give cosHue 1
    /// and sinHue 0. Red is then (1, 0, 0), green (0, 1, 0) and blue about (-0.001, -0.001, 1).
    /// With saturation 0, every row is value times the luma weights, a gray.
    /// </summary>
    static public void GetHueShiftVectors(float hue, float saturation, float value, out Vector4 hueShiftRed, out Vector4 hueShiftGreen, out Vector4 hueShiftBlue )
    {
        float cosHue = value * saturation * Mathf.Cos(hue * Mathf.Deg2Rad);
        float sinHue = value * saturation * Mathf.Sin(hue * Mathf.Deg2Rad);

        hueShiftRed.x = 0.299f * value + 0.701f * cosHue + 0.168f * sinHue;
        hueShiftRed.y = 0.587f * value - 0.587f * cosHue + 0.330f * sinHue;
        hueShiftRed.z = 0.114f * value - 0.114f * cosHue - 0.497f * sinHue;
        // The w components are kept at zero in all three rows.
        hueShiftRed.w = 0.0f;

        hueShiftGreen.x = 0.299f * value - 0.299f * cosHue - 0.328f * sinHue;
        hueShiftGreen.y = 0.587f * value + 0.413f * cosHue + 0.035f * sinHue;
        hueShiftGreen.z = 0.114f * value - 0.114f * cosHue + 0.292f * sinHue;
        hueShiftGreen.w = 0.0f;

        hueShiftBlue.x = 0.299f * value - 0.300f * cosHue + 1.250f * sinHue;
        hueShiftBlue.y = 0.587f * value - 0.588f * cosHue - 1.050f * sinHue;
        hueShiftBlue.z = 0.114f * value + 0.886f * cosHue - 0.203f * sinHue;
        hueShiftBlue.w = 0.0f;
    }
}
