/*
 * Gives access to the current User model.
 */
using BELNEZA.Client.Model;

namespace BELNEZA.Keystone.Services
{
	public interface IUserProvider
	{
		User User { get; }
	}
}
