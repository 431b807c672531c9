/*
 * Marks a reusable list cell: ReuseId holds the prefab path it was loaded from, and RectTransform
 * looks up its component on first access and caches it.
 */
using UnityEngine;
using Hail.UI;

namespace BELNEZA.Keystone.UI
{
	public class ScrollViewCell : UIMonoBehaviour
    {
        public string ReuseId { get; set; }

        private RectTransform _rectTransform;
        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null)
                    _rectTransform = GetComponent<RectTransform>();

                return _rectTransform;
            }
        }
    }
}
