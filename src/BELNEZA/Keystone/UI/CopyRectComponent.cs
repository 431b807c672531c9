/*
 * Resizes this RectTransform to match the width and/or height of a reference rect, one frame after
 * it is asked to. Start and CopyRect both set the CanvasGroup alpha to zero and start the
 * WaitFrame coroutine. At the end of the frame that coroutine copies the chosen axes and shows the
 * object again. Layout can therefore settle before the size is read, and the object is not seen at
 * its old size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BELNEZA.Keystone.UI
{
    /// <summary>
    /// The CanvasGroup is what CopyRect fades to zero while it waits, so it must be present.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CopyRectComponent : MonoBehaviour
    {
        [SerializeField]
        private RectTransform ReferenceRect;

        /// <summary>
        /// Each axis is copied only if its flag is set. With both flags false, Copy writes back the
        /// rect's own current size.
        /// </summary>
        public bool CopyHeight = false;
        public bool CopyWidth = false;

        private RectTransform _rectTransform;
        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        private CanvasGroup _canvasGroup;
        public CanvasGroup CanvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }

        private void Start()
        {
            CopyRect();
        }

        /// <summary>
        /// Runs only after WaitForEndOfFrame, so sizes the layout system changes during the current
        /// frame are already applied when they are read.
        /// </summary>
        IEnumerator WaitFrame()
        {
            // Done to wait for rectTransform's auto resizing to finish.
            
            yield return new WaitForEndOfFrame();
            
            if (ReferenceRect != null)
            {
                Copy(RectTransform, ReferenceRect);
            }

            // Alpha is restored even when no reference is assigned, so a missing reference never
            // leaves the object invisible.
            CanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Each call starts another coroutine. Overlapping calls each copy the size and set alpha
        /// back to 1 when their frame ends.
        /// </summary>
        public void CopyRect()
        {
            // Hide just before resizing the frame.
            CanvasGroup.alpha = 0f;
            StartCoroutine(WaitFrame());
        }

        void Copy(RectTransform thisRect, RectTransform referenceRect)
        {
            // Axes that are not copied keep this rect's current size. The result goes into
            // sizeDelta, which equals the rect size only while this rect's anchors meet at a
            // single point.
            Vector2 size = thisRect.rect.size;
            if (CopyHeight)
            {
                size.y = referenceRect.rect.size.y;
            }

            if (CopyWidth)
            {
                size.x = referenceRect.rect.size.x;
            }

            thisRect.sizeDelta = size;
        }       
    }
}
