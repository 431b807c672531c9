/*
 * Told when tabs are set up and when the tab changes, with the previous and current indices.
 */
namespace BELNEZA.Keystone.UI
{
	public interface ITabViewListener
	{			
		void OnTabsSetup ();
		void OnTabChange (int previousTab, int currentTab);
	}
}
