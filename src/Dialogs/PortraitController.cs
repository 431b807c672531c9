/*
 * Manages one portrait slot: a portrait prefab loaded as a child, tinted active or inactive, faded
 * with the PortraitFadeIn and PortraitFadeOut clips and moved with AnimCurveTool. SetPortrait
 * compares the requested name with CharacterName to choose an instant swap, a plain fade, a
 * recolor only, or a cross-fade for another expression of the same character (same text before the
 * first underscore). Completion is reported through callbacks. StopAnimations jumps a playing fade
 * to its end so the caller can then set the final state immediately. A slide-off armed by
 * SetSlideOffScreen is spent on the next FadeOut.
 */
using Hail.UI;
using System.Collections;
using BELNEZA.Keystone;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dialogs
{
	public class PortraitController : MonoBehaviour
	{
		private const string BOOL_SHAKE = "Shake";
		private const float SHAKE_TIME = 2f;

		private const string FADE_IN = "PortraitFadeIn";
		private const string FADE_OUT = "PortraitFadeOut";

		/// <summary>
		/// Name last applied to this slot; null before the first portrait. SetPortrait compares
		/// against it to pick a transition.
		/// </summary>
		public string CharacterName { get; private set; }
		public Color ActiveColor { get; set; }
		public Color InactiveColor { get; set; }

		private GameObject _portrait;
		private Animation _animation;
		private BELNEZA.Keystone.AnimCurveTool _curveTool;
		private RectTransform _rectTransform;
		private CanvasGroup _canvasGroup;

		/// <summary>
		/// Copy of this slot shown fading out during a cross-fade; it is destroyed when its fade
		/// ends or when StopAnimations runs.
		/// </summary>
		private GameObject _crossFadeClone;
		private bool _slideOffScreen;
		private Vector3 _offScreenPos = Vector3.zero;

		void Awake()
		{
			_animation = GetComponent<Animation>();
			_curveTool = GetComponent<BELNEZA.Keystone.AnimCurveTool>();
			_canvasGroup = GetComponent<CanvasGroup>();
			_rectTransform = GetComponent<RectTransform>();

			if (_animation == null || _curveTool == null || _canvasGroup == null || _rectTransform == null)
			{
				Debug.LogError("Portrait is not set up properly!");
			}
		}

		/// <summary>
		/// Cases in order: immediate applies everything now and sets alpha to 1 for a named
		/// portrait or 0 for none; an empty name fades out, then clears; the identical name only
		/// recolors; the same prefix cross-fades; a first portrait loads and fades in; anything
		/// else fades out, swaps and fades in. onComplete runs when the chosen path finishes.
		/// </summary>
		public void SetPortrait(string character, bool active, bool immediate, System.Action onComplete = null)
		{
			//Reset the position to center
			_rectTransform.anchoredPosition = Vector3.zero;

			if (immediate)
			{
				CharacterName = character;
				SetCharacter(character);
				SetImageActive(active);
				if (onComplete != null)
				{
					onComplete();
				}
				//Set the appropriate visibility
				if(!string.IsNullOrEmpty(character))
				{
					_canvasGroup.alpha = 1f;
				}
				else
				{
					_canvasGroup.alpha = 0f;
				}
			}
			else if (string.IsNullOrEmpty(character))
			{
				FadeOut(() =>
				{
					CharacterName = character;
					SetCharacter(character);
					SetImageActive(active);
					if (onComplete != null)
					{
						onComplete();
					}
				});
			}
			else if(CharacterName != null && CharacterName == character)
			{
				//Same exact image as before, don't fade it just set active or not
				_slideOffScreen = false;
				SetImageActive(active);
				if (onComplete != null)
				{
					onComplete();
				}
			} 
			else if(CharacterName != null && CheckSameCharacter(CharacterName, character))
			{
				//Same character, but different expression
				//Start cross fade
				_slideOffScreen = false;
				StartCoroutine(CrossFadeRoutine(character, active, onComplete));
			}
			else if(CharacterName == null) 
			{
				//Don't play any current fade out animation
				_slideOffScreen = false;
				CharacterName = character;
				SetCharacter(character);
				SetImageActive(active);
				FadeIn(()=> 
				{
					if(onComplete != null)
					{
						onComplete();
					}
				});
			}
			else
			{
				//Otherwise, just fade out and then fade back in
				CharacterName = character;
				// CharacterName is already updated before this fade-out, so a call arriving
				// mid-fade compares against the new name.
				FadeOut(() =>
				{
					SetCharacter(character);
					SetImageActive(active);
					FadeIn(() =>
					{
						if (onComplete != null)
						{
							onComplete();
						}
					});
				});
			}
		}

		/// <summary>
		/// Animates from the current world position to targetPos, then resets the anchored position
		/// to zero after onComplete, so the slot ends at its own anchor.
		/// </summary>
		public void MoveTo(Vector3 targetPos, System.Action onComplete = null)
		{
			_curveTool.Animate(transform.position, targetPos, () =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
				//Need to reset the position after moving
				_rectTransform.anchoredPosition = Vector3.zero;
			});
		}

		/// <summary>
		/// Slides from offScreenPos to the slot's current position, then resets to its anchor.
		/// </summary>
		public void MoveFromOffScreen(Vector3 offScreenPos, System.Action onComplete = null)
		{
			_curveTool.Animate(offScreenPos, transform.position, () =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
				//Need to reset the position after moving
				_rectTransform.anchoredPosition = Vector3.zero;
			});
		}

		public void SetSlideOffScreen(bool shouldSlide, Vector3 offScreenPos)
		{
			_slideOffScreen = shouldSlide;
			_offScreenPos = offScreenPos;
		}

		public void Shake()
		{
		}

		public void FadeIn(System.Action onComplete = null)
		{
			StartCoroutine(_animation.PlayWithCallback(FADE_IN, () =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
			}));
		}

		public void FadeOut(System.Action onComplete = null)
		{
			// A slide-off armed earlier runs alongside this fade and is cleared, so it happens
			// only once.
			if(_slideOffScreen)
			{
				_slideOffScreen = false;
				MoveTo(_offScreenPos);
			}
			StartCoroutine(_animation.PlayWithCallback(FADE_OUT, () =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
			}));
		}

		/// <summary>
		/// Jumps a running fade clip to its last frame and samples it so its end state shows. It
		/// then stops the clips, the fade and cross-fade coroutines started here, and any clone.
		/// </summary>
		public void StopAnimations()
		{
			_curveTool.StopAnimation();
			//Finish naturally or play to end
			if (_animation.IsPlaying(FADE_OUT))
			{
				_animation[FADE_OUT].time = _animation[FADE_OUT].length;
				_animation.Sample();
			}
			else if (_animation.IsPlaying(FADE_IN))
			{
				_animation[FADE_IN].time = _animation[FADE_IN].length;
				_animation.Sample();
			}
			_animation.Stop();
			StopAllCoroutines();

			//Destroy the cross fade clone if it exists
			if(_crossFadeClone != null)
			{
				GameObject.Destroy(_crossFadeClone);
			}
		}

		//Private//

		private void SetCharacter(string character)
		{
			//If there is a character that exists, destroy it, otherwise, leave it alone
			if(_portrait != null)
			{
				GameObject.Destroy(_portrait);
			}

			if (character == null)
				return;

			// Loads the prefab at Dialog_Bundle/Portraits/ plus the name and parents it without
			// keeping its world position; a failed load leaves the slot with no portrait.
			string path = "Dialog_Bundle/Portraits/" + character;
			_portrait = UIPrefabsManager.Load(path, true);
			if (_portrait == null)
			{
				return;
			}
			_portrait.transform.SetParent(transform, false);
		}

		private void SetImageActive(bool active)
		{
			if (_portrait == null)
				return;

			Image imgBackground = _portrait.GetComponent<Image>();
			if (active)
			{
				imgBackground.color = ActiveColor;
			}
			else
			{
				imgBackground.color = InactiveColor;
			}

			// Every effect controller inside the portrait plays while the slot is active and stops
			// while it is inactive.
			FXUIController[] ec = _portrait.GetComponentsInChildren<FXUIController>();
			if (ec != null)
			{
				for (int i = 0; i < ec.Length; i++)
				{
					if (active)
					{
						ec[i].PlayEC();
					}
					else
					{
						ec[i].StopEC();
					}
				}
			}
		}

		/// <summary>
		/// Compares the text before the first underscore of each name, e.g. hero_smile and hero_sad
		/// match; a name with no underscore never matches.
		/// </summary>
		private bool CheckSameCharacter(string a, string b)
		{
			int ia = a.IndexOf('_');
			int ib = b.IndexOf('_');
			if (ia < 0 || ib < 0)
				return false;
			return a.Substring(0, ia) == b.Substring(0, ib);
		}

		private IEnumerator CrossFadeRoutine(string character, bool active, System.Action onComplete)
		{
			// Clones the whole slot, current portrait included, into the same parent. The clone
			// fades out and destroys itself while this slot loads the new portrait and fades in.
			// onComplete waits for both callbacks, and CharacterName changes only at the end.
			_crossFadeClone = GameObject.Instantiate(gameObject);
			_crossFadeClone.transform.SetParent(this.transform.parent, false);
			PortraitController controller = _crossFadeClone.GetComponent<PortraitController>();
			int animsComplete = 0;
			controller.FadeOut(()=>
			{
				animsComplete++;
				GameObject.Destroy(_crossFadeClone);
			});

			SetCharacter(character);
			SetImageActive(active);
			FadeIn(() =>
			{
				animsComplete++;
			});

			while (animsComplete < 2)
			{
				yield return null;
			}

			if (onComplete != null)
			{
				onComplete();
			}
			_crossFadeClone = null;
			CharacterName = character;
		}
	}
}
