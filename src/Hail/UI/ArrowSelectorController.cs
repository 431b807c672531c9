/*
 * A base for arrow-driven selectors. The next and previous arrows call the virtual
 * IncreaseSelection and DecreaseSelection, which here only play a slide clip followed by the idle
 * clip when _AnimateOut is set. Subclasses override them to change _currentOption, call the base
 * for the animation and call UpdateLabel to copy _currentOption into the text.
 */
using TMPro;
using UnityEngine;

namespace Hail.UI
{
    public class ArrowSelectorController : MonoBehaviour
    {
        protected const string CLIP_IDLE = "ArrowSelectorIdle";
        protected const string CLIP_SLIDE_LEFT = "ArrowSelectorSlideLeft";
        protected const string CLIP_SLIDE_RIGHT = "ArrowSelectorSlideRight";
        
        [SerializeField] protected bool _AnimateOut = true;
        // Serialized
        [SerializeField] protected Animation _ArrowSelectorAnimator;
        [SerializeField] protected TextMeshProUGUI _CurrentOptionText;
        
        protected string _currentOption;

        public void NextArrowClicked()
        {
            IncreaseSelection();
        }

        public void PreviousArrowClicked()
        {
            DecreaseSelection();
        }

        /// <summary>
        /// Should be Called if values are changed via script
        /// </summary>
        public void ChangeValue()
        {
            UpdateLabel();
        }

        protected virtual void IncreaseSelection()
        {
            if (_AnimateOut)
            {
                // Next plays the left slide and previous the right; PlayQueued returns to idle
                // once the slide ends.
                _ArrowSelectorAnimator.Play(CLIP_SLIDE_LEFT);
                _ArrowSelectorAnimator.PlayQueued(CLIP_IDLE);
            }
        }

        protected virtual void DecreaseSelection()
        {
            if (_AnimateOut)
            {
                _ArrowSelectorAnimator.Play(CLIP_SLIDE_RIGHT);
                _ArrowSelectorAnimator.PlayQueued(CLIP_IDLE);
            }
        }

        protected void UpdateLabel()
        {
            _CurrentOptionText.text = _currentOption;
        }
    }
}
