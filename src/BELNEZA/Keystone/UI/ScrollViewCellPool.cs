/*
 * Keeps released cells in lists keyed by prefab path, so ScrollView can reuse them instead of
 * loading new instances. ReleaseCell moves a cell to a far-off position and appends it to the list
 * for its key. GetCell takes the oldest cell for a key or returns null if none is waiting, and
 * Destroy destroys every pooled cell's GameObject and empties the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BELNEZA.Keystone.UI
{
	public class ScrollViewCellPool
    {
        /// <summary>
        /// World position that released cells are parked at while they wait in the pool.
        /// </summary>
        private Vector3 _limbo = new Vector3(99999, 99999, 0);
        private Dictionary<string, List<ScrollViewCell>> _cellPool = new Dictionary<string, List<ScrollViewCell>>();

        public void ReleaseCell(string key, ScrollViewCell cell)
        {
            // A null cell is ignored and not pooled.
            if (cell == null)
                return;

            // Only the position changes; the cell is not deactivated or reparented.
            cell.transform.position = _limbo;

            List<ScrollViewCell> list;
            if (_cellPool.ContainsKey(key))
            {
                list = _cellPool[key];
            }
            else
            {
                list = new List<ScrollViewCell>();
                _cellPool[key] = list;
            }

            list.Add(cell);
        }

        public void Destroy()
        {
            foreach (var key in _cellPool.Keys)
            {
                if (_cellPool.ContainsKey(key))
                {
                    var list = _cellPool[key];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // The GameObjects of the pooled ScrollViewCells are destroyed along with
                            // their components.
                            if (list[i] != null)
                                GameObject.Destroy(list[i].gameObject);
                        }

                        list.Clear();
                    }
                }
            }

            _cellPool.Clear();
        }

        public ScrollViewCell GetCell(string key)
        {
            ScrollViewCell cell = null;
            if (_cellPool.ContainsKey(key))
            {
                var list = _cellPool[key];
                if (list.Count > 0)
                {
                    // Cells are handed out first in, first out, and RemoveAt(0) shifts the rest of
                    // the list forward.
                    cell = list[0];
                    list.RemoveAt(0);
                }
            }

            return cell;
        }
    }
}
