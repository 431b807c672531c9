/*
 * Builds a tab container. When Start runs, it records the view's rect size and, if a delegate is
 * set, takes the delegate's cell list, lets subclasses size the container, parents and hides each
 * cell, then tells listeners setup finished. Selecting a tab hides the previous cell, shows the
 * new one, notifies listeners, then stores the new index. Show and hide go through overridable
 * hooks that send "will" notifications before the state change, while "did" notifications come
 * only from FocusTab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BELNEZA.Keystone.UI
{
	/// <summary>
	/// Receives setup and tab-change events from any TabView it was added to with AddListener.
	/// </summary>
	public interface ITabViewListener
	{
		void OnTabsSetup();
		void OnTabChange(int previousTab, int currentTab);
	}

	[RequireComponent(typeof(RectTransform))]
	public class TabView : MonoBehaviour
	{
		// Stores the tab cell objects
		[SerializeField]
		protected Transform _TabsContainer;

		// Listeners to tab events
		protected List<ITabViewListener> _tabViewListeners = new List<ITabViewListener>();

		// Keep track of the tab we want to keep after a tab change
		protected int _currentTab = -1;
		// Used to track the last tab so we can send the disappear notification after a transition
		protected int _focusedTab = -1;

		private RectTransform _rectTransform;

		protected ITabViewDelegate _tabViewDelegate;
		public ITabViewDelegate TabViewDelegate
		{
			get { return _tabViewDelegate; }
			set { _tabViewDelegate = value; }
		}

		protected Vector2 _viewSize;
		protected Vector2 _contentSize;

		protected List<TabViewCell> _tabViewCells = new List<TabViewCell>();

		public int CurrentTab
		{
			get { return _currentTab; }
		}

		public int TabCount
		{
			get { return _tabViewCells.Count; }
		}

		public RectTransform RectTransform
		{
			get
			{
				if (_rectTransform == null)
					_rectTransform = GetComponent<RectTransform>();

				return _rectTransform;
			}
		}

		// Entry point because the delegate needs to be set before doing anything
		private void Start()
		{
			// rect may be messed up first thing due to how unity layout works
			_viewSize = RectTransform.rect.size;

			Init();
		}

		/// <summary>
		/// Without a delegate no cells are created and listeners never get OnTabsSetup; in this
		/// class Init runs only from Start.
		/// </summary>
		protected virtual void Init()
		{
			if (TabViewDelegate == null)
				return;

			CreateTabs(TabViewDelegate.GetTabs());
		}

		/// <summary>
		/// Order matters: Resize sees the new list so TabCount is right, SetupTabs then places and
		/// hides each cell, and listeners hear OnTabsSetup last. The list is stored by reference.
		/// </summary>
		private void CreateTabs(List<TabViewCell> tabs)
		{
			_tabViewCells = tabs;
			Resize();
			SetupTabs();
			TabSetupFinished();
		}

		protected virtual void SetupTabs()
		{
			for (int i = 0; i < _tabViewCells.Count; i++)
			{
				_tabViewCells[i].transform.SetParent(_TabsContainer.transform, false);
				DeactivateTab(i);
			}
		}

		protected virtual void Resize()
		{
		}

		#region Tab Index Management
		/// <summary>
		/// While _currentTab is still -1 the deactivate step is skipped and listeners get
		/// previousTab -1, e.g. a first SelectTab(2) sends OnTabChange(-1, 2).
		/// </summary>
		public virtual void SelectTab(int index)
		{
			if (!ValidIndex(index) || _currentTab == index)
				return;

			if (ValidIndex(_currentTab))
			{
				DeactivateTab(_currentTab);
			}

			ActivateTab(index);
			TabChanged(_currentTab, index);
			_currentTab = index;
		}

		public TabViewCell GetTab(int index)
		{
			if (!ValidIndex(index))
				return null;

			return _tabViewCells[index];
		}

		/// <summary>
		/// The argument is ignored; this returns the same value as TabCount.
		/// </summary>
		public int GetCount(int index)
		{
			return _tabViewCells.Count;
		}

		#endregion


		#region Show / Hide helpers
		/// <summary>
		/// An invalid index or an already-active object returns before notifying, so
		/// OnTabWillBecomeActive fires only on a real hidden-to-shown change.
		/// </summary>
		protected virtual void ActivateTab(int tab)
		{
			if (!ValidIndex(tab) || GetTab(tab).gameObject.activeSelf)
				return;

			SendTabWillBecomeActive(tab);
			InternalActivateTab(tab);
		}

		protected virtual void DeactivateTab(int tab)
		{
			if (!ValidIndex(tab) || !GetTab(tab).gameObject.activeSelf)
				return;

			SendTabWillBecomeInactive(tab);
			InternalDeactivateTab(tab);		
		}

		/// <summary>
		/// Skips whichever index is out of range and does not update _focusedTab itself.
		/// </summary>
		protected void FocusTab(int tab)
		{
			if (ValidIndex(_focusedTab))
			{
				SendTabDidBecomeInactive(_focusedTab);
			}

			if (ValidIndex(tab))
			{
				SendTabDidBecomeActive(tab);
			}
		}

		protected void SendTabWillBecomeActive(int tabIndex)
		{
			_tabViewCells[tabIndex].OnTabWillBecomeActive();
		}

		protected void SendTabWillBecomeInactive(int tabIndex)
		{
			_tabViewCells[tabIndex].OnTabWillBecomeInactive();
		}

		protected void SendTabDidBecomeActive(int tabIndex)
		{
			_tabViewCells[tabIndex].OnTabDidBecomeActive();
		}

		protected void SendTabDidBecomeInactive(int tabIndex)
		{
			_tabViewCells[tabIndex].OnTabDidBecomeInactive();
		}

		protected virtual void InternalActivateTab(int tab)
		{
			_tabViewCells[tab].gameObject.SetActive(true);
		}

		protected virtual void InternalDeactivateTab(int tab)
		{
			_tabViewCells[tab].gameObject.SetActive(false);
		}

		#endregion


		#region Listeners
		protected void TabChanged(int previousTab, int currentTab)
		{
			for (int i = 0; i < _tabViewListeners.Count; i++)
			{
				if (_tabViewListeners[i] != null)
					_tabViewListeners[i].OnTabChange(previousTab, currentTab);
			}
		}

		private void TabSetupFinished()
		{
			for (int i = 0; i < _tabViewListeners.Count; i++)
			{
				if (_tabViewListeners[i] != null)
					_tabViewListeners[i].OnTabsSetup();
			}
		}


		public void AddListener(ITabViewListener listener)
		{
			_tabViewListeners.Add(listener);
		}

		public void RemoveListener(ITabViewListener listener)
		{
			_tabViewListeners.Remove(listener);
		}

		#endregion


		/// <summary>
		/// With no cells every index is invalid, including the starting value -1.
		/// </summary>
		protected bool ValidIndex(int index)
		{
			if (index < 0 || index >= _tabViewCells.Count)
				return false;

			return true;
		}

		/// <summary>
		/// Pivot and both anchors at (0,1) make anchored positions measure from the parent's
		/// top-left corner.
		/// </summary>
		protected void AlignTransformTopLeft(RectTransform rectTransform)
		{
			rectTransform.pivot = new Vector2(0f, 1f);
			rectTransform.anchorMin = new Vector2(0f, 1f);
			rectTransform.anchorMax = new Vector2(0f, 1f);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class TabViewCell : UIMonoBehaviour
	{
		public virtual void OnTabWillBecomeActive() { }
		public virtual void OnTabWillBecomeInactive() { }
		public virtual void OnTabDidBecomeActive() { }
		public virtual void OnTabDidBecomeInactive() { }

		private RectTransform _rectTransform;

		public RectTransform RectTransform
		{
			get
			{
				if (_rectTransform == null)
					_rectTransform = GetComponent<RectTransform>();

				return _rectTransform;
			}
		}

		private CanvasGroup _canvasGroup;
		/// <summary>
		/// Adds a CanvasGroup when the cell has none, so alpha can be set on any cell.
		/// </summary>
		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_canvasGroup == null)
					_canvasGroup = gameObject.GetComponent<CanvasGroup>();

				if (_canvasGroup == null)
					_canvasGroup = gameObject.AddComponent<CanvasGroup>();
				
				return _canvasGroup;
			}
		}
	}
}
