namespace Hail.UI
{
	/// <summary>
	/// Layers of the main UI canvas, back to front. Values run from 0 for BATTLE in declaration
	/// order, so (int)layer indexes UILayersController's layer table; NUM_UILayer is the count
	/// and names no layer.
	/// </summary>
	public enum UILayer
	{
		BATTLE,
		SCREEN,
		OVERLAY,
		POPUP,
		DIALOGUE,
		LOADING,
		CRITICAL,
		NUM_UILayer
	}
}
