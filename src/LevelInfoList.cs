/*
 * Keeps a persistent, case-insensitive table of per-level settings, which is filled from a JSON
 * resource only when Setup.fromMenu is set. It answers lookups for layouts, sequences, assets,
 * additive scenes and intro/outro flags. Most lookups go through GetLevel, which falls back to
 * another entry when an id is missing. The per-mode getters then pick a target by game type, with
 * fixed default names. After each scene load the current instance starts that level's audio or
 * stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class LevelInfoList : MonoBehaviour
{
	public static LevelInfoList Instance { get; private set; }

	public string levelInfoJSON = "";

	/// <summary>
	/// Keys compare ignoring case, so a scene name need not match the JSON key's casing.
	/// </summary>
	public Dictionary<string, LevelInfo> levelInfoList = new Dictionary<string, LevelInfo>(System.StringComparer.OrdinalIgnoreCase);
	private string lastLevel = "";

	public void Awake () {
		DontDestroyOnLoad (gameObject);
		// The most recent Awake takes the static Instance even while earlier copies survive under
		// DontDestroyOnLoad. OnLevelWasLoaded relies on this so only the newest copy reacts.
		Instance = this;

		if( Setup.fromMenu ) {
			// The table is cleared first so a reload from the menu starts from the file's contents
			// alone.
			levelInfoList.Clear();

			// Load up the Level Info list from a database file which is a JSON
			TextAsset theFile = Resources.Load( "DB/LevelInfo" ) as TextAsset;
			if( theFile != null ) {
				// A missing resource leaves the table empty, so GetLevel returns null and the
				// getters that check for null return their defaults.
				JsonConvert.PopulateObject( theFile.text, levelInfoList );
			}
		}
	}

	[System.Serializable]
	public class ModeSpec
	{
		[JsonProperty("target")]
		public string Target;
		[JsonProperty("fighttype")]
		public HailGame.GameTypes GameType;
	}

	[System.Serializable]
	public class LevelInfo
	{
		[JsonProperty("musicvol")]
		public float musicVolume;
		[JsonProperty("ambientvol")]
		public float ambienceVolume;
		[JsonProperty("has_additive_scene")]
		public bool HasAdditiveScene;
		[JsonProperty("music")]
		public string defaultMusic = "TODO";
		[JsonProperty("ambience")]
		public string defaultAmbience = "TODO";
		[JsonProperty("ambienceFX")]
		public string defaultAmbienceFX = "TODO";
		[JsonProperty("ambiencefxfrequency")]
		public float ambiencefxfrequency = 5f;
		[JsonProperty("layout")]
		public ModeSpec[] layouts = new ModeSpec[0];
		[JsonProperty("intro_sequences")]
		public ModeSpec[] introSequences = new ModeSpec[0];
		[JsonProperty("idle_sequences")]
		public ModeSpec[] idleSequences = new ModeSpec[0];
		[JsonProperty("replay_sequences")]
		public ModeSpec[] replaySequences = new ModeSpec[0];
		[JsonProperty("wave_transition_out_sequences")]
		public ModeSpec[] WaveTransitionOutSequences = new ModeSpec[0];
		[JsonProperty("wave_transition_in_sequences")]
		public ModeSpec[] WaveTransitionInSequences = new ModeSpec[0];
		[JsonProperty("player_run_intro")]
		public bool PlayerHasRunIntro = true;
		[JsonProperty("opponent_run_intro")]
		public bool OpponentHasRunIntro = true;
		[JsonProperty("player_run_outro")]
		public bool PlayerHasRunOutro = true;
		[JsonProperty("opponent_run_outro")]
		public bool OpponentHasRunOutro = true;
		[JsonProperty("assetpath")]
		public string assetPath = "";
	}

	/// <summary>
	/// Returns the first entry whose game type matches and whose target is non-empty, skipping null
	/// entries. For example, [{T, ""}, {T, "A"}] asked for T yields "A". No match or a null array
	/// yields defaultTarget.
	/// </summary>
	public string GetModeSpecTarget( HailGame.GameTypes gameType, ModeSpec[] specs, string defaultTarget )
	{
		if( specs == null ) return defaultTarget;
		for( int i = 0; i < specs.Length; ++i ) {
			var spec = specs[i];
			if( spec == null ) continue;
			if( spec.GameType != gameType ) continue;
			if( string.IsNullOrEmpty( spec.Target ) ) continue;
			return spec.Target;
		}

		return defaultTarget;
	}

	public string GetLevelAsset( string id ) {
		// Unlike GetLevel there is no fallback here, so an unknown id gives an empty string.
		if( levelInfoList.ContainsKey( id ) == true ) {
			return levelInfoList[id].assetPath;
		}

		return "";
	}

	public string GetLevelLayout( string lvl, HailGame.GameTypes gameType  ) {
		LevelInfo level = GetLevel( lvl );
		if( level == null ) {
			return "LevelLayouts/Default_Level_Layout";
		}

		return GetModeSpecTarget( gameType, level.layouts, "LevelLayouts/Default_Level_Layout" );
	}

	public string GetLevelIntroSequence( string lvl, HailGame.GameTypes gameType  ) {
		LevelInfo level = GetLevel( lvl );
		if( level == null ) {
			return "s_battle_intro";
		}

		return GetModeSpecTarget( gameType, level.introSequences, "s_battle_intro" );
	}

	public string GetLevelIdleSequence( string lvl, HailGame.GameTypes gameType  ) {
		LevelInfo level = GetLevel( lvl );
		if( level == null ) {
			return "s_battle_idle_default";
		}

		return GetModeSpecTarget( gameType, level.idleSequences, "s_battle_idle_default" );
	}

	public int GetReplayIdleSequenceCount( string lvl ) {
		// Because GetLevel falls back to another level, 0 comes back only when the table has no
		// non-null entry or the found level has no replay entries. Game type is not considered.
		LevelInfo level = GetLevel( lvl );
		if( level != null ) {
			return level.replaySequences.Length;
		}

		return 0;
	}

	public string GetLevelReplayIdleSequence( string lvl, int index ) {
		LevelInfo level = GetLevel( lvl );
		// The index is bounds-checked, but the entry's game type is ignored and its Target is
		// returned as-is, even when empty.
		if( level != null && index >= 0 && index < level.replaySequences.Length ) {
			return level.replaySequences[index].Target;
		}

		return "s_battle_idle_default";
	}

	public bool HasAdditiveScene(string lvl)
	{
		var level = GetLevel (lvl);
		if (level == null) {
			return false;
		}

		return level.HasAdditiveScene;
	}

	/// <summary>
	/// Tries the exact, case-insensitive key first. Otherwise it returns the first non-null value
	/// in dictionary enumeration order, so an unknown name quietly uses another level's settings.
	/// It returns null only when no value is non-null.
	/// </summary>
	public LevelInfo GetLevel( string id ) {
		if( levelInfoList.ContainsKey( id) ) {
			return levelInfoList[id];
		}

		if( levelInfoList.Count > 0 ) {
			foreach( string key in levelInfoList.Keys ) {
				if( levelInfoList[key] == null ) continue;
				return levelInfoList[key];
			}
		}

		return null;
	}

	public bool HasRunIntro( string ownerID, string lvl ) {
		// This reads through the static Instance, so a call on an older copy still sees the
		// current table.
		LevelInfo level = Instance.GetLevel( lvl );
		return level.PlayerHasRunIntro;
	}

	public bool HasRunOutro( string ownerID, string lvl ) {
		LevelInfo level = Instance.GetLevel( lvl );
		return level.PlayerHasRunOutro;
	}

	/// <summary>
	/// Finishes on its first step. Unlike GetLevel it needs an exact key, so a scene reached only
	/// through the fallback starts no audio. Music starts only for ids containing "MainMenu", while
	/// ambience and random ambience effects start for any found level.
	/// </summary>
	IEnumerator KickOffMusic(string id)
	{
		if (Instance.levelInfoList.ContainsKey (id) == true) {
			if (id.Contains ("MainMenu")) {
				AudioManager.Instance.PlayMusic (Instance.levelInfoList [id].defaultMusic, Instance.levelInfoList[id].musicVolume);
			}
			AudioManager.Instance.PlayAmbience (Instance.levelInfoList [id].defaultAmbience, Instance.levelInfoList[id].ambienceVolume);
			AudioManager.Instance.SetupRandomAmbience( Instance.levelInfoList[id].defaultAmbienceFX, Instance.levelInfoList[id].ambiencefxfrequency );
		}
		yield break;
	}

	void OnLevelWasLoaded( int level ) {

		// Just in case
		string levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		// Get rid of LevelInfo scripts that are from a previous ( non MainMenu ) scene
		if( this != Instance ) {
			return;
		}

		// Kick off music if this particular level has that set up
		if(Instance.GetLevel( levelName ) != null) {
			StartCoroutine( KickOffMusic( levelName ) );
		}
		else {
			if(AudioManager.Instance) {
				AudioManager.Instance.StopMusic();
				AudioManager.Instance.StopAmbience();
			}
		}
	}
}
