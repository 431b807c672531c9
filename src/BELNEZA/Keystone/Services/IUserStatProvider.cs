/*
 * Exposes the current and previous UserStat, a call that stores the current one, and readiness.
 */
using BELNEZA.Client.Model;

namespace BELNEZA.Keystone.Services
{
	public interface IUserStatProvider
	{
		UserStat UserStat { get; }
		UserStat PreviousUserStat { get; }
		void StoreCurrentUserStat();
		bool Initialized { get; }
	}
}
