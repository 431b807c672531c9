/*
 * Four button states with NONE (0) first; Valnolin.UI declares its own ButtonState with other
 * members.
 */
namespace BELNEZA.Keystone.UI
{
	public enum ButtonState
	{
		NONE,
		ACTIVE,
		DISABLED,
		SELECTED
	}
}
