/*
 * Wraps a serialized InputField, caches its text and forwards value-change and end-edit events to
 * one registered callback each.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{
    public class TextInputController : MonoBehaviour
    {
        [SerializeField]
        private InputField _InputField;

        /// <summary>
        /// Updated only by ValueHasChanged and ClearText. After SetCurrentText, GetCurrentText
        /// returns the new value only once ValueHasChanged has run.
        /// </summary>
        private string _currentText;

        private Action _onEndEdit;
        private Action _onValueChanged;

        public string GetCurrentText()
        {
            return _currentText;
        }

        public void SetCurrentText(string value)
        {
            if(_InputField != null)
            {
                _InputField.text = value;
            }
        }

        public void ValueHasChanged()
        {
            _currentText = _InputField.text;

            if (_onValueChanged != null)
            {
                _onValueChanged();
            }
        }

        public void OnEndEditText()
        {
            // Edits ended by a cancel never reach the end-edit callback.
            if (_InputField.wasCanceled)
            {
                return;
            }

            if (_onEndEdit != null)
            {
                _onEndEdit();
            }
        }

        public void FocusOnInputField()
        {
            _InputField.ActivateInputField();
        }

        /// <summary>
        /// Holds one callback at a time. Registering again replaces the earlier one, and passing
        /// null disables it.
        /// </summary>
        public void RegisterOnEndEdit(Action onEndEdit)
        {
            _onEndEdit = onEndEdit;
        }

        public void RegisterOnValueChanged(Action onValueChanged)
        {
            _onValueChanged = onValueChanged;
        }

        public void SetMaxText(int max)
        {
            _InputField.characterLimit = max;
        }

        /// <summary>
        /// Clears the cache first so it is already empty if the text change triggers
        /// ValueHasChanged.
        /// </summary>
        public void ClearText()
        {
            _currentText = string.Empty;
            _InputField.text = string.Empty;
        }
    }
}
