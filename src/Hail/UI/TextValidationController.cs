/*
 * Validates entered text against a configurable length range and regular expression. It shows a
 * localized warning for the first failing check and tints the validated text with a default or
 * invalid color. Init must run first: it stores the Config and compiles its pattern, falling back
 * to an alphanumeric pattern. OnValueChanged validates each new value, and OverrideValid lets
 * callers set the result and feedback directly.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Hail.UI
{
    public class TextValidationController : MonoBehaviour
    {
        public TextController TextToValidate;
        public TextMeshProUGUI WarningText;
        public Color DefaultTextColor;
        public Color InvalidTextColor;

        /// <summary>
        /// Anchored only at the start, so "ab!" passes because "ab" matches, while "!ab" fails.
        /// </summary>
        private const string DEFAULT_REGEX_PATTERN = "^[a-zA-Z0-9]+";
        private Config _config;
        private bool _isValid;
        private Regex _validationRegex;

        /// <summary>
        /// Validate reads _config, so calling OnValueChanged before Init throws on the length
        /// check.
        /// </summary>
        public void Init(Config feedbackConfig)
        {
            _config = feedbackConfig;
            if (IsValidRegex(_config.RegexPattern))
            {
                _validationRegex = new Regex(_config.RegexPattern);
            }
            else
            {
                _validationRegex = new Regex(DEFAULT_REGEX_PATTERN);
            }
        }

        /// <summary>
        /// Skips validation entirely and always uses the fixed username-invalid message when valid
        /// is false.
        /// </summary>
        public void OverrideValid(bool valid)
        {
            _isValid = valid;

            if (valid)
            {
                ShowWarning(false, string.Empty);
            }
            else
            {
                ShowWarning(true, LocalizationManager.Instance.Localize("ID_17_USERNAME_INVALID_TEXT"));
            }

            ColorFeedback(valid);
        }

        public void OnValueChanged(string text)
        {
            _isValid = Validate(text);
            ColorFeedback(_isValid);
        }

        public bool IsValid()
        {
            return _isValid;
        }

        private bool Validate(string text)
        {
            // Without a target, the text counts as invalid, and no warning or color change is
            // shown.
            if(TextToValidate == null)
            {
                return false;
            }

            if(string.IsNullOrEmpty(text))
            {
                ShowWarning(true, LocalizationManager.Instance.Localize(_config.EmptyFieldMessageID));
                return false;
            }

            // Both bounds are inclusive. With Min 3 and Max 12, "ab" fails, and "abc" and 12
            // characters pass.
            if(text.Length < _config.MinCharacters || text.Length > _config.MaxCharacters)
            {
                // The localized string is expected to have {0} and {1} placeholders, which receive
                // the minimum and maximum.
                ShowWarning(true, string.Format(LocalizationManager.Instance.Localize("ID_17_NAME_WARNING_LENGTH")
                    , _config.MinCharacters, _config.MaxCharacters));
                return false;
            }

            if (_validationRegex != null)
            {
                if (!_validationRegex.IsMatch(text))
                {
                    ShowWarning(true, LocalizationManager.Instance.Localize("ID_17_NAME_WARNING_INVALID_CHARACTERS"));
                    return false;
                }
            }

            // The warning is hidden only when every check passes. Each failure returns after
            // showing its own message, so only the first failing check is reported.
            ShowWarning(false, string.Empty);
            return true;
        }

        private void ColorFeedback(bool valid)
        {
            if (valid)
            {
                if(TextToValidate != null)
                {
                    TextToValidate.color = DefaultTextColor;
                }
            }
            else
            {
                if(TextToValidate != null)
                {
                    TextToValidate.color = InvalidTextColor;
                }
            }
        }

        private void ShowWarning(bool show, string text)
        {
            if(WarningText != null)
            {
                WarningText.text = text;
                WarningText.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Tests the pattern by matching it against an empty string. Bad syntax raises
        /// ArgumentException, which is mapped to false.
        /// </summary>
        private static bool IsValidRegex(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }

            try
            {
                Regex.Match("", pattern);
            }
            catch (System.ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Defaults: no pattern, so the fallback is used; a length of 0 to 500; and a generic
        /// empty-field message id.
        /// </summary>
        public class Config
        {
            public string RegexPattern;
            public int MinCharacters;
            public int MaxCharacters = 500;
            public string EmptyFieldMessageID = "ID_GLOBAL_WARNING_EMPTY_FIELD";
        }
    }
}
