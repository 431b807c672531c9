/*
 * Blends a renderer's original material properties toward the most recently registered override
 * and pushes the result through a MaterialPropertyBlock. Overrides sit in a list of (track,
 * properties) pairs; only the last entry is applied, and only its track may change OverrideMix and
 * NormalizedTime. Start runs Init to snapshot each shared material. Every Update calls Evaluate,
 * which either writes the blended block or, once the list empties, restores the default block a
 * single time. Unregistering the sole override with a duration fades OverrideMix to zero in a
 * coroutine before removing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MaterialOverrideMixer : MonoBehaviour
{
    /// <summary>
    /// NonSerialized, so the registry is never saved and begins empty; overrides exist only while
    /// registered at runtime.
    /// </summary>
    [System.NonSerialized] public List<KeyValuePair<FXMaterialTrack, MaterialProperties>> OverridePropertyRegistry = new List<KeyValuePair<FXMaterialTrack, MaterialProperties>>();

	public float OverrideMix;
    public float NormalizedTime;

	MaterialProperties[] OriginalProperties;
    public Renderer ThisRenderer;
    private MaterialProperties result;
    int teamIndex = 0;
    /// <summary>
    /// Set whenever the default block must be reapplied: after a frame that used an override, or
    /// after TeamIndex or UVSpeed change.
    /// </summary>
    bool copyOriginalPropertiesNextFrame = true;
    Vector2 uvSpeed = Vector2.zero;
    WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    // Fade in vars
    const float kFadeInSeconds = 1f;
    /// <summary>
    /// Drives the quadratic fade-in in Evaluate. Only SetupFadeIn resets it and lastTime, so once
    /// it reaches kFadeInSeconds the ramp is skipped.
    /// </summary>
    float fadeInSecondsElapsed = 0.0f;
    float lastTime = 0f;

    MaterialPropertyBlock defaultPropertyBlock;
    MaterialPropertyBlock currentPropertyBlock;

    /// <summary>
    /// Before Init the blocks are null, so the value is only stored and Init writes it later. The
    /// flag makes Evaluate reapply the default block when no override is active.
    /// </summary>
    public int TeamIndex
    {
        get { return teamIndex; }
        set
        {
            teamIndex = value;
            if (defaultPropertyBlock != null)
            {
                defaultPropertyBlock.SetFloat("_TeamIndex", (float)teamIndex);
            }

            copyOriginalPropertiesNextFrame = true;
        }
    }

    public Vector2 UVSpeed
    {
        get { return uvSpeed; }
        set
        {
            uvSpeed = value;
            if (defaultPropertyBlock != null)
            {
                defaultPropertyBlock.SetFloat("_MainTexUVSpeedX", uvSpeed.x);
                defaultPropertyBlock.SetFloat("_MainTexUVSpeedY", uvSpeed.y);
            }

            copyOriginalPropertiesNextFrame = true;
        }
    }

    public static void SetTeam(Renderer renderer, int team)
    {
        if (renderer != null)
            SetTeam(renderer.gameObject, team);
    }

    /// <summary>
    /// Adds a mixer when one is missing. A fresh mixer has not run Start yet, so TeamIndex just
    /// stores the team until Init picks it up.
    /// </summary>
    public static void SetTeam(GameObject gameObject, int team)
    {
        if (gameObject != null)
        {
            var overrideMixer = gameObject.GetComponent<MaterialOverrideMixer>();
            if (overrideMixer == null)
                overrideMixer = gameObject.AddComponent<MaterialOverrideMixer>();

            if (overrideMixer != null)
                overrideMixer.TeamIndex = team;
        }
    }

    void Init()
	{
        defaultPropertyBlock = new MaterialPropertyBlock();
        defaultPropertyBlock.SetFloat("_TeamIndex", (float)teamIndex);
        currentPropertyBlock = new MaterialPropertyBlock();
        currentPropertyBlock.SetFloat("_TeamIndex", (float)teamIndex);

		if (ThisRenderer == null)
		{
			ThisRenderer = GetComponent<Renderer>();
		}

		if (ThisRenderer != null)
		{
			// OriginalProperties stays null without a renderer, and Evaluate then does nothing.
			OriginalProperties = new MaterialProperties[ThisRenderer.sharedMaterials.Length];

			for (int i = 0; i < ThisRenderer.sharedMaterials.Length; i++)
			{
				OriginalProperties[i] = new MaterialProperties();
				OriginalProperties[i].CopyFromMaterial(ThisRenderer.sharedMaterials[i]);
			}
		}

		result = new MaterialProperties();

		if (OverridePropertyRegistry == null)
		{
            OverridePropertyRegistry = new List<KeyValuePair<FXMaterialTrack, MaterialProperties>>();
		}

        copyOriginalPropertiesNextFrame = true;
    }

    void SetupFadeIn()
    {
        fadeInSecondsElapsed = 0.0f;
        lastTime = Time.realtimeSinceStartup;
    }

    public void Evaluate()
	{
		if (OriginalProperties != null)
        {
            if (OverridePropertyRegistry.Count > 0)
            {
                // The last registered entry wins; earlier entries wait underneath it.
                MaterialProperties overrideProperties = OverridePropertyRegistry[OverridePropertyRegistry.Count - 1].Value;
                float overrideMix = OverrideMix;

                // We want to gradually increase the effect for some seconds to break up the blend
                if (fadeInSecondsElapsed < kFadeInSeconds)
                {
                    fadeInSecondsElapsed += Time.realtimeSinceStartup - lastTime;
                    fadeInSecondsElapsed = Mathf.Min(fadeInSecondsElapsed, kFadeInSeconds);

                    lastTime = Time.realtimeSinceStartup;

                    // Quadratic ramp: with kFadeInSeconds at 1 and 0.5 seconds elapsed, the mix is
                    // 0.25 times OverrideMix, reaching the full value at 1 second.
                    overrideMix = OverrideMix * ((fadeInSecondsElapsed * fadeInSecondsElapsed) / kFadeInSeconds);
                }

                currentPropertyBlock.Clear();
                currentPropertyBlock.SetFloat("_TeamIndex", (float)teamIndex);

                // Every material's blended result is copied into the same block, and
                // SetPropertyBlock then applies that one block to the whole renderer.
                for (int i = 0; i < OriginalProperties.Length; i++)
                {
                    OriginalProperties[i].LerpTo(ref result, overrideProperties, overrideMix, NormalizedTime);
                    result.CopyToMaterialPropertyBlock(currentPropertyBlock);
                }

                ThisRenderer.SetPropertyBlock(currentPropertyBlock);

                // Forces the default block to be restored on the first frame after the list
                // empties.
                copyOriginalPropertiesNextFrame = true;
            }
            else if (copyOriginalPropertiesNextFrame)
            {
                ThisRenderer.SetPropertyBlock(defaultPropertyBlock);
                copyOriginalPropertiesNextFrame = false;
            }
        }
	}

    /// <summary>
    /// Calls from any track other than the top one are ignored; the two methods below follow the
    /// same rule.
    /// </summary>
    public void SetOverrideMix( FXMaterialTrack track, float mix )
    {
        if (OverridePropertyRegistry != null && OverridePropertyRegistry.Count > 0)
        {
            if (OverridePropertyRegistry[OverridePropertyRegistry.Count - 1].Key == track)
            {
                OverrideMix = mix;
            }
        }
    }

    public void SetNormalizedTime( FXMaterialTrack track, float time )
    {
        if (OverridePropertyRegistry != null && OverridePropertyRegistry.Count > 0)
        {
            if (OverridePropertyRegistry[OverridePropertyRegistry.Count - 1].Key == track)
            {
                NormalizedTime = time;
            }
        }
    }

    public void SetOverrideMixAndNormalizedTime(FXMaterialTrack track, float mix, float time)
    {
        if (OverridePropertyRegistry != null && OverridePropertyRegistry.Count > 0)
        {
            if (OverridePropertyRegistry[OverridePropertyRegistry.Count - 1].Key == track)
            {
                NormalizedTime = time;
                OverrideMix = mix;
            }
        }
    }

	/// <summary>
	/// Appends without checking for duplicates, so the new pair becomes the active override at
	/// once.
	/// </summary>
	public void RegisterNewOverride(FXMaterialTrack track, MaterialProperties props)
	{
        KeyValuePair<FXMaterialTrack, MaterialProperties> overrideProperties = new KeyValuePair<FXMaterialTrack, MaterialProperties>(track, props);

        if (OverridePropertyRegistry == null)
			OverridePropertyRegistry = new List<KeyValuePair<FXMaterialTrack, MaterialProperties>>();

		OverridePropertyRegistry.Add(overrideProperties);
	}

	public void UnregisterOverride(FXMaterialTrack track, MaterialProperties props, float seconds = 0f)
	{
        // Uses Unity's overloaded equality, which reports a destroyed component as null.
        if( this == null) // If we got/forced destroyed, just continue since we're going to be nullified anyway
        {
            return;
        }

        KeyValuePair<FXMaterialTrack, MaterialProperties> overrideProperties = new KeyValuePair<FXMaterialTrack, MaterialProperties>(track, props);

        if (OverridePropertyRegistry == null)
        {
			OverridePropertyRegistry = new List<KeyValuePair<FXMaterialTrack, MaterialProperties>>();
            return;
        }

        if (OverridePropertyRegistry.Count <= 0)
			return;

        // Removal matches the pair on both track and properties through KeyValuePair equality. A
        // fade happens only when this is the sole override and seconds is nonzero; otherwise the
        // pair is removed at once. StartCoroutine needs an active object, so inactive ones also
        // remove immediately.
        if (seconds != 0.0f && OverridePropertyRegistry.Count == 1)
        {
            if (gameObject != null && gameObject.activeInHierarchy)
                StartCoroutine(FadeToNormal(overrideProperties, seconds));
            else
                OverridePropertyRegistry.Remove(overrideProperties);
        }
        else
        {
            KeyValuePair<FXMaterialTrack, MaterialProperties> last = OverridePropertyRegistry[OverridePropertyRegistry.Count - 1];

            OverridePropertyRegistry.Remove(overrideProperties);
        }
    }

    /// <summary>
    /// Sets OverrideMix linearly from 1 down toward 0 once per end of frame; with seconds at 2, it
    /// is 0.75 after 0.5 seconds. A negative seconds skips the loop. The loop stops early when a
    /// newer override is registered, and the pair is removed either way.
    /// </summary>
    IEnumerator FadeToNormal(KeyValuePair<FXMaterialTrack, MaterialProperties> pair, float seconds)
    {
        float timeStarted = Time.realtimeSinceStartup;
        float timeElapsed = Time.realtimeSinceStartup - timeStarted;
        float percentLeft = (seconds - timeElapsed) / seconds;
        while (timeElapsed < seconds)
        {
            // If there is a new override, break out of this
            if (OverridePropertyRegistry.Count > 1)
                break;

            OverrideMix = percentLeft;
            yield return waitForEndOfFrame;

            timeElapsed = Time.realtimeSinceStartup - timeStarted;
            percentLeft = (seconds - timeElapsed) / seconds;
        }

        if (OverridePropertyRegistry != null)
            OverridePropertyRegistry.Remove(pair);
    }

    public void Start()
    {
		Init();
    }

    public void Update()
	{
        Evaluate();
    }

	/// <summary>
	/// Builds the path root first, with a trailing slash: Leaf under Child under Root yields
	/// Root/Child/Leaf/.
	/// </summary>
	string GetHierarchy(Transform transform)
	{
		Transform target = transform;
		string result = string.Empty;

		while (target.parent != null)
		{
			result = target.name + "/" + result;
			target = target.parent;
		}

		return target.name + "/" + result;
	}
}
