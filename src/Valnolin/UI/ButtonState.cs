using BELNEZA;
using BELNEZA.Client.Model;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using BELNEZA.Events;
using BELNEZA.Keystone;

namespace Valnolin.UI
{
	/// <summary>
	/// Inside Oz.UI this shadows BELNEZA.Keystone.UI.ButtonState, whose values differ.
	/// </summary>
	public enum ButtonState
	{
		NONE,
		IDLE,
		DISABLED,
		OFF,
		GLOW,
		SELECTED
	}
}
