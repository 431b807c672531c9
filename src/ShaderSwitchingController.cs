/*
 * Toggles global shader keywords at runtime from number keys or multi-finger taps. Start enables
 * every keyword in Defaults. Update maps keys 1 to 6, or the largest number of fingers held during
 * one touch, to SwitchShader. There, cases 1 to 5 flip one keyword each and case 6 restores the
 * defaults.
 */
using UnityEngine;

public class ShaderSwitchingController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Defaults();
	}

	/// <summary>
	/// Peak number of active touches since the last tap fired; it is reset to zero once the tap is
	/// handled.
	/// </summary>
	private int maxFingerCount;
	// Update is called once per frame
	void Update () 
	{
		// The else-if chain handles at most one key per frame, and the lowest number wins if
		// several are pressed together.
		if( Input.GetKeyDown(KeyCode.Alpha1) ) { SwitchShader(1); }
		else if( Input.GetKeyDown(KeyCode.Alpha2) ) { SwitchShader(2); }
		else if( Input.GetKeyDown(KeyCode.Alpha3) ) { SwitchShader(3); }
		else if( Input.GetKeyDown(KeyCode.Alpha4) ) { SwitchShader(4); }
		else if( Input.GetKeyDown(KeyCode.Alpha5) ) { SwitchShader(5); }
		else if( Input.GetKeyDown(KeyCode.Alpha6) ) { SwitchShader(6); }

		//don't count any fingers that are finished and lifting up
		int fingerCount = 0;
		foreach (Touch touch in Input.touches) 
		{
			// Touches in their Ended or Canceled phase are not counted, so on the frame the last
			// finger lifts the count is already zero and the tap fires in that same frame.
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				fingerCount++;
		}

		if (fingerCount > maxFingerCount)
		{
			maxFingerCount = fingerCount;
		}


		// A tap fires only after at least one finger was down and all are now up. For example,
		// three fingers down and then lifted gives SwitchShader(3). A peak above 6 matches no case
		// and changes nothing.
		if( fingerCount == 0 && maxFingerCount != 0)
		{
			Debug.Log("Fingercount = " + maxFingerCount);

			//TAP!
			SwitchShader(maxFingerCount);
			maxFingerCount = 0;
		}
	}

	void SwitchShader( int index )
	{
		switch(index)
		{
		case 6:
			Debug.Log("6");
			Defaults();
			break;

		case 1:
			Debug.Log("1");
			// Each toggle reads the current global state, so pressing the same key twice returns
			// the keyword to where it started.
			if( Shader.IsKeywordEnabled("EMISSIVE_ON"))
			{
				Shader.DisableKeyword("EMISSIVE_ON");
				Debug.Log("EMISSIVE OFF");
			}
			else
			{
				Shader.EnableKeyword("EMISSIVE_ON");
				Debug.Log("EMISSIVE_ON");
			}
			break;

		case 2:
			Debug.Log("2");
			if( Shader.IsKeywordEnabled("LIGHTWRAP_ON"))
			{
				Shader.DisableKeyword("LIGHTWRAP_ON");
				Debug.Log("LIGHTWRAP OFF");
			}
			else
			{
				Shader.EnableKeyword("LIGHTWRAP_ON");
				Debug.Log("LIGHTWRAP ON");
			}
			break;

		case 3:
			Debug.Log("3");
			if( Shader.IsKeywordEnabled("DIFFUSE_ON"))
			{
				Shader.DisableKeyword("DIFFUSE_ON");
				Debug.Log("DIFFUSE OFF");
			}
			else
			{
				Shader.EnableKeyword("DIFFUSE_ON");
				Debug.Log("DIFFUSE ON");
			}
			break;

		case 4:
			Debug.Log("4");
			if( Shader.IsKeywordEnabled("SPECULAR_ON"))
			{
				Shader.DisableKeyword("SPECULAR_ON");
				Debug.Log("SPECULAR OFF");
			}
			else
			{
				Shader.EnableKeyword("SPECULAR_ON");
				Debug.Log("SPECULAR ON");
			}
			break;

		case 5:
			Debug.Log("5");
			if( Shader.IsKeywordEnabled("NORMALMAP_ON"))
			{
				Shader.DisableKeyword("NORMALMAP_ON");
				Debug.Log("NORMALMAP OFF");
			}
			else
			{
				Shader.EnableKeyword("NORMALMAP_ON");
				Debug.Log("NORMALMAP ON");
			}
			break;
		}
	}

	/// <summary>
	/// Enables all five toggled keywords plus LIGHTMAP_ON, which no case in SwitchShader flips.
	/// </summary>
	void Defaults()
	{
		Shader.EnableKeyword("EMISSIVE_ON");
		Shader.EnableKeyword("LIGHTWRAP_ON");
		Shader.EnableKeyword("DIFFUSE_ON");
		Shader.EnableKeyword("SPECULAR_ON");
		Shader.EnableKeyword("NORMALMAP_ON");
		Shader.EnableKeyword("LIGHTMAP_ON");
	}

}
