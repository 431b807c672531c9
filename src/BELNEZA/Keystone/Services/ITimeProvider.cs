/*
 * Supplies the current UTC time as a double.
 */
namespace BELNEZA.Keystone.Services
{
	public interface ITimeProvider
	{
		double GetUTCTime ();
	}
}
