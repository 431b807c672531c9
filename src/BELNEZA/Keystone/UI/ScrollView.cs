/*
 * Lays out a scrolling list of prefab cells from an IScrollViewDelegate inside a ScrollRect,
 * creating only the cells that overlap the viewport and returning the others to a
 * ScrollViewCellPool. Each frame Update eases toward any pending scroll target. After creation or
 * SetDirty it runs SetUpScrollView once to size the content. When the content has moved, it passes
 * the visible window to UpdateCells, or in paged mode to UpdatePagedCells, which uses positions
 * precomputed by SetUpPaging. Cells are arranged in groups of LineCount across the scroll axis,
 * and the drag callbacks, ScrollToPage and ScrollToIndex set targets that Update reaches by
 * lerping the normalized position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Hail.UI;

namespace BELNEZA.Keystone.UI
{
    /// <summary>
    /// A cell-reusing CollectionView that can scroll in either horizontal or vertical direction.
    /// </summary>
	public class ScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
		/// <summary>
		/// Padding.x and Padding.y offset cells from the content's left and top edges; all four
		/// components lengthen the content, and with ForceFitCells the cross-axis pair also reduces
		/// the space that cells are fitted into.
		/// </summary>
		public Vector4 Padding;
		public Vector2 CellMargins;
		public ScrollDirection Direction;

        /// <summary>
        /// When true, GetCellSize scales cells to fill the view across the scroll axis, and GetCell
        /// gives newly created cells that size.
        /// </summary>
        public bool ForceFitCells = true;
        /// <summary>
        /// When true, SetUpScrollView overrides PagedScrollView: paging is turned on with every
        /// group on one page if all groups fit in the view, and turned off otherwise.
        /// </summary>
        public bool CenterCells = true;
		public bool PagedScrollView;
        /// <summary>
        /// Cells per group across the scroll axis, which are rows when scrolling horizontally and
        /// columns when scrolling vertically; it must be at least 1 for the layout to complete.
        /// </summary>
        public int LineCount = 1;
        
        public enum ScrollDirection
        {
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// Set values to this delegate.
        /// </summary>
        public IScrollViewDelegate Delegate { get; set; }
		public int PageCount { get; private set; }
		public int CurrentPage { get; private set; }

		public Action<bool> IsDragging;

		private ScrollRect _scrollRect;
		/// <summary>
		/// Content position at the end of the last update; a frame in which it is unchanged skips
		/// the cell work.
		/// </summary>
		private Vector2 _lastPosition;
        /// <summary>
        /// Set on creation and by SetDirty; Update then rebuilds the content layout once and clears
        /// the flag.
        /// </summary>
        private bool _needsLayout = true;
		private RectTransform _rectTransform;
		private bool _errorLogged;
        /// <summary>
        /// Cells currently placed, keyed by delegate index.
        /// </summary>
        private Dictionary<int, ScrollViewCell> _visibleCells = new Dictionary<int, ScrollViewCell>();
        /// <summary>
        /// Index range created by the last UpdateCells call; -1 for both means there is no range,
        /// so the next call creates every cell in view.
        /// </summary>
        private int _firstVisibleIndex = -1;
        private int _lastVisibleIndex = -1;
		/// <summary>
		/// Space before the first group of each page that centres its GroupsPerPage groups in the
		/// view, truncated to whole units.
		/// </summary>
		private int _pageMargin;
		/// <summary>
		/// Top-left anchored position of each cell in paged mode, indexed like the delegate's cells
		/// and rebuilt on every layout.
		/// </summary>
		private List<Vector2> _pagedCellPositions;
        private ScrollViewCellPool _cellPool = new ScrollViewCellPool();
		/// <summary>
		/// While this is set, Update eases the horizontal normalized position toward _hTarget; the
		/// vertical pair below works the same way.
		/// </summary>
		private bool _shouldLerpH;
		private float _hTarget;
		private bool _shouldLerpV;
		private float _vTarget;
        /// <summary>
        /// Cached cell size; zero means it has not been measured yet.
        /// </summary>
        private Vector2 _cellSize = Vector2.zero;
		/// <summary>
		/// Normalized scroll position at the start of each page, with one entry per page.
		/// </summary>
		private float[] _pagePoints;
		/// <summary>
		/// Page nearest the scroll position when the current drag began; OnEndDrag compares against
		/// it to detect a flick.
		/// </summary>
		private int _closestPage;

		/// <summary>
		/// Groups shown on one page when paging; GetCellSize also uses it to limit cell width.
		/// </summary>
		public int GroupsPerPage = 1;
		/// <summary>
		/// Rate of the snap lerp: each frame covers SnapSpeed * deltaTime of the remaining
		/// distance, which is about a sixth at 10 and 60 frames per second.
		/// </summary>
		public float SnapSpeed = 10.0f;
		/// <summary>
		/// Release speed, in ScrollRect velocity units, above which a drag that stays near its
		/// start page still moves one page.
		/// </summary>
		public float InertiaCutoff = 800;
		/// <summary>
		/// True between drags, so OnDrag records the start page only on the first drag event of a
		/// gesture.
		/// </summary>
		private bool _dragEnded = true;

		private void Awake()
		{
			// The GameObject must carry a ScrollRect, because every layout and scroll step goes
			// through it.
			_scrollRect = GetComponent<ScrollRect>();
			_rectTransform = GetComponent<RectTransform>();
		}

		private void Update()
		{
			// Without a delegate there is no cell count or prefab path, so nothing is laid out or
			// updated.
			if (Delegate == null)
			{
				if (!_errorLogged)
				{
					_errorLogged = true;
				}
				return;
			}
			_errorLogged = false;

			// Horizontal snapping takes precedence; a vertical target is processed only when no
			// horizontal target is pending.
			if (_shouldLerpH)
			{
				// The target is clamped into the ScrollRect's normalized range before easing.
				if (_hTarget < 0)
					_hTarget = 0;
				else if (_hTarget > 1.0f)
					_hTarget = 1.0f;

				_scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _hTarget, SnapSpeed * Time.deltaTime);
				// Within 0.001 the snap counts as finished, and the ScrollRect, which
				// ScrollToIndex may have disabled, is turned back on.
				if (Mathf.Abs(_scrollRect.horizontalNormalizedPosition - _hTarget) < 0.001f)
				{
					_shouldLerpH = false;
					_scrollRect.enabled = true;
				}
			}

			else if (_shouldLerpV)
			{
				if (_vTarget < 0)
					_vTarget = 0;
				else if (_vTarget > 1.0f)
					_vTarget = 1.0f;

				_scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollRect.verticalNormalizedPosition, _vTarget, SnapSpeed * Time.deltaTime);
				if (Mathf.Abs(_scrollRect.verticalNormalizedPosition - _vTarget) < 0.001f)
				{
					_shouldLerpV = false;
					_scrollRect.enabled = true;
				}
			}
			
			// CurrentPage follows the nearest page point every frame, including during a drag;
			// before the first paged layout _pagePoints is null and the page is left as it is.
			if (PagedScrollView && _pagePoints != null)
			{
				if (Direction == ScrollDirection.Horizontal)
					CurrentPage = GetClosestPage(_scrollRect.horizontalNormalizedPosition);
				else
					CurrentPage = GetClosestPage(_scrollRect.verticalNormalizedPosition);
			}

            if (_needsLayout)
            {
                // Layout runs here rather than in SetDirty, so it uses the delegate and view size
                // of the frame it runs in, and it scrolls the content back to its start.
                SetUpScrollView();

				if (PagedScrollView)
				{
					if (PageCount > 1)
					{
						_pagePoints = new float[PageCount];
						// Page points spread evenly over the normalized range; with 3 pages the
						// spacing is 0.5, giving 0, 0.5 and 1 (reversed when vertical, where 1 is the top).
						float spacing = 1.0f/(PageCount-1);
						for (int i = 0; i < PageCount; i++)
						{
							_pagePoints[i] = Direction == ScrollDirection.Vertical ? 1.0f - i*spacing : i*spacing;
						}
					}
					else
					{
						_pagePoints = new float[1];
						_pagePoints[0] = 0;												
					}
				}
				
                _needsLayout = false;
            }
            else
            {
                // When nothing has moved and no layout ran, the placed cells are already correct,
                // so the frame ends here.
                var pos = _scrollRect.content.anchoredPosition;
                if (pos == _lastPosition)
                    return;
            }

            var scrollRectSize = _rectTransform.rect.size;
            float contentStartPosition, contentEndPosition;
			if (Direction == ScrollDirection.Horizontal)
            {
                // Scrolling right moves the content left and gives a negative x whose magnitude is
                // the offset into the content; a positive x, from pulling past the start, counts
                // as 0.
                contentStartPosition = _scrollRect.content.anchoredPosition.x;
                if (contentStartPosition < 0f)
                    contentStartPosition = Mathf.Abs(contentStartPosition);
                else
                    contentStartPosition = 0;

                contentEndPosition = contentStartPosition + scrollRectSize.x;
            }
            else
            {
                // The content's pivot is its top edge, so scrolling down raises y and y is the
                // offset itself; a negative y, from pulling past the top, counts as 0.
                contentStartPosition = _scrollRect.content.anchoredPosition.y;
                if (contentStartPosition < 0f)
                    contentStartPosition = 0f;

                contentEndPosition = contentStartPosition + scrollRectSize.y;
            }
            
            if (PagedScrollView)
                UpdatePagedCells(contentStartPosition, contentEndPosition);
            else
                UpdateCells(contentStartPosition, contentEndPosition);
            
            _lastPosition = _scrollRect.content.anchoredPosition;
		}

		public void ScrollToPage(int page)
		{
			// Out-of-range pages are ignored; the page points must already exist, so this needs a
			// completed paged layout.
			if (page >= 0 && page < PageCount)
			{
                if (Direction == ScrollDirection.Horizontal)
				{
                    _hTarget = _pagePoints[page];
                    _shouldLerpH = true;
				}
				else
				{
                    _vTarget = _pagePoints[page];
                    _shouldLerpV = true;
				}
			}
		}

        /// <summary>
        /// Used only internally.
        /// </summary>
        public void SetDirty()
        {
            _needsLayout = true;

            // The keys are copied first because DeactivateCell removes entries, and a Dictionary
            // cannot be changed while it is being enumerated.
            var visibleKeys = new List<int>();
            foreach (int key in _visibleCells.Keys)
            {
                visibleKeys.Add(key);
            }

            for (int i = 0; i < visibleKeys.Count; i++)
            {
                DeactivateCell(visibleKeys[i]);
            }

            // Resetting the range makes the next UpdateCells treat every index as new.
            _firstVisibleIndex = -1;
            _lastVisibleIndex = -1;
        }

        /// <summary>
        /// Scrolls to a visual list index.
        /// </summary>
        public void ScrollToIndex(int index, bool immediate = false)
        {
            // This runs as a coroutine so that a request made before layout waits for it; the
            // component must be active to start it.
            StartCoroutine(ScrollToIndexInternal(index, immediate));
        }

        private System.Collections.IEnumerator ScrollToIndexInternal(int index, bool immediate)
        {
            // Waits one frame at a time until Update has run the pending layout, so the cell size
            // and content size are current.
            while (_needsLayout)
                yield return null;

            int numCells = Delegate.CellCount();
            // An out-of-range index ends the coroutine without scrolling.
            if (index < 0 || index >= numCells)
                yield break;

            if (Direction == ScrollDirection.Horizontal)
            {
                float cellWidth = _cellSize.x + CellMargins.x/2f;

                // The cell width cancels out, so this is index/(numCells-1): index 2 of 5 gives
                // 0.5. A single cell maps to 0.
                _hTarget = numCells > 1 ? cellWidth * index / (cellWidth * (numCells-1)) : 0f;
                _hTarget = Mathf.Clamp(_hTarget, 0f, 1.0f);

                if (immediate)
                    _scrollRect.horizontalNormalizedPosition = _hTarget;
                else
                    _shouldLerpH = true;
            }
            else
            {
                float cellHeight = _cellSize.y + CellMargins.y/2f;

                _vTarget = numCells > 1 ? cellHeight * index / (cellHeight * (numCells-1)) : 0f;
                // The vertical normalized position is 1 at the top, so the fraction is inverted:
                // index 0 maps to 1 and the last index maps to 0.
                _vTarget = Mathf.Clamp(1f - _vTarget, 0f, 1.0f);

                if (immediate)
                    _scrollRect.verticalNormalizedPosition = _vTarget;
                else
                    _shouldLerpV = true;
            }

            // During an animated scroll the ScrollRect is stopped and disabled so its own inertia
            // does not fight the lerp, and Update re-enables it at the target; an immediate jump
            // leaves it enabled.
            if (_shouldLerpH || _shouldLerpV)
            {
                _scrollRect.StopMovement();
                _scrollRect.enabled = false;
            }
        }
        
        /// <summary>
        /// Sizes the content for the current cell count. It starts from the padding along the
        /// scroll axis and the view size across it, then adds either one view length per page or
        /// the groups with the gaps between them. The content is never smaller than the view, is
        /// pinned top-left at position zero, and scrolls only along Direction.
        /// </summary>
        private void SetUpScrollView()
        {
            int numCells = Delegate.CellCount();
            var scrollRectSize = _rectTransform.rect.size;
			Vector2 contentSize = Vector2.zero;

			if (Direction == ScrollDirection.Horizontal)
            {
				contentSize.x += Padding[0] + Padding[2];
				contentSize.y = scrollRectSize.y;
            }
            else
            {
				contentSize.x = scrollRectSize.x;
				contentSize.y += Padding[1] + Padding[3];
            }

            if (numCells > 0)
            {
                // The cell size is measured here, before CenterCells may change PagedScrollView
                // and GroupsPerPage below, and it stays cached afterwards.
                Vector2 cellSize = GetCellSize();

                // With fewer than one cell per group nothing can be laid out, so the content keeps
                // its previous size and position.
                if (LineCount < 1)
                    return; 
				
                // Groups needed for all cells, rounded up: 7 cells with LineCount 3 give 2 full
                // groups plus 1 for the remainder, which makes 3.
                int groupCount = numCells / LineCount;
				
				//Add one group to the count if there are remainders
                if (numCells % LineCount > 0)
                    groupCount++;
			
				// The fit test counts each group plus one margin: 3 groups of 100 with a margin of
				// 10 take 330, which fits a 400 view, so paging turns on with all 3 groups on one
				// page.
				if (CenterCells )
				{
					if (Direction == ScrollDirection.Horizontal)
					{
						//We assume if all the groups aren't displayed we do need to page instead.
						if (groupCount * (cellSize.x + CellMargins.x) < scrollRectSize.x)
						{
							//We're only paging if the cells don't take up the entire view
							PagedScrollView = true;
							GroupsPerPage = groupCount;
						}
						else
						{
							PagedScrollView = false;
						}
					}
					else 
					{
						if (groupCount * (cellSize.y + CellMargins.y) < scrollRectSize.y)
						{
							PagedScrollView = true;
							GroupsPerPage = groupCount;
						}
						else
						{
							PagedScrollView = false;
						}
					}
                }

                if (PagedScrollView)
                {
                    SetUpPaging(scrollRectSize, cellSize, numCells);
                    
                    // In paged mode each page is exactly one view long, so the content is
                    // PageCount views long.
                    if (Direction == ScrollDirection.Horizontal)
					    contentSize.x = scrollRectSize.x * PageCount;
				    else 
				        contentSize.y = scrollRectSize.y * PageCount;
                }
                else
                {
                    // Without paging the content holds every group with a margin between
                    // neighbours: 3 groups of 100 with a margin of 10 add 300 + 20 = 320 to the
                    // padding.
                    if (Direction == ScrollDirection.Horizontal)
					    contentSize.x += cellSize.x * groupCount + CellMargins.x * (groupCount - 1);
				    else 
				        contentSize.y += cellSize.y * groupCount + CellMargins.y * (groupCount - 1);
                }
            }


            if (contentSize.x < scrollRectSize.x)
                contentSize.x = scrollRectSize.x;
            if (contentSize.y < scrollRectSize.y)
                contentSize.y = scrollRectSize.y;

            // Pinning the content's anchors and pivot top-left measures cell positions from that
            // corner, with y negative going down; zeroing its position scrolls back to the start.
            AlignTransformTopLeft(_scrollRect.content);
            _scrollRect.content.pivot = new Vector2(0, 1);
            _scrollRect.content.anchoredPosition = new Vector3(0, 0, 0);
            _scrollRect.content.sizeDelta = contentSize;
            _scrollRect.horizontal = Direction == ScrollDirection.Horizontal;
            _scrollRect.vertical = Direction == ScrollDirection.Vertical;
        }

		/// <summary>
		/// Computes a top-left position for every cell when paging. Groups are laid along the
		/// scroll axis, starting _pageMargin into each page. A group moves to a new page when its
		/// far edge crosses into the next view length or when the page already holds GroupsPerPage
		/// groups. Each new page restarts at the view length times the page index, plus the margin,
		/// and the cells of a group are stacked across the axis by j % LineCount.
		/// </summary>
		private void SetUpPaging(Vector2 scrollViewSize, Vector2 cellSize, int cellCount)
        {
			float pageStartPosition = 0;
			if (Direction == ScrollDirection.Horizontal)//Horizontal
			{
				// The margin centres the page's groups: a view of 800 with three groups of 200 and
				// gaps of 20 leaves 800 - 600 - 40 = 160, which is 80 on each side.
				_pageMargin = (int)(scrollViewSize.x - GroupsPerPage*cellSize.x - (GroupsPerPage-1)*CellMargins.x);
				_pageMargin /= 2;
				
				//Support for negative values, don't know if this is perfect behavior
				if (_pageMargin < 0)
					_pageMargin = 0;
			
				pageStartPosition = Padding.x + _pageMargin;
			}
			else//Vertical
			{
				_pageMargin = (int)(scrollViewSize.y - GroupsPerPage*cellSize.y - (GroupsPerPage-1)*CellMargins.y);
				_pageMargin /= 2;
				
				//Support for negative values, don't know if this is perfect behavior
				if (_pageMargin < 0)
					_pageMargin = 0;
			
				pageStartPosition = Padding.y + _pageMargin;
			}
	
			_pagedCellPositions = new List<Vector2>(cellCount);

			int pageIndex = 0;
			int groupsInPage = 0;

			// One pass per group, where i is the index of the group's first cell.
			for(int i=0;i<cellCount;i+=LineCount)
			{
				groupsInPage++;
			
				int newPageIndex;
				if (Direction == ScrollDirection.Horizontal)
					newPageIndex = (int)(pageStartPosition+cellSize.x)/Mathf.CeilToInt(scrollViewSize.x);
				else //Vertical
					newPageIndex = (int)(pageStartPosition+cellSize.y)/Mathf.CeilToInt(scrollViewSize.y);
			
				if(pageIndex != newPageIndex || groupsInPage > GroupsPerPage)
				{
					// A new page is always the next one, even if the computed index is further
					// ahead.
					newPageIndex = pageIndex +1;
					if (Direction == ScrollDirection.Horizontal)
						pageStartPosition = scrollViewSize.x*newPageIndex + _pageMargin;
					else //Vertical
						pageStartPosition = scrollViewSize.y*newPageIndex + _pageMargin;

					pageIndex = newPageIndex;
					groupsInPage = 1;
				}
				// Each group adds LineCount entries, so a last partial group still adds a full set
				// and the list can be longer than the cell count; only indexes below the cell
				// count are read.
				for(int j=i;j<i+LineCount;j++)
				{
					if (Direction == ScrollDirection.Horizontal)
					{
						float yPos = Padding.y+(j%LineCount)*(CellMargins.y+cellSize.y);
						_pagedCellPositions.Add(new Vector2(pageStartPosition, -yPos));
					}
					else//Vertical
					{
						float xPos = Padding.x+(j%LineCount)*(CellMargins.x+cellSize.x);
						_pagedCellPositions.Add(new Vector2(xPos, -pageStartPosition));
					}
				}
				if (Direction == ScrollDirection.Horizontal)
				    pageStartPosition += cellSize.x + CellMargins.x;
				else
					pageStartPosition += cellSize.y + CellMargins.y;
			}

			// The page count is the last page index reached plus one; a single group gives 1.
			PageCount = pageIndex+1;
		}

		/// <summary>
		/// Shows the paged cells whose span along the scroll axis overlaps the visible window and
		/// releases the rest, checking every cell on each call. Positions come from SetUpPaging, so
		/// the delegate's cell count must not exceed the count used at the last layout unless
		/// SetDirty runs in between.
		/// </summary>
		private void UpdatePagedCells(float contentStartPosition, float contentEndPosition)
        {
            int numCells = Delegate.CellCount();
            if (numCells <= 0)
                return;

            var cellSize = GetCellSize();

            for (int l = 0; l < LineCount; l++)
            {
                for (int i = l; i < numCells; i += LineCount)
                {
                    var position = _pagedCellPositions[i];

                    var cellAdded = false;
                    if (Direction == ScrollDirection.Horizontal)
                    {
                        // A cell is visible if any part of it lies within [start, end); horizontal
                        // positions measure along the content directly.
                        if (position.x + cellSize.x >= contentStartPosition && position.x < contentEndPosition)
                        {
                            if (!_visibleCells.ContainsKey(i))
                            {
                                cellAdded = true;
                            }
                        }
                        else
                        {
                            // DeactivateCell does nothing for a cell that is not being shown.
                            DeactivateCell(i);
                        }
                    }
                    else
                    {
                        // Vertical positions are negative going down, so negating y gives the
                        // distance from the top of the content.
                        if (-position.y + cellSize.y >= contentStartPosition && -position.y < contentEndPosition)
                        {
                            if (!_visibleCells.ContainsKey(i))
                            {
                                cellAdded = true;
                            }
                        }
                        else
                        {
                            DeactivateCell(i);
                        }
                    }

                    if (cellAdded)
                    {
                        var cellPath = Delegate.GetCellPath(i);
                        // Paged cells are always moved to the front of the sibling list, so cells
                        // added later draw behind earlier ones.
                        var cell = GetCell(cellPath, cellSize, false);
                        cell.RectTransform.anchoredPosition = position;
                        // z is reset because the anchored position leaves it untouched, and the
                        // pool moved the cell by world position, which can leave a non-zero local
                        // z.
                        var transform = cell.transform.localPosition;
                        transform.z = 0f;
                        cell.transform.localPosition = transform;

                        _visibleCells.Add(i, cell);
                        Delegate.SetCell(i, cell);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the visible index range from the window and a fixed stride of cell size plus
        /// margin. It releases cells that left the range at either end and creates cells for
        /// indexes outside the previous range. This relies on cells being placed in index order,
        /// group by group, so that the visible set is one contiguous range.
        /// </summary>
        private void UpdateCells(float contentStartPosition, float contentEndPosition)
        {
            int numCells = Delegate.CellCount();
            if (numCells <= 0)
                return;

             var cellSize = GetCellSize();
            int firstIndex, lastIndex;
			float actualStart;
			float actualEnd;
			int actualFirstIndex;
			int actualLastIndex;

			if (Direction == ScrollDirection.Horizontal)
			{
				actualStart = contentStartPosition - Padding[0];
				// Example: with Padding.x 20, cells of 100, a margin of 10, a window of 350 to 750
				// and LineCount 2, (350 - 20) / 110 truncates to group 3 and (750 - 20) / 110 to
				// group 6.
				actualFirstIndex = (int)(actualStart / (cellSize.x + CellMargins.x));
				
				actualEnd = contentEndPosition - Padding[0];
				actualLastIndex = (int)(actualEnd / (cellSize.x + CellMargins.x));
				
			}
			else
			{
				actualStart = contentStartPosition - Padding[1];
				actualFirstIndex = (int)(actualStart / (cellSize.y + CellMargins.y));
				
				actualEnd = contentEndPosition - Padding[1];
				actualLastIndex = (int)(actualEnd / (cellSize.y + CellMargins.y));
			}
			
			// The first visible group becomes its first cell index, so group 3 times 2 gives 6; a
			// start inside the padding can give a negative value, which is clamped to 0 below.
			actualFirstIndex *= LineCount;
			
			if(actualFirstIndex < 0)
				actualFirstIndex =0;

			 
            firstIndex = actualFirstIndex;
			
			// The last visible group becomes its final cell, 6 * 2 + 1 = 13, which is then clamped
			// to the last existing index.
			actualLastIndex = actualLastIndex*LineCount+ LineCount-1;            
            if (actualLastIndex >= numCells)
            {
                actualLastIndex = numCells - 1;
            }

            lastIndex = actualLastIndex;

			//Deactive cells to the left/top based on the actualFirstIndex
			if (_firstVisibleIndex != -1 && actualFirstIndex > _firstVisibleIndex)
			{
				// Releases only the cells that fell off the leading side since the last call; with
				// no previous range this step is skipped.
				for (int i = _firstVisibleIndex; i < actualFirstIndex; i++)
				{
					DeactivateCell(i);
				}
			}
			
			//Deactive cells to the right/bottom based on the actualLastIndex
			if (_lastVisibleIndex != -1 && actualLastIndex < _lastVisibleIndex)
			{
				// Does the same for cells past the new end of the range.
				for (int i = _lastVisibleIndex; i > actualLastIndex; i--)
				{
					DeactivateCell(i);
				}
			}
			
            for (int i = actualFirstIndex; i <= lastIndex; i++)
            {
                // Indexes inside the previous range still have their cells, so only newly exposed
                // cells are created; a previous range of -1 to -1 skips nothing.
                if (i >= _firstVisibleIndex && i <= _lastVisibleIndex)
                    continue;

                var cellPath = Delegate.GetCellPath(i);
				ScrollViewCell cell;
				// Cells in the first visible group are moved to the end of the sibling list so
				// they draw above the others, and all later cells go to the front.
				if(i < actualFirstIndex + LineCount)
				{//First line
                	cell = GetCell(cellPath, cellSize, true);
				}
				else
				{
                	cell = GetCell(cellPath, cellSize, false);					
				}
               
               
                    
                Vector2 position;
                position = new Vector2();

                if (Direction == ScrollDirection.Horizontal)
                {
                    // Horizontally, i / LineCount picks the column and i % LineCount the row; with
                    // LineCount 2, index 13 is in column 6, row 1, at x = Padding.x + 6 * 110.
                    position.x = Padding.x + (i/LineCount) * (cellSize.x + CellMargins.x);
                    position.y = -(Padding.y + (i%LineCount) * (cellSize.y + CellMargins.y));
                }
                else
                {
                    // Vertically the roles swap: i % LineCount picks the column and i / LineCount
                    // the row.
                    position.x = Padding.x + (i%LineCount) * (cellSize.x + CellMargins.x);
                    position.y = -(Padding.y + (i/LineCount) * (cellSize.y + CellMargins.y));
                }

                cell.RectTransform.anchoredPosition = position;
                var transform = cell.transform.localPosition;
                transform.z = 0f;
                cell.transform.localPosition = transform;
                
                _visibleCells.Add(i, cell);
                Delegate.SetCell(i, cell);
            }

            _firstVisibleIndex = firstIndex;
            _lastVisibleIndex = lastIndex;
        }

        /// <summary>
        /// Measures the cell size once from the prefab at index 0 and caches it, and every cell
        /// uses that size. The base size is the prefab's AspectRatioFitter ratio as a width over a
        /// height of 1, or the view size if there is no fitter. With ForceFitCells the size is
        /// scaled to fill the view across the scroll axis while keeping its ratio, and SetDirty
        /// does not clear the cache.
        /// </summary>
        private Vector2 GetCellSize()
        {
            if (_cellSize == Vector2.zero)
            {
                // Index 0 must exist, so callers measure only after the delegate reports at least
                // one cell.
                var cellPrefab = UIPrefabsManager.Load(Delegate.GetCellPath(0), false, false, false, false);

                // If the cell prefab has an ARF use its aspect ratio, otherwise fall back to the view size
                var arf = cellPrefab.GetComponent<AspectRatioFitter>();
                if (arf != null)
                {
                    _cellSize = new Vector2(arf.aspectRatio, 1f);
                }
                else
                {
                    Vector2 screen = Hail.UI.WindowsManager.Instance.ViewSize;
                    _cellSize = new Vector2(screen.x, screen.y);
                }

                if (ForceFitCells)
                {
                    var scrollRectSize = _rectTransform.rect.size;
                    if (Direction == ScrollDirection.Horizontal)
                    {
                        //(Margin between cells + Margins on the ends)/same as LineCount gives us the vertical size
						float totalVerticalMarginSpace = Padding[1] + Padding[3] + (LineCount - 1)*CellMargins.y;
						//The remaining size can be divided by LineCount to get a vertical size
						float heightSize = (scrollRectSize.y - totalVerticalMarginSpace) / LineCount;
						//We determine the horizontal width by setting the height and changing the width to follow AspectRatio
						_cellSize.x = heightSize / _cellSize.y * _cellSize.x;
						// Example: a ratio of 1.5 gives (1.5, 1); a view height of 420 with top
						// and bottom padding of 10, LineCount 2 and a row gap of 20 leaves (420 -
						// 20 - 20) / 2 = 190, so the cell becomes 285 by 190.
						_cellSize.y = heightSize;


						if (PagedScrollView)
						{//if we are paging and the width is to big we'll downsize it
							float totalHorizontalMarginSpace = Padding[0] + Padding[2] + (GroupsPerPage - 1)*CellMargins.x;
							// Width available to each of the GroupsPerPage groups on a page; if
							// the fitted width is larger, both sides are scaled down by the same
							// factor so the ratio is kept.
							float pageSize = (scrollRectSize.x - totalHorizontalMarginSpace) / GroupsPerPage;
							if (pageSize < _cellSize.x)
							{
								_cellSize.y = pageSize / _cellSize.x * _cellSize.y;
								_cellSize.x = pageSize;
							}
                        }
                    }
                    else
                    {
                        //(Margin between cells + Margins on the ends)/same as LineCount gives us the horizontal size
						float totalHorizontalMarginSpace = Padding[0] + Padding[2] + (LineCount - 1)*CellMargins.x;
						//The remaining size can be divided by LineCount to get a horizontal size
						float widthSize = (scrollRectSize.x - totalHorizontalMarginSpace) / LineCount;
						//We determine the vertical height by setting the width and changing the height to follow AspectRatio
						_cellSize.y = widthSize / _cellSize.x * _cellSize.y;
						_cellSize.x = widthSize;
                    }
                }
            }

            return _cellSize;
        }
		
		/// <summary>
		/// Returns a cell for the prefab path, taking one from the pool if one is available and
		/// otherwise loading a new instance under the content. A new cell gets the path as its
		/// ReuseId, so DeactivateCell returns it to the matching pool list. It is also anchored
		/// top-left to match the layout's positions and, with ForceFitCells, given the requested
		/// size; a pooled cell keeps the size it already had.
		/// </summary>
		private ScrollViewCell GetCell(string cellPath, Vector2 cellSize, bool isFirstGroup)
		{
			ScrollViewCell cell = _cellPool.GetCell(cellPath);
			if (cell == null)
			{
				GameObject cellGameObject = UIPrefabsManager.Load(cellPath, false, true, false, false);
				cellGameObject.transform.SetParent(_scrollRect.content, false);

				cell = cellGameObject.GetComponent<ScrollViewCell>();
				if (cell == null)
					cell = cellGameObject.AddComponent<ScrollViewCell>();

				if (cell != null)
				{
					cell.ReuseId = cellPath;
					RectTransform rectTransform = cell.GetComponent<RectTransform>();
					AlignTransformTopLeft(rectTransform);

					if (ForceFitCells)
						rectTransform.sizeDelta = cellSize;
				}
			}

			// Sibling order sets draw order, and the last sibling draws on top.
			if (isFirstGroup)
				cell.transform.SetAsLastSibling();
			else
				cell.transform.SetAsFirstSibling();

			return cell;
		}

		private void AlignTransformTopLeft(RectTransform rectTransform)
		{
			rectTransform.pivot = new Vector2(0, 1);
			rectTransform.anchorMin = new Vector2(0, 1);
			rectTransform.anchorMax = new Vector2(0, 1);
		}

        /// <summary>
        /// Releasing an index that is not visible does nothing, so callers can pass whole ranges
        /// without checking.
        /// </summary>
        private void DeactivateCell(int cellIndex)
        {
            if (_visibleCells.ContainsKey(cellIndex))
            {
                var cell = _visibleCells[cellIndex];                
                _visibleCells.Remove(cellIndex);
                _cellPool.ReleaseCell(cell.ReuseId, cell);
            }
        }

		/// <summary>
		/// Scans the page points in order; on a tie the lower page wins, because only a strictly
		/// smaller distance replaces the best so far. _pagePoints must exist.
		/// </summary>
		private int GetClosestPage(float position)
		{
			float shortestDistance = Mathf.Infinity;
			int closestPage = 0;
			
			for (int i = 0; i < _pagePoints.Length; i++)
			{
				float currentDistance = Mathf.Abs(_pagePoints[i] - position);
				
				if (currentDistance < shortestDistance)
				{
					shortestDistance = currentDistance;
					closestPage = i;
				}
			}
			
			return closestPage;
		}

        private void OnDestroy()
        {
            // Destroys the pooled cells' GameObjects; cells still listed in _visibleCells are not
            // in the pool.
            if (_cellPool != null)
                _cellPool.Destroy();
            Delegate = null;
        }

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (IsDragging != null)
				IsDragging(true);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!PagedScrollView)
				return;
			
			if (_dragEnded)
			{
				// The start page is read once per gesture, from the position along Direction.
				_closestPage = GetClosestPage(_scrollRect.horizontalNormalizedPosition);
				if (Direction == ScrollDirection.Vertical)
					_closestPage = GetClosestPage(_scrollRect.verticalNormalizedPosition);
				_dragEnded = false;
			}
					
			// Any snap in progress is cancelled so that the user's drag is not pulled back.
			_shouldLerpH = false;
			_shouldLerpV = false;
		}

		public void OnEndDrag(PointerEventData eventData)
        {
			if (IsDragging != null)
				IsDragging(false);
			
			if (!PagedScrollView)
				return;
			
			int closestPage = GetClosestPage(_scrollRect.horizontalNormalizedPosition);
			if (Direction == ScrollDirection.Vertical)
				closestPage = GetClosestPage(_scrollRect.verticalNormalizedPosition);
		
			// A drag that stayed near its start page may still flip one page if released fast
			// enough. A negative x or positive y velocity moves forward, and the result is clamped
			// to the page range.
			if (closestPage == _closestPage)
			{
				if (_scrollRect.velocity.sqrMagnitude > InertiaCutoff*InertiaCutoff)
				{//Find page based on the velocity
					if (_scrollRect.velocity.x < 0 || _scrollRect.velocity.y > 0)
					{
						closestPage = _closestPage + 1;
					}
					else if (_scrollRect.velocity.x > 0 || _scrollRect.velocity.y < 0)
					{
						closestPage = _closestPage - 1;
					}

					closestPage = Mathf.Clamp(closestPage, 0, _pagePoints.Length-1);
				}
			}
			
            // Snapping starts only while the position is strictly between the two ends; at or
            // beyond either end no target is set.
            if (_scrollRect.horizontal && _scrollRect.horizontalNormalizedPosition > 0 && _scrollRect.horizontalNormalizedPosition < 1f)
            {
                // Use closest page to find its "ideal" start position. Where the moved page between these points simply snaps to an ideal starting position.
				_hTarget = _pagePoints[closestPage];
                _shouldLerpH = true;
            }
			
			if (_scrollRect.vertical && _scrollRect.verticalNormalizedPosition > 0 && _scrollRect.verticalNormalizedPosition < 1f)
			{
				// Use closest page to find its "ideal" start position. Where the moved page between these points simply snaps to an ideal starting position.
				_vTarget = _pagePoints[closestPage];
                _shouldLerpV = true;
			}

			_dragEnded = true;
        }
    }
}
