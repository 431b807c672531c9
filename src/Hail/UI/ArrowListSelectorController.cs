/*
 * An arrow selector over a list of strings. The arrows step the index forward or back with
 * wraparound, and the chosen string becomes the current option. Init has to run before any arrow
 * click, because the steps read _options. The base class plays the slide animation, and the label
 * text is only changed here when _AnimateOut is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
    public class ArrowListSelectorController : ArrowSelectorController
    {
        // Private
        private int _currentIndex;
        private List<string> _options;

        public void Init(List<string> options ,string selectedOption = "")
        {
            _options = options;
            _currentIndex = 0;
            
            // An unknown or empty selectedOption keeps index 0, and the options list needs at
            // least one entry for the lookup that follows.
            if (!string.IsNullOrEmpty(selectedOption) && options.Contains(selectedOption))
            {
                _currentIndex = options.IndexOf(selectedOption);
            }
            
            _currentOption = _options[_currentIndex];
            UpdateLabel();
        }
        
        public int GetCurrentIndex()
        {
            return this._currentIndex;
        }

        protected override void IncreaseSelection()
        {
            if (_options.Count < 0)
            {
                return;
            }
            
            base.IncreaseSelection();
            
            // Wraps forward: with 3 options, index 2 steps to 0.
            if (_currentIndex + 1 >= _options.Count)
            {
                _currentIndex = 0;
            }
            else
            {
                _currentIndex++;
            }
            
            _currentOption = _options[_currentIndex];
            
            if (!_AnimateOut)
            {
                UpdateLabel();
            }
        }

        protected override void DecreaseSelection()
        {
            if (_options.Count < 0)
            {
                return;
            }
            
            base.DecreaseSelection();
            
            // Wraps backward: with 3 options, index 0 steps to 2.
            if (_currentIndex - 1 < 0)
            {
                _currentIndex = _options.Count - 1;
            }
            else
            {
                _currentIndex--;
            }
            
            _currentOption = _options[_currentIndex];
            
            if (!_AnimateOut)
            {
                UpdateLabel();
            }
        }
    }
}
