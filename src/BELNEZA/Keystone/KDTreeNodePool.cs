/*
 * Stack of released KDTreeNode objects. GetNode pops one and sets its item when available,
 * otherwise it allocates a new node; ReleaseNode pushes a node back for later builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BELNEZA.Keystone
{
    public class KDTreeNodePool<T>
    {
        #region Member Variables
        Stack<KDTreeNode<T>> _nodeStack = new Stack<KDTreeNode<T>>();

        #endregion
        public KDTreeNodePool()
        {
        }

        public KDTreeNode<T> GetNode(T item)
        {
            // New nodes start without children; reused ones had theirs cleared by
            // KDTreeNode.Clear.
            if (_nodeStack.Count <= 0)
            {
                return new KDTreeNode<T>(item);
            }

            KDTreeNode<T> node = _nodeStack.Pop();
            node.SetItem(item);

            return node;
        }

        public void ReleaseNode(KDTreeNode<T> node)
        {
            _nodeStack.Push(node);
        }
    }
}
