/*
 * Links a tab view to a group of toggle buttons. It gives the view its tab cells and default tab,
 * and once the view is set up it starts the buttons on that tab. A button press then selects the
 * matching tab.
 */
using System.Collections.Generic;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace UI
{
	public class UITabViewNavigationController : MonoBehaviour, ITabViewDelegate, ITabViewListener, IButtonBaseToggleGroupDelegate
	{
		[SerializeField]
		TabView _TabView;

		[SerializeField]
		List<TabViewCell> _TabConfigs;

		[SerializeField]
		int _DefaultTab;

		[SerializeField]
		ButtonBaseToggleGroup _TabButtons;

		void Awake()
		{
			_TabView.TabViewDelegate = this;
			_TabView.AddListener(this);
		}

		public bool ValidateSelection(int index, ButtonBaseController button)
		{
			// Rejects button indices that have no matching tab.
			return index < _TabView.TabCount;
		}

		public void OnButtonSelected(int index, ButtonBaseController button)
		{
			// Pressing the button of the tab already shown does nothing.
			if (index == _TabView.CurrentTab)
				return;

			_TabView.SelectTab(index);
		}

		public List<TabViewCell> GetTabs()
		{
			List<TabViewCell> tabs = new List<TabViewCell>();
			for (int i = 0; i < _TabConfigs.Count; i++)
			{
				tabs.Add(_TabConfigs[i]);
			}

			return tabs;
		}

		public int GetDefaultTab()
		{
			return _DefaultTab;
		}

		public void OnTabsSetup()
		{
			_TabButtons.Init(this, _DefaultTab);
		}

		public void OnTabChange(int previousTab, int currentTab)
		{

		}
	}
}
