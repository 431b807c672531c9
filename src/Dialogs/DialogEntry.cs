/*
 * Holds one dialogue line's id, speaker, text, effects and four portrait slot names as settable
 * strings, with no logic.
 */
using UnityEngine;

namespace Dialogs
{
	public class DialogEntry
	{
		public string Id { get; set; }
		public string Speaker { get; set; }
		public string Dialog { get; set; }
		public string Effects { get; set; }
		public string LeftBack { get; set; }
		public string LeftFront { get; set; }
		public string RightBack { get; set; }
		public string RightFront { get; set; }
	}
}
