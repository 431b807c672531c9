/*
 * Binary tree node holding one item and two child links, recycled through KDTreeNodePool.
 */
using UnityEngine;

namespace BELNEZA.Keystone
{
    public class KDTreeNode<T>
    {
        #region Public Member Variables
        public T Item;
        public KDTreeNode<T> LeftChild;
        public KDTreeNode<T> RightChild;
        #endregion

        #region Constructor
        public KDTreeNode(T item)
        {
            Item = item;
        }
        #endregion

        #region Public Methods
        public void SetItem(T item)
        {
            Item = item;
        }

        public void Clear(KDTreeNodePool<T> nodePool)
        {
            // Releases this node and then its whole subtree to the pool, resetting the item and
            // child links so a reused node carries nothing from its earlier tree.
            nodePool.ReleaseNode(this);
            Item = default(T);

            if (null != LeftChild)
            {
                LeftChild.Clear(nodePool);
                LeftChild = null;
            }
            if (null != RightChild)
            {
                RightChild.Clear(nodePool);
                RightChild = null;
            }
        }
        #endregion
    }
}
