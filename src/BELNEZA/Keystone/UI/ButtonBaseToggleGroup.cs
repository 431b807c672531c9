/*
 * Turns a list of ButtonBaseControllers into a single-select group. Clicking a button selects it,
 * marks it SELECTED and returns the previously selected button to ACTIVE. An optional delegate can
 * veto a selection through ValidateSelection and is told of every click through OnButtonSelected.
 * Init stores the list and delegate, adds a click listener to each button and clicks the default
 * index. Start does the same with the serialized list when _SetupOnStart is set and no list has
 * been given yet.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BELNEZA.Keystone.UI
{
    public class ButtonBaseToggleGroup : MonoBehaviour
    {
        [SerializeField]
        private List<ButtonBaseController> _Buttons;

        [SerializeField]
        private bool _SetupOnStart = false;

        protected IButtonBaseToggleGroupDelegate _delegate;
        protected List<ButtonBaseController> _buttons;
        /// <summary>
        /// Starts at 0, so before any selection the first button already counts as selected, even
        /// though its state is not SELECTED.
        /// </summary>
        private int _selectedBtn;

        public int SelectedButton { get { return _selectedBtn; } }

        public int ButtonCount { get { return _buttons.Count; } }

        void Start()
        {
            //Initialization through unity
            if (_SetupOnStart && _Buttons != null && _Buttons.Count > 0 && (_buttons == null || _buttons.Count <= 0))
            {
                Init(_Buttons, null);
            }
        }

        public void Init(List<ButtonBaseController> buttons, IButtonBaseToggleGroupDelegate del, int defaultSelected = 0)
        {
            _delegate = del;
            _buttons = buttons;

            Setup();
            ClickButton(defaultSelected);
        }

        public void Init(IButtonBaseToggleGroupDelegate del, int defaultSelected = 0)
        {
            _delegate = del;
            _buttons = _Buttons;

            Setup();
            ClickButton(defaultSelected);
        }


        private void Setup()
        {
            foreach (var btn in _buttons)
            {
                btn.onClick.AddListener(() => { OnButtonClick(btn); });
            }
        }

        private bool ValidIndex(int index)
        {
            return index >= 0 && index < _buttons.Count;
        }

        private void OnButtonClick(ButtonBaseController button)
        {
            // IndexOf returns -1 for a button that is not in the current list, and SelectButton
            // then rejects it through ValidIndex.
            int index = _buttons.IndexOf(button);

            SelectButton(index);

            // The delegate is told of the click even when SelectButton ignored or rejected it, for
            // example a click on the button that is already selected.
            if (_delegate != null)
                _delegate.OnButtonSelected(index, button);
        }

        public void SelectButton(int index)
        {
            // Re-selecting the current index only reapplies SELECTED if the button lost it, for
            // example after a disable reset it to NONE. This is also how Init's default click at
            // index 0 marks the first button, because _selectedBtn already equals 0, and
            // ValidateSelection is not asked in that case.
            if (_selectedBtn == index && _buttons[_selectedBtn].state != ButtonState.SELECTED)
            {
                _buttons[_selectedBtn].SetState(ButtonState.SELECTED);
            }
            else if (!ValidIndex(index) || _selectedBtn == index)
            {
                return;
            }
            else if (_delegate != null && !_delegate.ValidateSelection(index, _buttons[index]))
            {
                return;
            }
            else
            {
                // Checks the old index before returning that button to ACTIVE.
                if (ValidIndex(_selectedBtn))
                {
                    _buttons[_selectedBtn].SetState(ButtonState.ACTIVE);
                }

                _selectedBtn = index;
                _buttons[_selectedBtn].SetState(ButtonState.SELECTED);
            }
        }

        public void ClickButton(int index)
        {
            OnButtonClick(_buttons[index]);
        }

        public void ResetStates()
        {
            // Reapplies SELECTED or ACTIVE to every button, for example after their own states
            // were reset to NONE by being disabled.
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].SetState(i == _selectedBtn ? ButtonState.SELECTED : ButtonState.ACTIVE);
            }
        }
    }
}
