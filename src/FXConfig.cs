/*
 * Keeps an editable list of display settings per effect track type, one entry for each subclass of
 * FXTrack found by reflection. On Awake and Reset, which also run in the editor, BuildTrackList
 * scans every loaded assembly and appends entries only for subclasses not yet listed, so colours
 * already set are kept. The texture getters map a track type back to its entry by resolving each
 * stored id with Type.GetType.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


[Serializable]
[ExecuteInEditMode]
public class FXConfig : MonoBehaviour
{
    /// <summary>
    /// The two textures are not saved with the component, so they stay null until something assigns
    /// them at runtime; only the id and colours persist.
    /// </summary>
    [Serializable]
    public class TrackConfig
    {
        [NonSerialized]
        public Texture2D track_header_texture = null;
        [NonSerialized]
        public Texture2D track_body_texture = null;
        public string track_Id = string.Empty;
        public Color track_header_color = Color.white;
        public Color track_body_color = Color.white;
    }

    public List<TrackConfig> trackInfo = new List<TrackConfig>();

    public void Awake()
    {
        BuildTrackList();
    }

    public void Reset()
    {
        BuildTrackList();
    }

    /// <summary>
    /// Matches on the type's string form, which BuildTrackList stores as the full name.
    /// </summary>
    private bool DoesTrackExist(Type t)
    {
        for (int i = 0; i < trackInfo.Count; i++)
        {
            if (trackInfo[i].track_Id == t.ToString())
                return true;
        }

        return false;
    }
    /// <summary>
    /// Append-only: entries are never removed, so entries for track types that no longer exist stay
    /// in the list.
    /// </summary>
    public void BuildTrackList()
    {
        Type parentClass = typeof(FXTrack);
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var asm in assemblies)
        {
            Type[] types = asm.GetTypes();
            foreach (var t in types)
            {
                if (t.IsSubclassOf(parentClass) && (!DoesTrackExist(t)))
                {
                    TrackConfig cfg = new TrackConfig();
                    cfg.track_Id = t.FullName;
                    trackInfo.Add(cfg);
                }
            }
        }
    }
    /// <summary>
    /// Returns the texture of the first entry whose id resolves to t, or null when no entry matches
    /// or the texture was never assigned.
    /// </summary>
    public Texture2D GetHeaderTexture(Type t)
    {
        for (int i = 0; i < trackInfo.Count; i++)
        {
            Type tt = Type.GetType(trackInfo[i].track_Id);
            if (tt == t)
                return trackInfo[i].track_header_texture;
        }

        return null;
    }

    public Texture2D GetBodyTexture(Type t)
    {
        for (int i = 0; i < trackInfo.Count; i++)
        {
            Type tt = Type.GetType(trackInfo[i].track_Id);
            if (tt == t)
                return trackInfo[i].track_body_texture;
        }

        return null;
    }
}
