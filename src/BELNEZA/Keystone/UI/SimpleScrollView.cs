/*
 * Builds a one-axis list inside a Unity ScrollRect from cells described by an
 * ISimpleScrollViewDelegate. Layout runs first, either from Update when the view is dirty or from
 * the Sort coroutine: it asks the delegate for each cell's size, records each cell's top-left
 * position and sizes the content. Cells are then taken from a pool keyed by prefab path,
 * positioned and handed back to the delegate to fill. Scroll requests wait for layout, then move
 * the content at once, by animating anchoredPosition, or by easing the normalized position inside
 * Update. A direction helper chosen in Awake hides whether the scroll axis is x or y.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace BELNEZA.Keystone.UI
{
	/// <summary>
	/// Expects a ScrollRect and a RectTransform on the same GameObject.
	/// </summary>
	public class SimpleScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Chosen once in Awake from Direction, so changing Direction later does not switch axis
		/// handling.
		/// </summary>
		private ScrollViewDirectionHelper _directionHelper;

		#region Enums

		public enum ScrollDirection
		{
			Horizontal,
			Vertical 
		};

		#endregion
		#region Interfaces

		/// <summary>
		/// CellCount is read on every layout and scroll request. GetCellPath is both the prefab
		/// path to load and the pool key for reuse. A GetCellSize of Vector2.zero asks the view to
		/// measure the prefab instead.
		/// </summary>
		public interface ISimpleScrollViewDelegate
		{
			int CellCount();
			string GetCellPath(int index);
			void SetCell(int index, ScrollViewCell cell);
			Vector2 GetCellSize(int index);
		}

		#endregion
		#region Serialized fields

		/// <summary>
		/// When set, each cell's RectTransform is resized to its laid-out size, and prefabs with an
		/// AspectRatioFitter start from the view's inner width or height.
		/// </summary>
		public bool ForceFitCells = true;
		/// <summary>
		/// Rate factor for both easing paths: the normalized-position ease in Update and the
		/// animated move in ScrollToPositionInternal.
		/// </summary>
		public float SnapSpeed = 10.0f;
		public float InertiaCutoff = 800.0f;
		/// <summary>
		/// Read as left, top, right, bottom: x and y give the leading gap and the cross-axis inset,
		/// z and w the trailing gap.
		/// </summary>
		public Vector4 Padding;
		/// <summary>
		/// Gap added after each cell along the scroll axis; the last cell's gap is removed from the
		/// content size.
		/// </summary>
		public Vector2 CellMargins;
		public ScrollDirection Direction;
		#endregion 
		#region Private fields

		private ISimpleScrollViewDelegate _delegate = null;
		private readonly ScrollViewCellPool _cellPool = new ScrollViewCellPool();

		private ScrollRect _scrollRect;
		private RectTransform _rectTransform;

		/// <summary>
		/// Cells currently shown, by index; DeactivateCell moves them back to the pool.
		/// </summary>
		private readonly Dictionary<int, ScrollViewCell> _visibleCells = new Dictionary<int, ScrollViewCell>();
		/// <summary>
		/// Top-left anchoredPosition of each cell, filled by SetUpScrollView; UpdateCells and
		/// ScrollToIndex read it, so layout must run first.
		/// </summary>
		private readonly Dictionary<int, Vector2> _cellPosByIndex = new Dictionary<int, Vector2>();

		private bool _errorLogged;
		/// <summary>
		/// Set by SetDirty; Update or SortRoutine lays out again and clears it. Scroll coroutines
		/// wait while it is set.
		/// </summary>
		private bool _needsLayout = true;

		private Vector2 _newCellRange;
		private Vector2 _totalBorders;

		/// <summary>
		/// Content position seen in the last Update, so frames where nothing moved return early.
		/// </summary>
		private Vector2 _lastPosition;

		private int _offset = 5;

		/// <summary>
		/// Set to -1 by SetDirty; UpdateCells sets them to 0 and count-1.
		/// </summary>
		private int _firstVisibleIndex = -1;
		private int _lastVisibleIndex = -1;

		/// <summary>
		/// While set, Update eases the normalized position toward _lerpTarget, a 0..1 value already
		/// adjusted by the direction helper.
		/// </summary>
		private bool _shouldLerp;
		private float _lerpTarget;

		/// <summary>
		/// Set once cells are placed; cleared when Update lays out again.
		/// </summary>
		private bool _setup;

		#endregion
		#region Public Fields and Properties

		/// <summary>
		/// Raised with true when a drag starts and false when it ends.
		/// </summary>
		public Action<bool> IsDragging;

		public ISimpleScrollViewDelegate Delegate
		{
			get { return _delegate; }
			set { _delegate = value; }
		}

		/// <summary>
		/// False from SetDirty until both layout and cell placement have run.
		/// </summary>
		public bool Ready 
		{
			get { return !_needsLayout && _setup; }
		}

		#endregion
		
		#region Private methods

		/// <summary>
		/// Padding is read here, so later changes to it do not alter _totalBorders.
		/// </summary>
		private void Awake()
		{
			_scrollRect = GetComponent<ScrollRect>();
			_rectTransform = GetComponent<RectTransform>();

			// Example: Padding (10, 20, 10, 30) gives borders of (20, 50).
			_totalBorders = new Vector2(Padding[0] + Padding[2], Padding[1] + Padding[3]);

			if (_directionHelper == null)
			{
				if (Direction == ScrollDirection.Horizontal)
				{
					_directionHelper = new HorizontalScrollViewHelper(this);
				}
				else
				{
					_directionHelper = new VerticalScrollViewHelper(this);
				}
			}
		}

		/// <summary>
		/// Walks every cell once, accumulating an axis offset that starts at the leading padding.
		/// Each cell's position is the offset so far with y negated, since the content's pivot is
		/// its top-left and downward is negative y; the cross coordinate is the left or top
		/// padding. Example, vertical, top padding 10, margins 5, heights 100 and 50: cells sit at
		/// y -10 and -115, and the content is 10+100+5+50 plus bottom padding tall.
		/// </summary>
		private void SetUpScrollView()
		{
			int cellCount = _delegate.CellCount();
			Vector2 viewRect = _rectTransform.rect.size;

			var contentPos = Vector2.zero;
			contentPos = _directionHelper.AddCoordinate(contentPos, new Vector2(Padding.x, Padding.y));

			var minCellSize = viewRect;

			if (cellCount > 0)
			{
				var cellSize = Vector2.one;
				_newCellRange = Vector2.zero;
				_cellPosByIndex.Clear();

				for (int i = 0; i < cellCount; i++)
				{

					cellSize = GetCellSize(i);

					if (!_cellPosByIndex.ContainsKey(i))
					{
						var tempPos = new Vector2(contentPos.x, -contentPos.y);
						tempPos = _directionHelper.SetOffCoordinate(tempPos, new Vector2(Padding.x, Padding.y));
						_cellPosByIndex.Add(i, tempPos);
					}

					contentPos = _directionHelper.AddCoordinate(contentPos, (cellSize + CellMargins));
					if (cellSize.x > _newCellRange.x)
						_newCellRange.x = cellSize.x + CellMargins.x;
					if (cellSize.y > _newCellRange.y)
						_newCellRange.y = cellSize.y + CellMargins.y;

					if (cellSize.x < minCellSize.x)
						minCellSize.x = cellSize.x + CellMargins.x;
					if (cellSize.y < minCellSize.y)
						minCellSize.y = cellSize.y + CellMargins.y;
				}

				// Removes the gap added after the last cell so only gaps between cells count.
				contentPos = _directionHelper.AddCoordinate(contentPos, -CellMargins);
			}

			contentPos = _directionHelper.AddCoordinate(contentPos, new Vector2(Padding.z, Padding.w));

			// Content is never smaller than the view; on the cross axis the offset is still zero,
			// so it takes the view's size there.
			if (contentPos.x < viewRect.x)
				contentPos.x = viewRect.x;
			if (contentPos.y < viewRect.y)
				contentPos.y = viewRect.y;

			_newCellRange = contentPos + viewRect;
			_offset = Mathf.CeilToInt(_directionHelper.GetCoordinate(viewRect) / _directionHelper.GetCoordinate(minCellSize));

			// Top-left pivot and anchors with a zero anchoredPosition put the content start at the
			// view's top-left corner, matching the cell coordinates recorded above.
			AlignTransformTopLeft(_scrollRect.content);

			_scrollRect.content.pivot = new Vector2(0,1);
			_scrollRect.content.anchoredPosition = new Vector3(0,0,0);

			_scrollRect.content.sizeDelta = contentPos;

			// Only the layout axis can be dragged.
			_scrollRect.horizontal = Direction == ScrollDirection.Horizontal;
			_scrollRect.vertical = Direction == ScrollDirection.Vertical;
		}

		/// <summary>
		/// Rebuilds the list from scratch and sets the content's axis coordinate to vertical as
		/// given, with no sign change. With wait set, the work starts at the end of the current
		/// frame.
		/// </summary>
		public void Sort(float vertical = 0.0f, bool wait = false)
		{
			StartCoroutine(SortRoutine(vertical, wait));
		}

		public void SetAnchoredPosition(float vertical)
		{
			var anchoredPosition = _scrollRect.content.anchoredPosition;

			anchoredPosition = _directionHelper.SetCoordinate(anchoredPosition, vertical);

			_scrollRect.content.anchoredPosition = anchoredPosition;
		}

		/// <summary>
		/// Clears cells, lays out and positions the content, waits one frame before placing cells,
		/// then fires onValueChanged so listeners see the new position. Clearing _needsLayout here
		/// keeps Update from laying out a second time.
		/// </summary>
		private IEnumerator SortRoutine(float vertical, bool wait)
		{
		    if (wait)
		    {
				yield return new WaitForEndOfFrame();
		    }
		    SetDirty();
		    SetUpScrollView();
		    _needsLayout = false;

		    SetAnchoredPosition(vertical);

		    yield return null;

		    var viewSize = _rectTransform.rect.size;
		    var contentStartPosition = GetCoordinateAbs(_scrollRect.content.anchoredPosition);
		    var contentEndPosition = contentStartPosition + GetCoordinateAbs(viewSize);
		    UpdateCells(contentStartPosition, contentEndPosition);

		    _setup = true;
		    _scrollRect.onValueChanged.Invoke(_scrollRect.normalizedPosition);

		    yield return null;
		}

		/// <summary>
		/// Returns every visible cell to the pool; the keys are copied first because DeactivateCell
		/// removes entries from _visibleCells, which cannot change while it is being enumerated.
		/// </summary>
		public void SetDirty()
		{
			_needsLayout = true;
			var tempVisibleCells = new List<int>();
			foreach (var visibleCell in _visibleCells.Keys)
				tempVisibleCells.Add(visibleCell);
			foreach (var tempVisibleCell in tempVisibleCells)
				DeactivateCell(tempVisibleCell);

			_firstVisibleIndex = -1;
			_lastVisibleIndex = -1;
		}

		/// <summary>
		/// Order per frame: ease any pending snap, lay out if dirty, skip the rest when the content
		/// has not moved, place cells once after each layout, then record the position. Nothing
		/// runs while no delegate is set.
		/// </summary>
		private void Update ()
		{
			if (_delegate == null)
			{
				if (!_errorLogged)
				{
					_errorLogged = true;
				}
				return;
			}

			_errorLogged = false;

			if (_shouldLerp)
			{
				// SnapSpeed 10 at 60 frames per second gives a Lerp factor of about 0.17, so each
				// frame closes about a sixth of the remaining gap.
				_lerpTarget = Mathf.Clamp(_lerpTarget, 0, 1);
				_directionHelper.SetNormalizedPosition(Mathf.Lerp(_directionHelper.GetNormalizedPosition(), _lerpTarget, SnapSpeed * Time.deltaTime));

				if (Mathf.Abs(_directionHelper.GetNormalizedPosition() - _lerpTarget) < 0.001f)
				{
					// Re-enables the ScrollRect that ScrollToIndexInternal disabled before the
					// ease.
					_shouldLerp = false;
					_scrollRect.enabled = true;
				}
			}

			if (_needsLayout)
			{
				// Forces cell placement below after the new layout.
				_setup = false;
				SetUpScrollView();
				_needsLayout = false;
			}
			else
			{
				var currPos = _scrollRect.content.anchoredPosition;
				if (currPos == _lastPosition)
					return;
			}

			if (!_setup)
			{
				var viewSize = _rectTransform.rect.size;
				var contentStartPosition = GetCoordinateAbs(_scrollRect.content.anchoredPosition);
				var contentEndPosition = contentStartPosition + GetCoordinateAbs(viewSize);
				UpdateCells(contentStartPosition, contentEndPosition);
				_setup = true;

				// A UI_ScrollRectOcclusion on the same object is initialised only after cells
				// exist.
				var occlusion = gameObject.GetComponent<UI_ScrollRectOcclusion>();
				if (occlusion != null)
				{
					occlusion.Init();
				}
			}

			_lastPosition = _scrollRect.content.anchoredPosition;
		}

		/// <summary>
		/// Places a cell for every index from 0 to count-1. Each comes from the pool or a new
		/// instance, moves to its laid-out position with local z reset to 0, is activated on first
		/// entry into _visibleCells, and is always passed to SetCell. _cellPosByIndex must hold
		/// every index, so layout must have run with the same CellCount.
		/// </summary>
		private void UpdateCells(float contentStartPosition, float contentEndPosition)
		{
			var cellCount = _delegate.CellCount();
			if (cellCount <= 0)
				return;

			int firstVisibleIndex = 0;
			int lastVisibleIndex = cellCount - 1;

			var size = Vector2.one;

			for (int i = firstVisibleIndex; i <= lastVisibleIndex; i++)
			{
				var cellReuseName = _delegate.GetCellPath(i);
				size = GetCellSize(i);
				ScrollViewCell cell;

				if (i < firstVisibleIndex)
					cell = GetCell(cellReuseName, size, true);
				else cell = GetCell(cellReuseName, size);

				var cellPos = _cellPosByIndex[i];
				cell.RectTransform.anchoredPosition = cellPos;
				var localPos = cell.transform.localPosition;
				localPos.z = 0.0f;
				cell.transform.localPosition = localPos;

				if (!_visibleCells.ContainsKey(i))
				{
					_visibleCells.Add(i, cell);
					cell.gameObject.SetActive(true);
				}
	
				_delegate.SetCell(i, cell);
			}

			_firstVisibleIndex = firstVisibleIndex;
			_lastVisibleIndex = lastVisibleIndex;
		}

		/// <summary>
		/// Out-of-range indexes yield Vector2.zero. Otherwise the delegate's size is used, and only
		/// a zero size leads to loading the prefab by path and measuring it.
		/// </summary>
		private Vector2 GetCellSize(int pos)
		{
			var size = Vector2.zero;

			if (pos < 0 || pos >= _delegate.CellCount())
				return size;

			var cellReuseName = _delegate.GetCellPath(pos);
			size = _delegate.GetCellSize(pos);

			// auto calculate cell size
			if (size == Vector2.zero)
			{
				GameObject cellPrefab = Hail.UI.UIPrefabsManager.Load(cellReuseName, false, false, false, false);
				size = CalculateCellSize(cellPrefab);
			}
			return size;
		}

		/// <summary>
		/// Without an AspectRatioFitter the prefab's sizeDelta is used as is. With one, the
		/// starting size is either the view's inner cross-axis size (ForceFitCells) or the prefab's
		/// sizeDelta, and the other dimension comes from the ratio.
		/// </summary>
		private Vector2 CalculateCellSize(GameObject cellPrefab)
		{
			Vector2 size = Vector2.zero;

			var fitter = cellPrefab.GetComponent<AspectRatioFitter>();
			var rect = cellPrefab.GetComponent<RectTransform>();

			if (fitter != null)
			{
				var ratio = fitter.aspectRatio;

				if (ForceFitCells)
				{
					// A vertical view 400 wide with left and right padding 20 yields width 360; a
					// horizontal view gets its inner height instead. The y value is negated here
					// because the horizontal helper negates it again.
					var viewSize = _rectTransform.rect.size;
					var tempY = new Vector2(viewSize.x - _totalBorders.x, - (viewSize.y - _totalBorders.y));
					size = _directionHelper.SetOffCoordinate(size, tempY);
				}
				else size = rect.sizeDelta;

				// FitInParent, and HeightControlsWidth in a horizontal view, derive width from height.
				// Other modes derive height from width. For example, a width of 300 with a ratio of
				// 1.5 gives a height of 200.
				if (fitter.aspectMode == AspectRatioFitter.AspectMode.FitInParent
					|| (Direction == ScrollDirection.Horizontal && fitter.aspectMode == AspectRatioFitter.AspectMode.HeightControlsWidth))
				{
					size.x = size.y * ratio;
				}
				else size.y = size.x / ratio;
			}
			else
			{
				size = rect.sizeDelta;
			}
			return size;
		}

		/// <summary>
		/// Reuses a pooled cell for the path or loads a new instance under the content. New cells
		/// get a ScrollViewCell if missing, store the path as ReuseId so DeactivateCell returns
		/// them to the same pool bucket, and get top-left anchoring so laid-out positions apply.
		/// isFirstGroup puts the cell last in sibling order, otherwise first.
		/// </summary>
		private ScrollViewCell GetCell(string cellPath, Vector2 cellSize, bool isFirstGroup = false)
		{
			var cell = _cellPool.GetCell(cellPath);

			if (cell == null)
			{
				var cellGameObject = Hail.UI.UIPrefabsManager.Load(cellPath, false, true, false, false);
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position.
				cellGameObject.transform.SetParent(_scrollRect.content, false);

				cell = cellGameObject.GetComponent<ScrollViewCell>();
				if (cell == null)
					cell = cellGameObject.AddComponent<ScrollViewCell>();
				if (cell != null)
				{
					cell.ReuseId = cellPath;

					var rect = cell.GetComponent<RectTransform>();
					AlignTransformTopLeft(rect);
					if (ForceFitCells)
						rect.sizeDelta = cellSize;
				}
			}
			else if (ForceFitCells)
			{
				cell.RectTransform.sizeDelta = cellSize;
			}

			if (isFirstGroup)
				cell.transform.SetAsLastSibling();
			else
				cell.transform.SetAsFirstSibling();


			return cell;
		}

		// Deactivate cell and put it in pool
		private void DeactivateCell(int cellIndex)
		{
			// Does nothing for an index that is not visible.
			if (_visibleCells.ContainsKey(cellIndex))
			{
				var cell = _visibleCells[cellIndex];
				_visibleCells.Remove(cellIndex);
				
				_cellPool.ReleaseCell(cell.ReuseId, cell);
				cell.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns the laid-out top-left position, or (-100, -100) for an index with no recorded
		/// position, such as before layout.
		/// </summary>
		public Vector2 GetCellPosition(int index)
		{
			if (_cellPosByIndex.ContainsKey(index))
				return _cellPosByIndex[index];

			return new Vector2(-100, -100);
		}

		/// <summary>
		/// Compares absolute axis coordinates, so the content offset and the range are treated as
		/// distances from the start. True only when the whole range fits; with offset 200 and view
		/// 500 the window is 200..700, and a range 650..720 is not visible.
		/// </summary>
		public bool IsRangeVisible(Vector2 start, Vector2 end)
		{
			var contentStartPosition = GetCoordinateAbs(_scrollRect.content.anchoredPosition);
			var contentEndPosition = contentStartPosition + GetCoordinateAbs(_rectTransform.rect.size);

			var rangeStart = GetCoordinateAbs(start);
			var rangeEnd = GetCoordinateAbs(end);

			if (rangeStart >= contentStartPosition && rangeEnd <= contentEndPosition)
				return true;
			return false; 
		}

		/// <summary>
		/// Centering is turned off for the first and last index and for out-of-range ones, so those
		/// align to their edge.
		/// </summary>
		public void ScrollToIndex(int index, bool immediate = false, bool center = true, Action onComplete = null)
		{
			if (index <= 0 || index >= _delegate.CellCount() - 1)
				center = false;

			StartCoroutine(ScrollToIndexInternal(index, immediate, center, onComplete));
		}

		private IEnumerator ScrollToIndexInternal(int index, bool immediate, bool center, Action onComplete)
		{
			while (_needsLayout)
				yield return null;

			var cellCount = _delegate.CellCount();
			if (index < 0 || index >= cellCount)
				yield break;

			// With center, a cell at 1000 that is 200 long in a 600 view gives 1000 + 100 - 300 =
			// 800.
			var position = GetCoordinateAbs(_cellPosByIndex[index]);
			if (center)
			{
				position += GetCoordinateAbs(GetCellSize(index)) * 0.5f - GetCoordinateAbs(_rectTransform.rect.size) * 0.5f;
			}

			// This turns a pixel offset into a 0..1 fraction of the scrollable length. The vertical
			// helper inverts it because 1 is the top.
			var scrollLength = GetCoordinateAbs(_scrollRect.content.sizeDelta) - GetCoordinateAbs(_rectTransform.rect.size);
			// With content 3000 and view 600 the length is 2400, so 800 becomes 0.333, or 0.667 on
			// a vertical view. When nothing can scroll the fraction is 0.
			_lerpTarget = _directionHelper.CalculateScrollTarget(scrollLength > 0 ? position / scrollLength : 0);

			if (immediate)
			{
				// The last item goes straight to the far end instead of using the computed
				// target.
				if (index == cellCount -1)
				{
					_directionHelper.SetNormalizedPosition(_directionHelper.CalculateScrollTarget(1));
				}
				else
					_directionHelper.SetNormalizedPosition(_lerpTarget);
			}
			else if (scrollLength > 0)
			{
				_shouldLerp = true;
			}

			// Stopping inertia and disabling the ScrollRect keeps it from moving the content while
			// Update eases; Update re-enables it when the target is reached.
			if (_shouldLerp)
			{
				_scrollRect.StopMovement();
				_scrollRect.enabled = false;
			}

			// onComplete runs only after Update clears _shouldLerp.
			while (_shouldLerp)
				yield return null;

			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// Moves just enough to bring the range into view plus one CellMargins gap, chosen by
		/// whichever end lies outside. Example: window 200..700, range 650..760, margin 10: the
		/// move is 60 and the target 270.
		/// </summary>
		public void ScrollToRange(Vector2 startPos, Vector2 endPos, bool immediate, Action onComplete = null)
		{
			var rangeStart = GetCoordinate(startPos);
			var rangeEnd = GetCoordinate(endPos);
			var contentStartPosition = GetCoordinateAbs(_scrollRect.content.anchoredPosition);
			var contentEndPosition = contentStartPosition + GetCoordinateAbs(_rectTransform.rect.size);

			var moveOffset = 0.0f;
			var targetPos = 0.0f;

			if (rangeStart < contentStartPosition)
			{
				moveOffset = contentStartPosition - rangeStart;
				targetPos = contentStartPosition - moveOffset - GetCoordinate(CellMargins);
			}
			else if (rangeEnd > contentEndPosition)
			{
				moveOffset =  rangeEnd - contentEndPosition;
				targetPos = contentStartPosition + moveOffset + GetCoordinate(CellMargins);
			}

			// The coroutine clamps again, to the content size minus the view size.
			targetPos = Mathf.Clamp(targetPos, 0, GetCoordinateAbs(_scrollRect.content.sizeDelta));
			StartCoroutine(ScrollToPositionInternal(targetPos, immediate, onComplete));
		}

		public void ScrollToPosition(float pos, bool immediate, Action onComplete = null)
		{
			StartCoroutine(ScrollToPositionInternal(pos, immediate, onComplete));
		}

		/// <summary>
		/// Waits for layout, then clamps the target to 0..(content minus view). Horizontal targets
		/// are negated because scrolling right moves the content to negative x.
		/// </summary>
		private IEnumerator ScrollToPositionInternal(float targetPos, bool immediate, Action onComplete)
		{
			while (_needsLayout)
				yield return null;

			var contentStartPosition = GetCoordinateAbs(_scrollRect.content.anchoredPosition);

			var maxTargetPos = GetCoordinateAbs(_scrollRect.content.sizeDelta) - GetCoordinateAbs(_rectTransform.rect.size);
			targetPos = Mathf.Clamp(targetPos, 0, maxTargetPos);

			if (immediate)
			{
				var anchoredPosition = _scrollRect.content.anchoredPosition;
				anchoredPosition = _directionHelper.SetCoordinate(anchoredPosition, Direction == ScrollDirection.Horizontal ? -targetPos : targetPos);
				_scrollRect.content.anchoredPosition = anchoredPosition;
				// Notifies listeners of the jump right away.
				_scrollRect.onValueChanged.Invoke(_scrollRect.normalizedPosition);
			}
			else
			{
				// t grows by SnapSpeed times frame time and Lerp clamps t to 1, so at SnapSpeed 10
				// and 60 frames per second the content reaches the target in about six frames.
				var duration = 1.0f;
				var t = 0.0f;
				// Loops until within 0.001 of the target; onValueChanged is raised after each
				// frame's move.
				while (Mathf.Abs(targetPos - GetCoordinateAbs(_scrollRect.content.anchoredPosition)) > 0.001f)
				{
					t += SnapSpeed * Time.deltaTime;
					var pos = Mathf.Lerp(contentStartPosition, targetPos, t / duration);

					var anchoredPos = _scrollRect.content.anchoredPosition;
					anchoredPos = _directionHelper.SetCoordinate(anchoredPos, Direction == ScrollDirection.Horizontal ? -pos : pos);

					_scrollRect.content.anchoredPosition = anchoredPos;

					yield return null;

					_scrollRect.onValueChanged.Invoke(_scrollRect.normalizedPosition);
					continue;
				}
			}

			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// When a ScrollToIndex ease finishes, Update sets enabled back to true regardless of this
		/// call.
		/// </summary>
		public void ToggleScrolling(bool enabled)
		{
			_scrollRect.enabled = enabled;
		}

		#endregion
		#region Private helpers

		/// <summary>
		/// With pivot and both anchors at the parent's top-left, anchoredPosition measures from
		/// that corner and sizeDelta equals the size.
		/// </summary>
		private void AlignTransformTopLeft(RectTransform rectTransform) 
		{
			rectTransform.pivot = new Vector2(0, 1);
			rectTransform.anchorMin = new Vector2(0, 1);
			rectTransform.anchorMax = new Vector2(0, 1);  
		}

		private float GetCoordinate(Vector2 vector2) 
		{
			return _directionHelper.GetCoordinate(vector2);
		}

		/// <summary>
		/// The absolute value lets vertical cell positions (negative y) and horizontal content
		/// offsets (negative x) be compared as positive distances.
		/// </summary>
		private float GetCoordinateAbs(Vector2 vector2) 
		{
			return Mathf.Abs(_directionHelper.GetCoordinate(vector2));
		}

		/// <summary>
		/// Calls Destroy on the pool and drops the delegate, after which Update returns early.
		/// </summary>
		private void OnDestroy() 
		{
			if (_cellPool!= null) 
			{
				_cellPool.Destroy();
			}
			Delegate = null;
		}

		#endregion

		/// <summary>
		/// Only reports drag state; the ScrollRect on the same object moves the content.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (IsDragging != null)
			{
				IsDragging(true);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (IsDragging != null)
			{
				IsDragging(false);
			}
		}

		/// <summary>
		/// Maps axis-neutral operations onto x or y. GetCoordinate, SetCoordinate and AddCoordinate
		/// act on the scroll axis, SetOffCoordinate sets the cross axis, and CalculateScrollTarget
		/// turns a 0..1 fraction from the start into the ScrollRect's normalized value.
		/// </summary>
		public abstract class ScrollViewDirectionHelper
		{
			protected SimpleScrollView _scrollView;

			public abstract float GetCoordinate(Vector2 vector2);
			public abstract Vector2 SetCoordinate(Vector2 vector2, float value);
			public abstract Vector2 SetOffCoordinate(Vector2 vectorValue, Vector2 value);
			public abstract Vector2 AddCoordinate(Vector2 vectorValue, Vector2 valueToAdd);
			public abstract float GetNormalizedPosition();
			public abstract void SetNormalizedPosition(float normalizedPosition);
			public abstract float CalculateScrollTarget(float scrollTarget);
		}

		public class VerticalScrollViewHelper : ScrollViewDirectionHelper
		{
			public VerticalScrollViewHelper(SimpleScrollView scrollView)
			{
				_scrollView = scrollView;
			}

			public override float GetCoordinate(Vector2 vector2)
			{
				return vector2.y;
			}

			public override Vector2 SetCoordinate(Vector2 vector2, float value)
			{
				vector2.y = value;
				return vector2;
			}

			/// <summary>
			/// Copies the cross value unchanged, since x grows to the right.
			/// </summary>
			public override Vector2 SetOffCoordinate(Vector2 vectorValue, Vector2 value)
			{
				vectorValue.x = value.x;
				return vectorValue;
			}

			public override Vector2 AddCoordinate(Vector2 vectorValue, Vector2 valueToAdd)
			{
				vectorValue.y += valueToAdd.y;
				return vectorValue;
			}

			public override float GetNormalizedPosition()
			{
				return _scrollView._scrollRect.verticalNormalizedPosition;
			}

			public override void SetNormalizedPosition(float normalizedPosition)
			{
				_scrollView._scrollRect.verticalNormalizedPosition = normalizedPosition;
			}

			/// <summary>
			/// verticalNormalizedPosition is 1 at the top, so a fraction of 0.25 from the top
			/// becomes 0.75.
			/// </summary>
			public override float CalculateScrollTarget(float scrollTarget)
			{
				return Mathf.Clamp(1 - (scrollTarget), 0, 1);
			}
		}

		public class HorizontalScrollViewHelper : ScrollViewDirectionHelper
		{
			public HorizontalScrollViewHelper(SimpleScrollView scrollView)
			{
				_scrollView = scrollView;
			}

			public override float GetCoordinate(Vector2 vector2)
			{
				return vector2.x;
			}

			public override Vector2 SetCoordinate(Vector2 vector2, float value)
			{
				vector2.x = value;
				return vector2;
			}

			/// <summary>
			/// Negates y so a positive top padding places cells below the top edge.
			/// </summary>
			public override Vector2 SetOffCoordinate(Vector2 vectorValue, Vector2 value)
			{
				vectorValue.y = -value.y;
				return vectorValue;
			}

			public override Vector2 AddCoordinate(Vector2 vectorValue, Vector2 valueToAdd)
			{
				vectorValue.x += valueToAdd.x;
				return vectorValue;
			}

			public override float GetNormalizedPosition()
			{
				return _scrollView._scrollRect.horizontalNormalizedPosition;
			}

			public override void SetNormalizedPosition(float normalizedPosition)
			{
				_scrollView._scrollRect.horizontalNormalizedPosition = normalizedPosition;
			}

			/// <summary>
			/// horizontalNormalizedPosition is 0 at the left, so the fraction is only clamped.
			/// </summary>
			public override float CalculateScrollTarget(float scrollTarget)
			{
				return Mathf.Clamp(scrollTarget, 0, 1);
			}
		}
	}
}
