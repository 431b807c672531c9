/*
 * Two-dimensional k-d tree for nearest-item lookup, with all comparison and distance rules
 * supplied by an IKDTreeDelegate. BuildTree splits the list recursively around a chosen median,
 * using the next compare axis at each depth, and draws nodes from a KDTreeNodePool and scratch
 * lists from static per-depth pools. FindClosest walks the tree carrying a bounding box per branch
 * and skips any branch whose box is already farther than the best distance found. The static
 * scratch lists are shared by every tree of the same T, so one build must finish before another
 * starts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BELNEZA.Keystone
{
    public class KDTree<T> where T : IKDTreeItem<T>
    {
        #region Internal Classes
        /// <summary>
        /// Pair of scratch lists reused while building; CleanUp empties them but keeps their
        /// capacity.
        /// </summary>
        public class ItemPoolInfo
        {
            public List<T> leftItems;
            public List<T> rightItems;

            public ItemPoolInfo()
            {
                leftItems = new List<T>(25);
                rightItems = new List<T>(25);
            }
            public void CleanUp()
            {
                leftItems.Clear();
                rightItems.Clear();
            }
        }
        #endregion

        #region Static Members
        /// <summary>
        /// Scratch lists for FindMedian, indexed by its recursion depth. They are kept apart from
        /// KDTreeItemPoolList so median search cannot overwrite the lists a build step is
        /// partitioning.
        /// </summary>
        static private List<ItemPoolInfo> KDTreeMedianItemPoolList = new List<ItemPoolInfo>(25);
        /// <summary>
        /// Build scratch lists indexed by tree depth. A depth's lists stay in use while its
        /// subtrees are built, and each child depth uses the next entry.
        /// </summary>
        static private List<ItemPoolInfo> KDTreeItemPoolList = new List<ItemPoolInfo>(25);
        static bool Initialized = false;

        static public void InitPool()
        {
            for (int i = 0; i < 25; ++i)
            {
                ItemPoolInfo medianPoolInfo = new ItemPoolInfo();
                KDTreeMedianItemPoolList.Add(medianPoolInfo);
            }

            for (int i = 0; i < 25; ++i)
            {
                ItemPoolInfo itemPoolInfo = new ItemPoolInfo();
                KDTreeItemPoolList.Add(itemPoolInfo);
            }
        }
        #endregion

        #region Member Variables
        private IKDTreeDelegate<T> _treeDelegate;
        private KDTreeNodePool<T> _nodePool;

        private KDTreeNode<T> _rootNode;
        /// <summary>
        /// Best match and its distance during a search; FindClosestInternal updates them and
        /// FindClosest copies them out.
        /// </summary>
        private T _closestItem;
        private int _closestDistance;
        #endregion

        #region Public Methods
        public KDTree(IKDTreeDelegate<T> treeDelegate)
        {
            _treeDelegate = treeDelegate;
            _nodePool = new KDTreeNodePool<T>();
        }

        public void BuildTree(List<T> items)
        {
            // The static pools get 25 entries on the first build; deeper levels append entries as
            // they are reached.
            if (!Initialized)
            {
                InitPool();
                Initialized = true;
            }

            _rootNode = BuildTreeInternal(items, 0);
        }

        public void ClearTree()
        {
            // Returns every node to _nodePool so a later BuildTree can reuse them; BuildTree
            // itself does not release an earlier tree.
            if (null != _rootNode)
            {
                _rootNode.Clear(_nodePool);
            }
        }

        public void FindClosest(T item, out T closestItem, ref int distance)
        {
            // distance is both the search radius in and the result out. Only items closer than it,
            // or equal when KDTreeChooseEquivalent agrees, are taken. If none qualify, closestItem
            // is default(T) and distance is unchanged.
            _closestItem = default(T);
            _closestDistance = distance;

            // Rewinds the shared box pool, so boxes from an earlier search are reused and must not
            // be kept.
            KDTreeBoundingBox.BeginSearch();
            KDTreeBoundingBox box = _treeDelegate.KDTreeGetMaxBoundingBox();

            FindClosestInternal(item, _rootNode, 0, box);
            closestItem = _closestItem;
            distance = _closestDistance;
        }

        #endregion

        #region Private Methods
        private KDTreeNode<T> BuildTreeInternal(List<T> items, int compareIndex)
        {
            // Null or empty lists give no subtree, and a single item becomes a leaf without any
            // median search.
            if (null == items || items.Count <= 0)
            {
                return null;
            }
            else if (items.Count == 1)
            {
                return _nodePool.GetNode(items[0]);
            }

            T medianItem = FindMedian(items, compareIndex, 0);

            // Depth grows by one per level, so adding one entry keeps the index in range.
            if (compareIndex >= KDTreeItemPoolList.Count)
            {
                KDTreeItemPoolList.Add(new ItemPoolInfo());
            }
            ItemPoolInfo itemPoolInfo = KDTreeItemPoolList[compareIndex];
            itemPoolInfo.CleanUp();
            List<T> leftItems = itemPoolInfo.leftItems;
            List<T> rightItems = itemPoolInfo.rightItems;

            int medianCompareValue = _treeDelegate.KDTreeGetCompareValue(medianItem, compareIndex);
            for (int i = 0; i < items.Count; ++i)
            {
                // The median becomes this node, so it and any item the delegate calls the same are
                // left out of both sides.
                if (_treeDelegate.KDTreeIsSameItem(items[i], medianItem))
                {
                    continue;
                }

                int compareValue = _treeDelegate.KDTreeGetCompareValue(items[i], compareIndex);
                // Strictly smaller values go left and ties with the median go right, matching the
                // less-than test FindClosestInternal uses to choose a side.
                if (compareValue < medianCompareValue)
                {
                    leftItems.Add(items[i]);
                }
                else
                {
                    rightItems.Add(items[i]);
                }
            }

            KDTreeNode<T> newNode = _nodePool.GetNode(medianItem);

            newNode.LeftChild = BuildTreeInternal(leftItems, compareIndex + 1);
            newNode.RightChild = BuildTreeInternal(rightItems, compareIndex + 1);

            return newNode;
        }

        private T FindMedian(List<T> items, int compareIndex, int poolIndex)
        {
            // Partitions around the middle element; if exactly Count/2 items are smaller, that
            // element is returned, otherwise the search repeats on the larger side. For values 4,
            // 8, 6, index 1 holds 8 and two items are smaller instead of one, so 4, 6 is searched.
            // There 6 has one smaller item and is returned.
            int median = items.Count / 2;

            if (poolIndex >= KDTreeMedianItemPoolList.Count)
            {
                KDTreeMedianItemPoolList.Add(new ItemPoolInfo());
            }
            ItemPoolInfo itemPoolInfo = KDTreeMedianItemPoolList[poolIndex];
            itemPoolInfo.CleanUp();
            List<T> leftItems = itemPoolInfo.leftItems;
            List<T> rightItems = itemPoolInfo.rightItems;

            int medianCompareValue = _treeDelegate.KDTreeGetCompareValue(items[median], compareIndex);
            for (int i = 0; i < items.Count; ++i)
            {
                if (i == median)
                {
                    continue;
                }

                int compareValue = _treeDelegate.KDTreeGetCompareValue(items[i], compareIndex);
                if (compareValue < medianCompareValue)
                {
                    leftItems.Add(items[i]);
                }
                else
                {
                    rightItems.Add(items[i]);
                }
            }

            if (leftItems.Count == median)
            {
                return items[median];
            }
            else if (leftItems.Count > rightItems.Count)
            {
                return FindMedian(leftItems, compareIndex, poolIndex + 1);
            }
            else
            {
                return FindMedian(rightItems, compareIndex, poolIndex + 1);
            }
        }

        private void FindClosestInternal(T item, KDTreeNode<T> node, int compareIndex, KDTreeBoundingBox box)
        {
            if (null == node)
            {
                return;
            }

            // The region this subtree can hold is already farther than the best match, so nothing
            // inside it can beat that match.
            int distance = GetDistance(item, box);
            if (distance > _closestDistance)
            {
                return;
            }

            if (_treeDelegate.KDTreeIsValidNode(item, node.Item))
            {
                int itemDistance = GetDistance(item, node.Item);
                // Ties with the current best are settled by the delegate; until something is
                // found, _closestItem is default(T).
                if (itemDistance < _closestDistance || 
                    (itemDistance == _closestDistance && _treeDelegate.KDTreeChooseEquivalent(item, _closestItem, node.Item)))
                {
                    _closestItem = node.Item;
                    _closestDistance = itemDistance;
                }
            }

            // Pruning assumes KDTreeGetCompareValue returns X for even compareIndex and Y for odd,
            // the axes the boxes are cut on.
            int compareValue = _treeDelegate.KDTreeGetCompareValue(item, compareIndex);
            int nodeCompareValue = _treeDelegate.KDTreeGetCompareValue(node.Item, compareIndex);

            // The side the query falls on is visited first, so a near match shrinks
            // _closestDistance before the far side's box is tested. Each child gets a copy of the
            // box cut at the node's value.
            if (compareValue < nodeCompareValue)
            {
                FindClosestInternal(item, node.LeftChild, compareIndex + 1, box.GetBoxLessThan(compareIndex, nodeCompareValue));
                FindClosestInternal(item, node.RightChild, compareIndex + 1, box.GetBoxGreaterThan(compareIndex, nodeCompareValue));
            }
            else
            {
                FindClosestInternal(item, node.RightChild, compareIndex + 1, box.GetBoxGreaterThan(compareIndex, nodeCompareValue));
                FindClosestInternal(item, node.LeftChild, compareIndex + 1, box.GetBoxLessThan(compareIndex, nodeCompareValue));
            }
        }

        // Returns the rectilinear distance to the bounding box from the item.
        private int GetDistance(T item, KDTreeBoundingBox boundingBox)
        {
            int itemX = item.KDPosX;
            int itemY = item.KDPosY;
            // When the item lies outside the box on both axes, the distance is measured to the
            // nearest corner through the delegate. Outside on one axis only, the gap on that axis
            // is returned. For an item at (2, 3) and a box spanning X 5..8 and Y 0..6, the result
            // is 5 - 2 = 3.
            if (itemX < boundingBox.MinX)
            {
                if (itemY > boundingBox.MaxY)
                {
                    return GetDistance(itemX, itemY, boundingBox.MinX, boundingBox.MaxY);
                }
                else if (itemY < boundingBox.MinY)
                {
                    return GetDistance(itemX, itemY, boundingBox.MinX, boundingBox.MinY);
                }
                else
                {
                    return boundingBox.MinX - itemX;
                }
            }
            else if (itemX > boundingBox.MaxX)
            {
                if (itemY > boundingBox.MaxY)
                {
                    return GetDistance(itemX, itemY, boundingBox.MaxX, boundingBox.MaxY);
                }
                else if (itemY < boundingBox.MinY)
                {
                    return GetDistance(itemX, itemY, boundingBox.MaxX, boundingBox.MinY);
                }
                else
                {
                    return itemX - boundingBox.MaxX;
                }
            }
            else if (itemY > boundingBox.MaxY)
            {
                return itemY - boundingBox.MaxY;
            }
            else if (itemY < boundingBox.MinY)
            {
                return boundingBox.MinY - itemY;
            }

            // Inside, no distance.
            return 0;
        }

        // Returns the distance between the two items.
        private int GetDistance(T itemA, T itemB)
        {
            return _treeDelegate.KDTreeGetDistance(itemA, itemB);
        }

        private int GetDistance(int aX, int aY, int bX, int bY)
        {
            return _treeDelegate.KDTreeGetDistance(aX, aY, bX, bY);
        }
        #endregion
    }
}
