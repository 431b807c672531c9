/*
 * Supplies a tab view with its tab cells and the index of the default tab.
 */
using System.Collections.Generic;

namespace BELNEZA.Keystone.UI
{
	public interface ITabViewDelegate
	{
		List<TabViewCell> GetTabs ();
		int GetDefaultTab ();
	}
}
