/*
 * Exposes the game data wrapper and whether it has been initialized.
 */
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Keystone.Services
{
	public interface IGamedataProvider
	{
		GamedataWrapper Gamedata { get; }
		bool Initialized { get; }
	}
}
