// Engine stand-in: RectTransform (anchors, pivot and size as plain values; rect worked out from the parent's rect).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unity's methods that take these enums, SetSizeWithCurrentAnchors and
        /// SetInsetAndSizeFromParentEdge, are not in this stub, so nothing here reads them.
        /// </summary>
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_anchorMin; } set { Vector2 ap = anchoredPosition; m_anchorMin = value; anchoredPosition = ap; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { Vector2 ap = anchoredPosition; m_anchorMax = value; anchoredPosition = ap; } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

        internal void Stretch() { m_anchorMin = Vector2.zero; m_anchorMax = Vector2.one; m_sizeDelta = Vector2.zero; }

        Rect ParentRect()
        {
            RectTransform p = m_parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }
        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); return new Vector2(m_localPosition.x - r.x, m_localPosition.y - r.y); }
            set { Vector2 r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, m_localPosition.z); }
        }
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                float w = pr.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
                float h = pr.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
                // A root canvas covers the screen.
                if (m_parent == null && m_gameObject != null && m_gameObject.GetComponent<Canvas>() != null) { w = Screen.width; h = Screen.height; }
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_sizeDelta.x * m_pivot.x, a.y - m_sizeDelta.y * m_pivot.y); }
            set
            {
                Vector2 d = new Vector2(value.x - offsetMin.x, value.y - offsetMin.y);
                m_sizeDelta = new Vector2(m_sizeDelta.x - d.x, m_sizeDelta.y - d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * (1f - m_pivot.x), a.y + d.y * (1f - m_pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_sizeDelta.x * (1f - m_pivot.x), a.y + m_sizeDelta.y * (1f - m_pivot.y)); }
            set
            {
                Vector2 d = new Vector2(value.x - offsetMax.x, value.y - offsetMax.y);
                m_sizeDelta = new Vector2(m_sizeDelta.x + d.x, m_sizeDelta.y + d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * m_pivot.x, a.y + d.y * m_pivot.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
