/*
 * Shows a leaderboard entry's rank change. A zero change shows only the "equal" icon. Any other
 * value shows a coloured arrow and the absolute number, and the arrow is flipped vertically to
 * point the right way for gains or losses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class LeaderboardProgressIcon : MonoBehaviour
    {
        [SerializeField]
        private Image _EqualIcon = null;
        [SerializeField]
        private Image _ProgressIcon = null;
        [SerializeField]
        private TextMeshProUGUI _ProgressNumber = null;

        /// <summary>
        /// Reused for every call. Only y is rewritten, to set the arrow's vertical flip.
        /// </summary>
        private Vector3 _invertScale = new Vector3(1f, -1f, 1f);

        public void SetProgressValue(int progress)
        {
            // If any of the three references is missing, the method does nothing and the previous
            // display stays.
            if(_EqualIcon == null || _ProgressIcon == null || _ProgressNumber == null)
            {
                return;
            }

            if(progress == 0)
            {
                _EqualIcon.gameObject.SetActive(true);
                _ProgressIcon.gameObject.SetActive(false);
                _ProgressNumber.gameObject.SetActive(false);
            }
            else
            {
                _EqualIcon.gameObject.SetActive(false);
                _ProgressIcon.gameObject.SetActive(true);
                _ProgressNumber.gameObject.SetActive(true);

                // Positive values mean the entry moved up, so they are green with the arrow
                // flipped (y = -1). Negative values are red and unflipped. For example, -4 shows a
                // red "4".
                if(progress > 0)
                {
                    _ProgressNumber.color = Color.green;
                    _ProgressIcon.color = Color.green;
                    _invertScale.y = -1f;
                }
                else
                {
                    _ProgressNumber.color = Color.red;
                    _ProgressIcon.color = Color.red;
                    _invertScale.y = 1f;
                }

                _ProgressIcon.rectTransform.localScale = _invertScale;
                _ProgressNumber.text = Mathf.Abs(progress).ToString();
                _ProgressNumber.SetMaterialDirty();
            }
        }
    }
}
