/*
 * Runs a conversation screen. Show takes a list of DialogueData entries, and DisplayDialog renders
 * them one at a time. A tap either finishes the line being typed or moves to the next entry.
 * Running past the last entry, or reaching an entry with no speaker or dialogue, hands control
 * back to DialogManager.HideDialogs. Each entry sets the background, the speaker name, four
 * PortraitController slots and optional side effects, then starts PrintDialogue. Portrait
 * transitions report back by incrementing _animationsComplete, and the typed text starts only once
 * four completions have been counted.
 */
using Hail.UI;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dialogs
{
	public class DialogController : MonoBehaviour
	{
		public Animator Animator;
		/// <summary>
		/// Slot order matters elsewhere: LeftBack, LeftFront, RightBack and RightFront are indices
		/// 0 to 3 in transition strings, and indices below 2 use the left off-screen point.
		/// </summary>
		public PortraitController LeftBack, LeftFront, RightBack, RightFront;
		public TMPro.TextMeshProUGUI Name, Dialog;
		public Image Background;
		public Animator BubbleAnimator;
		public Animator BubbleArrowAnimator;
		public Image TailImage;
		public Color ActiveColor, InactiveColor;
		public FXUIController LeftFXController;
		public FXUIController RightFXController;
		/// <summary>
		/// World positions that slide-in transitions start from and armed slide-outs head to; slots
		/// 0 and 1 use LeftOffScreen, slots 2 and 3 use RightOffScreen.
		/// </summary>
		public Transform LeftOffScreen;
		public Transform RightOffScreen;

		private List<DialogueData> _dialogEntries;
		private int _entryIndex;
		/// <summary>
		/// Speaker of the last shown entry. Show does not reset it, so a new conversation whose
		/// first speaker matches the previous one plays no bubble sound on its first entry.
		/// </summary>
		private string _speaker;
		private bool _isPrintingDialogue;
		private DialogueData _currentEntry;
		/// <summary>
		/// Counts finished portrait transitions for the current entry; PrintDialogue waits until it
		/// reaches 4, one per slot.
		/// </summary>
		private int _animationsComplete;

		private List<PortraitController> _portraitControllers;
		/// <summary>
		/// Maps a character id (the text before the first underscore) to the slot that character
		/// occupies in the current entry.
		/// </summary>
		private Dictionary<string, PortraitController> _portraitDict = new Dictionary<string, PortraitController>();

		public void Show(List<DialogueData> dialogEntries)
		{
			// The list is refilled on every Show, so the slot order stays fixed at 0 to 3 even on
			// repeat calls.
			if (_portraitControllers == null)
				_portraitControllers = new List<PortraitController>();
			else
				_portraitControllers.Clear();

			_portraitControllers.Add(LeftBack);
			_portraitControllers.Add(LeftFront);
			_portraitControllers.Add(RightBack);
			_portraitControllers.Add(RightFront);

			_dialogEntries = dialogEntries;
			_entryIndex = 0;
			// Portraits tint their images with these colors in SetImageActive, so they are set
			// before the first DisplayDialog.
			LeftBack.ActiveColor = ActiveColor;
			LeftBack.InactiveColor = InactiveColor;
			LeftFront.ActiveColor = ActiveColor;
			LeftFront.InactiveColor = InactiveColor;
			RightBack.ActiveColor = ActiveColor;
			RightBack.InactiveColor = InactiveColor;
			RightFront.ActiveColor = ActiveColor;
			RightFront.InactiveColor = InactiveColor;
			DisplayDialog(_entryIndex);
		}

		/// <summary>
		/// Reports a funnel event only for entries whose ID contains DIALOGUE_CH0, named as the ID
		/// followed by an underscore and the index, e.g. ID_3 for index 3; skip is true when the
		/// whole dialogue is skipped.
		/// </summary>
		private void RegisterDialogueFTEAnalytics(bool skip = false)
		{
			// _entryIndex can run past the list if taps continue after the last entry while the
			// screen stays open.
			if (_entryIndex < _dialogEntries.Count)
			{
				DialogueData entry = _dialogEntries[_entryIndex];
				if (entry != null && entry.ID.Contains("DIALOGUE_CH0"))
				{
					AnalyticsManager.Instance.ReportFunnelEvent("fte", entry.ID + "_" + _entryIndex, skip);
				}
			} 
		}

		public void OnTapScreen()
		{
			// The first tap while text is typing stops all coroutines and portrait animations,
			// snaps the portraits to their final state and shows the full localized line; the next
			// tap advances.
			if (_isPrintingDialogue)
			{
				SkipAnimations();
				Dialog.text = LocalizationManager.Instance.Localize(_currentEntry.Dialogue);
				Dialog.maxVisibleCharacters = Dialog.text.Length;
				_isPrintingDialogue = false;
			}
			else
			{
				// Sent before the increment, so the event names the entry being left.
				RegisterDialogueFTEAnalytics();
				_entryIndex++;
				DisplayDialog(_entryIndex);
			}
		}

		public void OnSkipAll()
		{
			RegisterDialogueFTEAnalytics(true);
			DialogManager.Instance.HideDialogs();
		}

		public void FadeOut(System.Action onComplete)
		{
			// Plays the Outro trigger and calls onComplete when it finishes; DialogManager tears
			// the container down from that callback.
			StartCoroutine(Animator.TriggerWithCallback("Outro", onComplete));
		}

		private void DisplayDialog(int index)
		{
			// Past the end, or on an entry missing Speaker or Dialogue, the conversation ends
			// through the manager, which runs the completion callback.
			if (index >= _dialogEntries.Count || !IsEntryValid(_dialogEntries[index]))
			{
				DialogManager.Instance.HideDialogs();
				return;
			}

			DialogueData data = _dialogEntries[index];
			_currentEntry = data;

			// Compared before _speaker is updated, so the bubble sound plays only when the speaker
			// changes.
			if (_speaker != data.Speaker)
			{
				AudioManager.Instance.PlayFromAudioBank("ui_speech_bubble");
			}

			string background = data.Background;
			if(!string.IsNullOrEmpty(background))
			{
				// If the background fails to load, the previous sprite stays.
				Sprite bckgrd = UIPrefabsManager.LoadSprite("Dialog_Bundle/Backgrounds/" + background);
				if (bckgrd != null)
				{
					Background.sprite = bckgrd;
				}
			}
			_speaker = data.Speaker;
			// Rebuilt from the new entry before any SetPortrait call, because
			// CheckCharacterAndSetPortrait reads it to find where a character has moved.
			_portraitDict.Clear();


			AddToPortraitDict(data.PortraitLeftBack, LeftBack);
			AddToPortraitDict(data.PortraitLeftFront, LeftFront);
			AddToPortraitDict(data.PortraitRightBack, RightBack);
			AddToPortraitDict(data.PortraitRightFront, RightFront);

			List<string> portraitTransitions = new List<string>();

			//Fill in list with empty strings needed
			for(int i = 0; i < _portraitControllers.Count; i++)
			{
				// One empty string per slot, so every slot has a transition, defaulting to none.
				portraitTransitions.Add(string.Empty);
			}

			//Fill in transitions if there are any
			if(null != data.SlideTransitions)
			{
				for (int i = 0; i < data.SlideTransitions.Count; i++)
				{
					// Each transition reads slot:kind, e.g. 2:in makes RightBack slide in.
					// Malformed pairs, non-numbers and indices outside 0 to 3 are ignored, and a
					// later pair for the same slot wins.
					string[] trans = data.SlideTransitions[i].Split(new char[] { ':' });
					if (trans.Length == 2)
					{
						int portraitIndex = 0;
						if (int.TryParse(trans[0], out portraitIndex))
						{
							if (portraitIndex >= 0 && portraitIndex < portraitTransitions.Count)
								portraitTransitions[portraitIndex] = trans[1];
						}
					}
				}
			}

			// Reset before the four SetPortrait calls, whose callbacks increment it.
			_animationsComplete = 0;
			SetPortrait(LeftBack, data.PortraitLeftBack, false, 0, portraitTransitions[0]);
			SetPortrait(LeftFront, data.PortraitLeftFront, false, 1, portraitTransitions[1]);
			SetPortrait(RightBack, data.PortraitRightBack, false, 2, portraitTransitions[2]);
			SetPortrait(RightFront, data.PortraitRightFront, false, 3, portraitTransitions[3]);

			//If an override name exists, use it instead of the speaker
			if(string.IsNullOrEmpty(data.OverrideName))
			{
				Name.text = LocalizationManager.Instance.Localize(data.Speaker);
			}
			else
			{
				Name.text = LocalizationManager.Instance.Localize(data.OverrideName);
			}
			// Started after the portraits are set, but it only clears the text until the portrait
			// callbacks arrive.
			StartCoroutine(PrintDialogue(data.LineSpeed));
			// The bubble tail shows only if at least one slot has a portrait.
			TailImage.enabled = HasPortraits(data);
			BubbleAnimator.SetTrigger("Play");

			// The arrow's Active flag is false when the speaker is in a left slot, and true
			// otherwise, including when no one on screen matches the speaker.
			if ((data.PortraitLeftBack != null && IsActiveSpeaker(data.PortraitLeftBack))
				|| (data.PortraitLeftFront != null && IsActiveSpeaker(data.PortraitLeftFront)))
			{
				BubbleArrowAnimator.SetBool("Active", false);
			}
			else
			{
				BubbleArrowAnimator.SetBool("Active", true);
			}

			//Stop the effects currently playing
			LeftFXController.StopEC();
			RightFXController.StopEC();

			if (!string.IsNullOrEmpty(data.Effect))
			{
				// Effect reads side:name, e.g. left:xyz plays xyz on the left controller; any
				// other side or shape plays nothing.
				string[] fxData = data.Effect.Split(new char[] { ':' });
				if (fxData.Length == 2)
				{
					string side = fxData[0];
					string ecfx = fxData[1];
					if (side.Equals("left"))
					{
						LeftFXController.ECString = ecfx;
						LeftFXController.PlayEC();
					}
					else if (side.Equals("right"))
					{
						RightFXController.ECString = ecfx;
						RightFXController.PlayEC();
					}
				}
			}
		}

		private bool HasPortraits(DialogueData data)
		{
			return !string.IsNullOrEmpty(data.PortraitLeftBack) || !string.IsNullOrEmpty(data.PortraitLeftFront) ||
				   !string.IsNullOrEmpty(data.PortraitRightBack) || !string.IsNullOrEmpty(data.PortraitRightFront);
		}

		/// <summary>
		/// Clears the text and waits for the portrait counter to reach 4. It then reveals one more
		/// character every _currentEntry.LineSpeed seconds, e.g. 20 characters at 0.05 take about
		/// one second.
		/// </summary>
		private IEnumerator PrintDialogue(float speed)
		{
			_isPrintingDialogue = true;
			Dialog.text = string.Empty;
			while(_animationsComplete < 4)
			{
				yield return null;
			}
			string localizedDialogue = LocalizationManager.Instance.Localize(_currentEntry.Dialogue);
			Dialog.text = localizedDialogue;
			Dialog.maxVisibleCharacters = 0;
			while (Dialog.maxVisibleCharacters < localizedDialogue.Length)
			{
				Dialog.maxVisibleCharacters += 1;
				yield return new WaitForSeconds(_currentEntry.LineSpeed);
			}
			_isPrintingDialogue = false;
		}

		/// <summary>
		/// Used when a tap interrupts printing. It stops PrintDialogue and any other coroutine
		/// here, halts each slot's animations, then reapplies the current entry's portraits
		/// immediately with no transition.
		/// </summary>
		private void SkipAnimations()
		{
			StopAllCoroutines();
			LeftBack.StopAnimations();
			LeftFront.StopAnimations();
			RightBack.StopAnimations();
			RightFront.StopAnimations();

			SetPortrait(LeftBack, _currentEntry.PortraitLeftBack, true);
			SetPortrait(LeftFront, _currentEntry.PortraitLeftFront, true);
			SetPortrait(RightBack, _currentEntry.PortraitRightBack, true);
			SetPortrait(RightFront, _currentEntry.PortraitRightFront, true);
		}

		/// <summary>
		/// Picks how a slot changes. Immediate snaps. With a transition, "in" shows the portrait at
		/// once and then slides it from its side's off-screen point. "out" swaps the portrait and
		/// arms a slide-off for the slot's next fade-out. Any other text fades in place. With no
		/// transition, CheckCharacterAndSetPortrait decides. Every non-immediate path passes a
		/// callback that increments _animationsComplete.
		/// </summary>
		private void SetPortrait(PortraitController controller, string portrait, bool immediate, int index = -1, string transition = "")
		{
			bool isSpeaking = false;
			// A slot is highlighted when its portrait name contains the speaker's character part;
			// see IsActiveSpeaker.
			if (portrait != null && _speaker != null)
			{
				isSpeaking = IsActiveSpeaker(portrait);
			}

			if (immediate)
			{
				controller.SetPortrait(portrait, isSpeaking, true);
			}
			else if (index >= 0 && !string.IsNullOrEmpty(transition))
			{
				//Need to do some sort of animation
				if (transition.Equals("in"))
				{
					//Fade In to starting point, then slide in
					if (index < 2)
					{
						controller.SetPortrait(portrait, isSpeaking, true, () =>
						{
							controller.MoveFromOffScreen(LeftOffScreen.position, () => { _animationsComplete++;  });
						});
					}
					else
					{
						controller.SetPortrait(portrait, isSpeaking, true, () =>
						{
							controller.MoveFromOffScreen(RightOffScreen.position, () => { _animationsComplete++; });
						});
					}
				}
				else if (transition.Equals("out"))
				{
					//Fade in, but call the slide out after
					CheckCharacterAndSetPortrait(controller, portrait, isSpeaking, () =>
					{
						//Set the controller to start sliding out when the new portrait has faded in
						if (index < 2)
						{
							controller.SetSlideOffScreen(true, LeftOffScreen.position);
						}
						else
						{
							controller.SetSlideOffScreen(true, RightOffScreen.position);
						}
					});
				}
				else
				{
					//Fade in to current position
					controller.SetPortrait(portrait, isSpeaking, false, () => { _animationsComplete++; });
				}
			}
			else
			{
				CheckCharacterAndSetPortrait(controller, portrait, isSpeaking);
			}
		}

		/// <summary>
		/// If this slot's current character is assigned to another slot in the new entry, the slot
		/// first moves to that slot's position, then swaps its portrait instantly; otherwise it
		/// swaps with the usual fades. Either way the counter increments and then onComplete runs.
		/// </summary>
		private void CheckCharacterAndSetPortrait(PortraitController controller, string portrait, bool active, System.Action onComplete = null)
		{
			// Reads the character currently on this slot, not the incoming portrait, to detect
			// that it has moved.
			string incomingId = GetCharacterId(controller.CharacterName);

			//If the current controller is supposed to be used, but the character already exists in the opposite spot
			if (incomingId != null &&
				_portraitDict.ContainsKey(incomingId) && 
				_portraitDict[incomingId] != controller)
			{
				//Then move to the new location
				Vector3 newLocation = _portraitDict[incomingId].transform.position;
				controller.MoveTo(newLocation, () =>
				{
					controller.SetPortrait(portrait, active, true, () => { _animationsComplete++; if (onComplete != null) { onComplete(); } });
				});
			}
			else
			{
				controller.SetPortrait(portrait, active, false, () => { _animationsComplete++; if (onComplete != null) { onComplete(); } });
			}
		}

		/// <summary>
		/// Takes the third underscore-separated part of the speaker, lowercased, and checks that
		/// the portrait name contains it; e.g. speaker A_B_Hero gives hero, which matches
		/// hero_smile. A speaker with fewer than three parts never matches.
		/// </summary>
		private bool IsActiveSpeaker(string portrait)
		{
			string[] speakers = _speaker.Split('_');
			if (speakers.Length < 3)
			{
				return false;
			}
			string character = speakers[2].ToLower();
			return portrait.Contains(character);
		}

		//Add to the portrait dictionary if it doesn't exist
		private void AddToPortraitDict(string portrait, PortraitController controller)
		{
			// When two slots carry the same character, the first one added keeps the key.
			if (portrait == null)
				return;

			string key = GetCharacterId(portrait);
			if(key == null || _portraitDict.ContainsKey(key))
			{
				//Do not allow duplicate characters
				return;
			}
			_portraitDict.Add(key, controller);
		}

		/// <summary>
		/// For example, hero_smile gives hero.
		/// </summary>
		private string GetCharacterId(string portrait)
		{
			if (portrait == null)
				return null;

			// The key is everything before the first underscore; a name without an underscore
			// has no key.
			int underscore = portrait.IndexOf('_');
			if (underscore < 0)
				return null;
			return portrait.Substring(0, underscore);
		}

		private bool IsEntryValid(DialogueData data)
		{
			if (data.Speaker == null || data.Dialogue == null)
			{
				return false;
			}
			return true;
		}

		private void OnDestroy()
		{
			// Drops the reference to the loaded background sprite when this object is destroyed.
			Background.sprite = null;
			
		}
	}
}
