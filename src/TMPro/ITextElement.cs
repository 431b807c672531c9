using UnityEngine;
using UnityEngine.UI;


namespace TMPro
{
	/// <summary>
	/// Working interface designed to handle the issue of the original ITextElement class is public and can't handle different types or multiple material instances.
	/// </summary>
	public interface ITextElement
	{
		Material sharedMaterial { get; }

		/// <summary>
		/// Rebuild and GetInstanceID match members that Unity UI graphics already provide.
		/// </summary>
		void Rebuild(CanvasUpdate update);

		int GetInstanceID();
	}
}
