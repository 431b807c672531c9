/*
 * When the event starts in play mode with fromMenu set, it loads an audio prefab from a path built
 * from audioId and plays its AudioEvent. The returned id is stored on the audio track.
 */
using System;
using UnityEngine;
using BELNEZA;
using BELNEZA.Keystone;

[Serializable]
[FXEvent(typeof(FXAudioTrack))]
public class FXPlayAudioEvent : FXEvent
{
	public bool CheckLastPlayed = false;
	public string audioId = string.Empty;
	public bool OneShot = true;

	public FXPlayAudioEvent()
	{
	}

	public override void StartEvent()
	{
		// A one-shot event already marked as played on an FX container is skipped under fromMenu;
		// hasPlayedEvent is not set in this method.
		if (hasPlayedEvent && OneShot && Setup.fromMenu && parentTrack != null && parentTrack.parentContainer != null)
		{
			if (parentTrack.parentContainer.GetType() == typeof(FX))
				return;
		}

		if (parentTrack != null && parentTrack.parentContainer != null)
		{
			if (string.IsNullOrEmpty(audioId))
				return;
			
			if (!Application.isPlaying)
			{
				return;
			}
			
			string audioType = "General";
			
			// Ids containing _ui_ in any case after the first character load from the UI folder,
			// for example btn_ui_click; an id starting with _ui_ gives index 0 and stays General.
			if (audioId.IndexOf("_ui_", StringComparison.OrdinalIgnoreCase) > 0)
				audioType = "UI";
			
			if (Setup.fromMenu && AssetManager.Instance != null)
			{
				AssetManager.Instance.LoadAsset(
					"Audio_Bundle/Events/" + audioType + "/" + audioId + ".prefab",
					(UnityEngine.Object obj)=>
					{
						if (obj as GameObject != null)
						{
							AudioEvent selectedAudio = (obj as GameObject).GetComponent<AudioEvent>();
							FXAudioTrack audioTrack = parentTrack as FXAudioTrack;
							audioTrack.currentAudioId = AudioManager.Instance.PlayUI(selectedAudio, CheckLastPlayed, parentTrack.parentContainer.gameObject, true);
						}
					},
					AssetManager.AssetStorage.TEMPORARY,
					false); 
			}
		}
	}
}
