/*
 * Turns an input string into localized text and reports readiness.
 */
namespace BELNEZA.Keystone.Services
{
	public interface ILocalizationProvider
	{
		string Localize(string input);
		bool Initialized { get; }
	}
}
