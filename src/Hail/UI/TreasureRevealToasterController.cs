/*
 * Drives one toaster's animation. Init maps the toaster ID to a number and poses the matching
 * Opening clip at time 0. The intro and reveal methods then play that number's Opening or Reveal
 * clip along with a sound cue, so Init must run before them. With a callback, the clip runs
 * through PlayWithCallback in a coroutine on this component; without one it is simply played.
 */
using System;
using BELNEZA.Keystone;
using UnityEngine;

namespace Hail.UI
{
	public class TreasureRevealToasterController : MonoBehaviour
	{
		[SerializeField]
		private Animation _Animation;
		[SerializeField]
		private PulseTextController _DropAmount;
		public const string ANIM_TOASTER_INTRO_FORMAT = "Toaster0{0}_Opening";
		public const string ANIM_TOASTER_REVEAL_FORMAT = "Toaster0{0}_Reveal";
		private int _number;

		public void Init(string toasterId)
		{
			_number = GetToasterNumber(toasterId);
			// For example, a gold ID gives number 3 and the clip "Toaster03_Opening".
			string str = string.Format("Toaster0{0}_Opening", _number);
			_Animation.SampleAtTime(str, 0f);
		}

		public void PlayIntroAnimation(Action onComplete = null)
		{
			string str = string.Format("Toaster0{0}_Opening", _number);
			AudioManager.PlayIdFromAudioBank("ui_toaster_drop");
			if (onComplete != null)
			{
				base.StartCoroutine(_Animation.PlayWithCallback(str, new Action(() => {
					onComplete();
					return;
				} )));
			}
			else
			{
				_Animation.Play(str);
			}
		}

		public void PlayRevealAnimation(Action onComplete = null)
		{
			string str = string.Format("Toaster0{0}_Reveal", _number);
			AudioManager.PlayIdFromAudioBank("ui_toaster_reveal");
			if (onComplete != null)
			{
				base.StartCoroutine(_Animation.PlayWithCallback(str, new Action(() => {
					onComplete();
					return;
				} )));
			}
			else
			{
				_Animation.Play(str);
			}
		}

		public void SetDropAmount(int count, bool animate)
		{
			if (_DropAmount != null)
			{
				_DropAmount.SetText(count.ToString(), animate);
			}
		}

		/// <summary>
		/// Checks substrings in a fixed order and takes the first hit, so an ID containing both
		/// "gold" and "super" gives 3, and any unmatched ID gives 1. Magical maps to 5 and super to
		/// 6, matching GetToasterIdFromNumber.
		/// </summary>
		public static int GetToasterNumber(string toasterId)
		{
			int num;
			if (toasterId.Contains("bronze"))
			{
				num = 1;
			}
			else if (toasterId.Contains("silver"))
			{
				num = 2;
			}
			else if (toasterId.Contains("gold"))
			{
				num = 3;
			}
			else if (toasterId.Contains("giant"))
			{
				num = 4;
			}
			else if (toasterId.Contains("super"))
			{
				num = 6;
			}
			else if (toasterId.Contains("magical"))
			{
				num = 5;
			}
			else
			{
				num = 1;
			}
			return num;
		}

		/// <summary>
		/// Inverse of GetToasterNumber; any number outside 1 to 6 falls back to "bronze".
		/// </summary>
		public static string GetToasterIdFromNumber(int toasterNum)
		{
			string empty = string.Empty;
			switch (toasterNum)
			{
			case 1:
				empty = "bronze";
				break;
			case 2:
				empty = "silver";
				break;
			case 3:
				empty = "gold";
				break;
			case 4:
				empty = "giant";
				break;
			case 5:
				empty = "magical";
				break;
			case 6:
				empty = "super";
				break;
			default:
				empty = "bronze";
				break;
			}
			return empty;
		}
	}
}
