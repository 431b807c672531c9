namespace Hail.UI
{
	/// <summary>
	/// Kinds of loading view that LoadingLayerController can show, one open view per kind.
	/// </summary>
	public enum LoadingViewType
	{
		SERVER,
		UI,
		INVISIBLE,
		DESYNC,
		FTE,
		IAP,
		GENERIC,
		DIMMER
	}
}
