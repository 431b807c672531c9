/*
 * UI layers numbered from NONE (0) to CRITICAL (7) in declaration order.
 */
namespace BELNEZA.Keystone.UI
{
	public enum UILayer
	{
		NONE,
		BATTLE,
		SCREEN,
		OVERLAY,
		POPUP,
		DIALOGUE,
		LOADING,
		CRITICAL
	}
}
