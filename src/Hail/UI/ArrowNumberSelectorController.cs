/*
 * An arrow selector over an integer range. Each arrow step adds or subtracts _IncrementAmount,
 * jumps to the opposite bound when it would pass one, shows the number as the current option and
 * then calls the optional onChange. Init sets the range and the start value. If Init has not run
 * by Start, it is called with the current fields, 0 to 250000.
 */
using System;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
    public class ArrowNumberSelectorController : ArrowSelectorController
    {
        // Private
        [SerializeField] private int _IncrementAmount = 25;
        private int _maxAmount = 250000;
        
        private int _minAmount;
        private int _currentAmount;
        private Action _onChange;
        
        private bool _initialized;

        private void Start()
        {
            // Default Value if Init was never called
            if (!_initialized)
            {
                Init(_minAmount, _maxAmount);
            }
        }

        public void Init(int minValue, int maxValue, int startValue = -1, Action onChange = null)
        {
            _minAmount = minValue;
            _maxAmount = maxValue;
            _onChange = onChange;

            // The lower bound is exclusive and the upper bound inclusive, so the -1 default falls
            // back to min.
            if (startValue > _minAmount && startValue <= _maxAmount)
            {
                SetSelection(startValue);
            }
            else
            {
                SetSelection(_minAmount);
            }

            _initialized = true;
        }
        
        public int GetCurrentAmount()
        {
            return this._currentAmount;
        }

        public void SetSelection(int amount)
        {
            // Takes the amount as given, with no range check, and does not call onChange.
            _currentAmount = amount;
            _currentOption = _currentAmount.ToString();
            
            UpdateLabel();
        }

        protected override void IncreaseSelection()
        {
            base.IncreaseSelection();

            // The wrap goes to the bound and does not carry the remainder. With min 0, max 100 and
            // step 25, 100 goes to 0, and 90 also goes to 0 because 115 is above 100.
            if (_currentAmount + _IncrementAmount > _maxAmount)
            {
                _currentAmount = _minAmount;
            }
            else
            {
                _currentAmount += _IncrementAmount;
            }
            
            _currentOption = _currentAmount.ToString();
            
            if (!_AnimateOut)
            {
                UpdateLabel();
            }
            
            // Runs after every arrow step, wraps included, and after the label is updated.
            if (_onChange != null)
            {
                _onChange();
            }
        }

        protected override void DecreaseSelection()
        {
            base.DecreaseSelection();

            // Likewise, with min 0, max 100 and step 25, 10 goes to 100 because -15 is below 0.
            if (_currentAmount - _IncrementAmount < _minAmount)
            {
                _currentAmount = _maxAmount;
            }
            else
            {
                _currentAmount -= _IncrementAmount;
            }
            
            _currentOption = _currentAmount.ToString();
            
            if (!_AnimateOut)
            {
                UpdateLabel();
            }
            
            if (_onChange != null)
            {
                _onChange();
            }
        }
    }
}
