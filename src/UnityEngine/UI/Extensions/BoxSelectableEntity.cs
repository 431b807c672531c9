/*
 * Declares navigation and gradient enums and IBoxSelectable, which exposes selected and
 * preSelected flags and a Transform.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public enum NavigationMode { Auto, Manual };
	public enum GradientDir { Vertical, Horizontal, DiagonalLeftToRight, DiagonalRightToLeft };
	public enum GradientMode { Global, Local };
	public interface IBoxSelectable
	{
		bool selected { get; set; }
		bool preSelected { get; set; }
		Transform transform { get; }
	}
}
