using BELNEZA.Keystone.Services;

namespace BELNEZA.Client.Localization
{
	/// <summary>
	/// Static access to the registered localization service.
	/// </summary>
	public static class LocalizationProvider
	{
		public static string Localize(string input)
		{
			return ServiceLocator.Get<ILocalizationProvider>().Localize(input);
		}
	}
}
