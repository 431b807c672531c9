using System.Collections;
using System.Collections.Generic;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{	
	/// <summary>
	/// Pages are laid out from the top-left corner and paged by the ScrollRect's normalized
	/// position, so both components must sit on the same object.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent (typeof(ScrollRect))]
	public class ScrollTabView : TabView, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private ScrollDirection _ScrollDirection;

		[SerializeField]
		private float _SnapSpeed = 10f;

		[SerializeField]
		private Vector2 _CellMargins;

		[SerializeField]
		private float _InertiaCutoff;

		/// <summary>
		/// Determines the direction in which the UI will scroll in
		/// </summary>
		public enum ScrollDirection
		{
			Horizontal,
			Vertical
		}


		/// <summary>
		/// A simple cache of cell positions
		/// </summary>
		private List<float> _cellPositionCache = new List<float>();

		/// <summary>
		/// Our scroll rect to make it easily accessible
		/// </summary>
		private ScrollRect _scrollRect;
		/// <summary>
		/// ScrollRect might not be set up yet, this is just internal storage for the property
		/// </summary>
		private float _normalizedPos;

		private ScrollTabViewDirectionHelper _directionHelper;

		/// <summary>
		/// Lazy refernce to our scroll rect
		/// </summary>
		private ScrollRect ScrollRect
		{
			get
			{
				if (_scrollRect == null)
				{
					_scrollRect = GetComponent<ScrollRect>();
				}

				return _scrollRect;
			}
		}

		private RectTransform _contentRectTransform;


		private bool _dragging = false;
		private bool _shouldLerp = false;
		private float _lerpTarget;
		private bool _dirty = false;
		private bool _log = false;

		private int _dragStartPage = 0;

		/// <summary>
		/// Reads and writes go straight to the ScrollRect through the direction helper, so Init
		/// must have created the helper before this is used.
		/// </summary>
		private float NormalizedPosition
		{
			get
			{
				_normalizedPos = _directionHelper.GetNormalizedPosition();
				return _directionHelper.GetNormalizedPosition();
			}
			set
			{
				_directionHelper.SetNormalizedPosition(value);
				_normalizedPos = _directionHelper.GetNormalizedPosition();
			}
		}

		protected override void Init()
		{
			// The first enum value is Horizontal, so any other value selects the vertical helper.
			if (_ScrollDirection == 0)
				_directionHelper = new ScrollTabViewHorizontalDirectionHelper(this);
			else
				_directionHelper = new ScrollTabViewVerticalDirectionHelper(this);

			// The helper is created before base.Init because Resize and SetupTabs, which run from
			// there, call into it.
			base.Init();
		}

		protected override void Resize()
		{
			base.Resize();

			// Content is resized to hold every page plus the margins between them, and is reset to
			// zero so that cell positions are measured from its origin.
			_contentRectTransform = _TabsContainer.GetComponent<RectTransform>();

			Vector2 contentSize = _directionHelper.CalculateContentSize();
			AlignTransformTopLeft(_contentRectTransform);

			// Clear position on content because it will mess up calculations if it is not at zero
			ScrollRect.content.anchoredPosition = new Vector3(0, 0, 0);

			_contentRectTransform.sizeDelta = contentSize;
			_contentSize = contentSize;
		}

		protected override void SetupTabs()
		{
			for (int i = 0; i < _tabViewCells.Count; i++)
			{
				Vector2 cellSize = _directionHelper.GetCellSize();
				Vector2 cellPosition = _directionHelper.GetCellPosition(i);

				_tabViewCells[i].transform.SetParent(_TabsContainer.transform, false);
				AlignTransformTopLeft(_tabViewCells[i].RectTransform);

				_tabViewCells[i].RectTransform.sizeDelta = cellSize;
				_tabViewCells[i].transform.localPosition = new Vector3(cellPosition.x, cellPosition.y);

				// Page i snaps to normalized position i/(count-1), or 1 minus that when vertical since
				// vertical 1 is the top; with 5 horizontal pages the stops are 0,
				// 0.25, 0.5, 0.75 and 1. A single page gets 0 to avoid dividing by zero.
				_cellPositionCache.Add(TabCount > 1 ? (_ScrollDirection == ScrollDirection.Vertical ? 1f - i * (1f / (TabCount - 1)) : i * (1f / (TabCount - 1))) : 0f);

				// Every page starts hidden; Update shows only the pages that overlap the view.
				DeactivateTab(i);
			}
		}

		/// <summary>
		/// Unlike the base class, selection only starts a scroll; the current tab and the change
		/// events follow in Update once the position nears the page.
		/// </summary>
		public override void SelectTab(int index)
		{
			if (!ValidIndex(index) || _currentTab == index)
				return;

			ScrollToIndex(index);
		}

		public void SelectTab(int index, bool immediate=false)
		{
			if (!ValidIndex(index) || _currentTab == index)
				return;

			ScrollToIndex(index, immediate);
		}


		/// <summary>
		/// Pages are hidden by alpha instead of being deactivated, so they keep their layout and
		/// stay inside the scroll content.
		/// </summary>
		protected override void InternalActivateTab(int tab)
		{
			_tabViewCells[tab].CanvasGroup.alpha = 1;
		}

		protected override void InternalDeactivateTab(int tab)
		{
			_tabViewCells[tab].CanvasGroup.alpha = 0;
		}


		protected override void ActivateTab(int tab)
		{
			// Alpha is the visible state here, so this guard keeps the "will become active" event
			// from firing twice for the same page.
			if (!ValidIndex(tab) || GetTab(tab).CanvasGroup.alpha > 0)
				return;

			SendTabWillBecomeActive(tab);
			InternalActivateTab(tab);
		}

		protected override void DeactivateTab(int tab)
		{
			if (!ValidIndex(tab) || GetTab(tab).CanvasGroup.alpha <= 0)
				return;

			SendTabWillBecomeInactive(tab);
			InternalDeactivateTab(tab);
		}

		/// <summary>
		/// Scrolls to the item at the given index
		/// </summary>
		/// <param name="index">Index.</param>
		public void ScrollToIndex(int index, bool immediate=false)
		{
			StartCoroutine(ScrollToIndexInternal(index, immediate));
		}


		private void OnTabChanged(int previousTab, int currentTab)
		{
			_currentTab = currentTab;
			TabChanged(previousTab, currentTab);
		}


		/// <summary>
		/// Returns the index of the nearest cached snap position; an exact tie keeps the lower
		/// index, and with no pages it returns 0.
		/// </summary>
		private int GetClosestTab(float position)
		{
			float closestDistance = float.PositiveInfinity;
			var closestCell      = 0;

			for (int i = 0; i < _cellPositionCache.Count; i++)
			{
				var distance = Mathf.Abs(_cellPositionCache[i] - position);

				if (distance < closestDistance)
				{
					closestDistance = distance;
					closestCell = i;
				}
			}

			return closestCell;
		}

		private IEnumerator ScrollToIndexInternal(int index, bool immediate)
		{
			if (!ValidIndex(index))
				yield break;

			// An immediate jump sets the position now and marks the view dirty so the next Update
			// refreshes visible pages and the current tab.
			if (immediate)
			{
				_dirty = true;
				NormalizedPosition = _cellPositionCache[index];
				
			}
			else
			{
				_shouldLerp = true;
			}

			_lerpTarget = _cellPositionCache[index];

			// While snapping, the ScrollRect stays disabled until Update reaches the target, so a
			// drag or inertia cannot pull the view away.
			if (_shouldLerp)
			{
				// We don't want to feed the scroll back more velocity
				ScrollRect.StopMovement();

				// We don't ever want to mess with scroll or drag behaviour once we already started to go
				// somewhere fromabove since it might cause us to lost our previous target
				ScrollRect.enabled = false;
			}
		}



		/// <summary>
		/// Shows a page if any part of it lies inside the visible range and hides it otherwise; a
		/// page whose edge only touches the range counts as hidden.
		/// </summary>
		private void UpdateCells(float contentStartPosition, float contentEndPosition)
		{
			float cellSize = GetCoordinate(_directionHelper.GetCellSize());

			Log("content start: " + contentStartPosition, LogColor.Yellow);
			Log("content end: " + contentEndPosition, LogColor.Yellow);
			Log("cell size: " + cellSize, LogColor.Yellow);

			for (int i = 0; i < TabCount; i++)
			{
				// Figure our the position of the cell on the scroll axes
				float cellStartPos = GetCoordinate(_directionHelper.GetCellPosition(i));
				float cellEndPos = cellStartPos + cellSize;

				if (cellEndPos <= contentStartPosition || Mathf.Approximately(cellEndPos, contentStartPosition))
				{
					Log("DEACTIVATE " + i, LogColor.Purple);
					DeactivateTab(i);
				}
				else if (cellStartPos >= contentEndPosition || Mathf.Approximately(cellStartPos, contentEndPosition))
				{
					Log("DEACTIVATE " + i, LogColor.Purple);
					DeactivateTab(i);
				}
				else
				{
					Log(cellEndPos + " > " + contentStartPosition, LogColor.Green);
					Log(cellEndPos - contentStartPosition, LogColor.Yellow);
					Log(cellStartPos + " < " + contentEndPosition, LogColor.Green);
					Log(cellStartPos - contentEndPosition, LogColor.Yellow);

					Log("ACTIVATE " + i, LogColor.Purple);
					ActivateTab(i);
				}
			}
		}

		private float GetCoordinate(Vector2 vector)
		{
			return _directionHelper.GetCoordinate(vector);
		}


		private void Log(float flt, LogColor color = LogColor.NonUnity)
		{
			if (_log)
			{
			}
		}

		private void Log(string str, LogColor color = LogColor.NonUnity)
		{
			if (_log)
			{
			}
		}

		#region Updating

		/// <summary>
		/// Work is done only while dirty, snapping or dragging, so the view costs nothing when it
		/// is idle.
		/// </summary>
		private void Update()
		{
			if (!_dirty && !_shouldLerp && !_dragging)
				return;

			if (_shouldLerp)
			{
				float target = _lerpTarget;
				if (target < 0)
					target = 0;
				else if (target > 1)
					target = 1;
				
				// Moves a fixed share of the remaining distance each frame, so the motion eases
				// out. At speed 10 and 60 fps that share is about 0.17.
				float destination = Mathf.Lerp(NormalizedPosition, target, _SnapSpeed * Time.deltaTime);

				// The lerp never lands exactly on the target, so once within 0.0001 it snaps
				// there, sends the focus events and gives control back to the ScrollRect.
				if (Mathf.Abs(destination - target) < 0.0001f)
				{
					_shouldLerp = false;
					FocusTab(_currentTab);
					ScrollRect.enabled = true;
					destination = target;
				}

				NormalizedPosition = Mathf.Clamp(destination, 0, 1);
			}


			// Figure out the current active tab, based on the normalized position
			var newTab = GetClosestTab(NormalizedPosition);

			if (_currentTab != newTab)
			{
				_focusedTab = _currentTab;
				OnTabChanged(_currentTab, newTab);
			}

			//If we changed content position, we have to update all of our positions
			Vector2 viewSize = _viewSize;

			float contentStartPos;
			float contentEndPos;
			// Horizontal content moves left as it scrolls, so a negative anchored x equals that
			// many units scrolled; a positive x means the start has been overscrolled and counts
			// as 0.
			if (_ScrollDirection == ScrollDirection.Horizontal)
			{
				contentStartPos = _scrollRect.content.anchoredPosition.x;
				if (contentStartPos < 0)
				{
					contentStartPos = Mathf.Abs(contentStartPos);
				}
				else
				{
					contentStartPos = 0;
				}
				
				contentEndPos = contentStartPos + viewSize.x;
			}
			else	// Vertical
			{
				// Vertical content moves up as it scrolls, so a positive y is the scrolled
				// distance and a negative y counts as 0.
				contentStartPos = _scrollRect.content.anchoredPosition.y;
				if (contentStartPos < 0)
				{
					contentStartPos = 0;
				}

				contentEndPos   = contentStartPos + viewSize.y;
			}

			UpdateCells(contentStartPos, contentEndPos);

			// _currentTab is set after the visible pages are updated, so that step still sees the
			// tab that was current before this frame.
			_currentTab = newTab;
			_dirty = false;
		}

		/// <summary>
		/// Helper for handling various directions we can scroll in. Keeps the main
		/// scroll logic clean so that it can be shared among scroll directions.
		/// </summary>
		public abstract class ScrollTabViewDirectionHelper
		{
			protected ScrollTabView _scrollTabView;
			public abstract Vector2 CalculateContentSize();
			public abstract float GetContentDimension();
			public abstract float GetCellDimension();
			public abstract Vector2 GetCellSize();
			public abstract Vector2 GetCellPosition(int index);
			public abstract float GetNormalizedPosition();
			public abstract void SetNormalizedPosition(float normalizedPos);
			public abstract float GetCoordinate(Vector2 vector);
		}

		/// <summary>
		/// Handle calculations along the Horizontal or X axes
		/// </summary>
		public class ScrollTabViewHorizontalDirectionHelper : ScrollTabViewDirectionHelper
		{
			public ScrollTabViewHorizontalDirectionHelper(ScrollTabView scrollTabView)
			{
				_scrollTabView = scrollTabView;
			}

			/// <summary>
			/// Width is count × page width + (count-1) × margin; for 3 pages 400 wide with 20
			/// margin, 3×400 + 2×20 = 1240.
			/// </summary>
			public override Vector2 CalculateContentSize()
			{
				Vector2 contentSize = _scrollTabView._viewSize;
				contentSize.x = GetCellSize().x * _scrollTabView.TabCount;
				contentSize.x += _scrollTabView._CellMargins.x * (_scrollTabView.TabCount - 1);

				return contentSize;
			}

			public override float GetContentDimension()
			{
				return _scrollTabView._contentSize.x;
			}

			/// <summary>
			/// The step between page origins is one view width plus one margin.
			/// </summary>
			public override float GetCellDimension()
			{
				return _scrollTabView._viewSize.x + _scrollTabView._CellMargins.x;
			}

			public override Vector2 GetCellSize()
			{
				return _scrollTabView._viewSize;
			}

			/// <summary>
			/// Pages are stepped along x and offset by half the cross-axis margin on y.
			/// </summary>
			public override Vector2 GetCellPosition(int index)
			{
				var size = GetCellSize();
				float x = index * GetCellDimension();
				float y = _scrollTabView._CellMargins.y * .5f;
				return new Vector2(x, y);
			}

			public override float GetNormalizedPosition()
			{
				return _scrollTabView.ScrollRect.horizontalNormalizedPosition;
			}

			public override void SetNormalizedPosition(float normalizedPos)
			{
				_scrollTabView.ScrollRect.horizontalNormalizedPosition = normalizedPos;
			}

			public override float GetCoordinate(Vector2 vector)
			{
				return vector.x;
			}
		}

		/// <summary>
		/// Handle calculations along the Vertical or Y axes
		/// </summary>
		public class ScrollTabViewVerticalDirectionHelper : ScrollTabViewDirectionHelper
		{
			public ScrollTabViewVerticalDirectionHelper(ScrollTabView scrollTabView)
			{
				_scrollTabView = scrollTabView;
			}

			public override Vector2 CalculateContentSize()
			{
				Vector2 contentSize = _scrollTabView._viewSize;
				contentSize.y = GetCellSize().y * _scrollTabView.TabCount;
				contentSize.y += _scrollTabView._CellMargins.y * (_scrollTabView.TabCount - 1);

				return contentSize;
			}

			public override float GetContentDimension()
			{
				return _scrollTabView._contentSize.y;
			}

			public override float GetCellDimension()
			{
				return _scrollTabView._viewSize.y + _scrollTabView._CellMargins.y;
			}

			public override Vector2 GetCellSize()
			{
				return _scrollTabView._viewSize;
			}

			public override Vector2 GetCellPosition(int index)
			{
				var size = GetCellSize();
				float x = _scrollTabView._CellMargins.x * .5f;
				float y = index * GetCellDimension();
				return new Vector2(x, y);
			}

			public override float GetNormalizedPosition()
			{
				return _scrollTabView.ScrollRect.verticalNormalizedPosition;
			}

			public override void SetNormalizedPosition(float normalizedPos)
			{
				_scrollTabView.ScrollRect.verticalNormalizedPosition = normalizedPos;
			}

			public override float GetCoordinate(Vector2 vector)
			{
				return vector.y;
			}
		}
		#endregion

		#region Drag Events
		public void OnBeginDrag(PointerEventData eventData)
		{
			_dragStartPage = _currentTab;
			_dragging = true;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!_dragging)
			{
				_currentTab = GetClosestTab(NormalizedPosition);
				_dragging = true;
			}

			_shouldLerp = false;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// dampen drag
			int currentTab = GetClosestTab(NormalizedPosition);

			// When the drag ends on the starting page, a fling faster than the cutoff still turns
			// one page; leftward or upward velocity (negative x or positive y) goes forward.
			if (currentTab == _currentTab)
			{
				// they weren't a big enough change so lets determine a change based on velocity
				if (ScrollRect.velocity.sqrMagnitude > _InertiaCutoff * _InertiaCutoff)
				{
					if (ScrollRect.velocity.x < 0 || ScrollRect.velocity.y > 0)
						currentTab = _currentTab + 1;
					else if (ScrollRect.velocity.x > 0 || ScrollRect.velocity.y < 0)
						currentTab = _currentTab - 1;

					//clamp on -1 and +1 of drag start page
					currentTab = Mathf.Clamp(currentTab, _dragStartPage - 1, _dragStartPage + 1);
					//clamp between 0 and the cell count
					currentTab = Mathf.Clamp(currentTab, 0, _cellPositionCache.Count - 1);
				}
			}

			// At the ends (0 or 1) no snap is started, so the ScrollRect's own elastic bounce
			// handles the overscroll.
			if (NormalizedPosition > 0 && NormalizedPosition < 1)
			{
				_lerpTarget = _cellPositionCache[currentTab];
				_shouldLerp = true;
			}

			_dragging = false;
		}

		#endregion
	}
}
