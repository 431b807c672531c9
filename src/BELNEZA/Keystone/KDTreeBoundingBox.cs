/*
 * Axis-aligned integer rectangle that bounds the region of a k-d subtree during a search; boxes
 * are taken from a static pool instead of being allocated each time. BeginSearch rewinds the pool
 * so each search reuses the same boxes. GetBoxLessThan and GetBoxGreaterThan return a pooled copy
 * with one side moved to a split value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BELNEZA.Keystone
{
    public class KDTreeBoundingBox
    {
        #region Static Members
        static private bool Initialized = false;
        static private List<KDTreeBoundingBox> KDBBList = new List<KDTreeBoundingBox>();
        static private int KDBBIndex = 0;
        #endregion

        #region Member Variables
        public int MinX;
        public int MaxX;
        public int MinY;
        public int MaxY;

        /// <summary>
        /// Private, so boxes are created only by the pool.
        /// </summary>
        private KDTreeBoundingBox()
        {
            Init(0, 0, 0, 0);
        }
        #endregion

        #region Public Static Methods
        public static void BeginSearch()
        {
            KDBBIndex = 0;

            if (!Initialized)
            {
                // The pool starts at 25 boxes on the first search and grows afterwards.
                for (int i = 0; i < 25; ++i)
                {
                    KDBBList.Add(new KDTreeBoundingBox());
                }
                Initialized = true;
            }
        }

        public static KDTreeBoundingBox GetKDTreeBoundingBox(int minX, int maxX, int minY, int maxY)
        {
            KDTreeBoundingBox box = GetKDTreeBoundingBox();
            box.Init(minX, maxX, minY, maxY);

            return box;
        }

        private static KDTreeBoundingBox GetKDTreeBoundingBox(KDTreeBoundingBox box)
        {
            KDTreeBoundingBox newBox = GetKDTreeBoundingBox();
            newBox.Init(box.MinX, box.MaxX, box.MinY, box.MaxY);

            return newBox;
        }

        private static KDTreeBoundingBox GetKDTreeBoundingBox()
        {
            // Hands out the box at the cursor and appends a new one when the cursor reaches the
            // end, so the next call always finds a box. Boxes are never returned one by one;
            // BeginSearch reclaims all of them.
            KDTreeBoundingBox box = KDBBList[KDBBIndex++];

            if (KDBBIndex >= KDBBList.Count)
            {
                KDBBList.Add(new KDTreeBoundingBox());
            }

            return box;
        }
        #endregion

        #region Public Methods
        public void Init(int minX, int maxX, int minY, int maxY)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }

        public KDTreeBoundingBox GetBoxGreaterThan(int compareIndex, int minValue)
        {
            KDTreeBoundingBox boundingBox = GetKDTreeBoundingBox(this);

            // Even compareIndex cuts on X and odd on Y. For a box spanning X 0..100,
            // GetBoxGreaterThan(0, 40) gives X 40..100 with Y unchanged.
            if (compareIndex % 2 == 0)
            {
                boundingBox.MinX = minValue;
            }
            else
            {
                boundingBox.MinY = minValue;
            }

            return boundingBox;
        }

        public KDTreeBoundingBox GetBoxLessThan(int compareIndex, int maxValue)
        {
            KDTreeBoundingBox boundingBox = GetKDTreeBoundingBox(this);

            if (compareIndex % 2 == 0)
            {
                boundingBox.MaxX = maxValue;
            }
            else
            {
                boundingBox.MaxY = maxValue;
            }

            return boundingBox;
        }
        #endregion
    }
}
