/*
 * Pop-up for renaming a deck. Init fills a text field with the current name, applies length and
 * pattern limits read from the game data's guild-name constants, and wires validation so the
 * confirm button is enabled only for a valid, non-empty entry. On confirm, an empty name shows a
 * warning and then reports null. An unchanged name reports the old name without a server call. A
 * changed, valid name is sent to CardManager, and the new name is reported only after the request
 * succeeds. Each reported outcome goes through the stored callback and then closes the window.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using UnityEngine;
using Alert = BELNEZA.Keystone.UI.Alert;

namespace Hail.UI
{
    public class DeckEditNamePopupController : WindowController
    {
        [SerializeField] private ButtonBaseController _ConfirmButton;
        [SerializeField] private TextInputController _TextInputField;
        [SerializeField] private TextValidationController _TextValidator;

        
        /// <summary>
        /// Receives the final name, or null when the user confirms an empty field and accepts the
        /// warning.
        /// </summary>
        private Action<string> _onTextSelected;
        private string _previousText;
        private int _deckId;

        public void Init(int deckId, string currentName, Action<string> onNameSelected)
        {
            _onTextSelected = onNameSelected;
            _previousText = currentName;
            _deckId = deckId;

            // Example: with a limit of 20 and a current name of 25 characters, the field's limit
            // is raised to 25 so the old name fits, while the validator below still checks against
            // 20.
            int maxLength = GamedataProvider.Gamedata.Constants.GetGuildNameMaxLength();
            
            _TextInputField.SetMaxText(maxLength);
            
            if (!string.IsNullOrEmpty(_previousText))
            {
                if (_previousText.Length > maxLength)
                {
                    _TextInputField.SetMaxText(_previousText.Length);
                }
            }

            TextValidationController.Config textValidatorConfig = new TextValidationController.Config()
            {
                RegexPattern = GamedataProvider.Gamedata.Constants.GetGuildNameRegexExpression(),
                MinCharacters = GamedataProvider.Gamedata.Constants.GetGuildNameMinLength(),
                MaxCharacters = maxLength,
                EmptyFieldMessageID = "ID_17_NAME_WARNING_EMPTY"
            };

            _TextInputField.SetCurrentText(_previousText);

            if (_TextValidator != null)
            {
                _TextValidator.Init(textValidatorConfig);
                _TextInputField.RegisterOnValueChanged(TextValueChanged);
                // TextValueChanged uses the validator, so it runs only when there is one.
                TextValueChanged();
            }
        }

        /// <summary>
        /// An unchanged name is forced valid, so an existing name that the current rules would
        /// reject still leaves confirm enabled.
        /// </summary>
        private void TextValueChanged()
        {
            // Text has not changed from when we opened, skip validation
            if (!TextChanged())
            {
                _TextValidator.OverrideValid(true);
            }
            else
            {
                _TextValidator.OnValueChanged(_TextInputField.GetCurrentText());
            }

            if (IsValid() && !TextEmpty())
            {
                _ConfirmButton.SetState(ButtonState.ACTIVE);
            }
            else
            {
                _ConfirmButton.SetState(ButtonState.DISABLED);
            }
        }

        public void OnConfirmText()
        {
            if (TextEmpty())
            {
                // Confirmed but no name is given, give warning
                Alert.Config config = new Alert.Config()
                {
                    Title = LocalizationManager.Instance.Localize("ID_GLOBAL_WARNING_TITLE"),
                    Message = LocalizationManager.Instance.Localize("ID_17_NAME_WARNING_EMPTY_MESSAGE"),
                    UILayer = UILayer.POPUP,
                    ButtonInfo = new List<string>() {LocalizationManager.Instance.Localize("ID_BUTTON_CONTINUE")},
                    WindowActions = new List<Action>()
                    {
                        () =>
                        {
                            // Continuing past the warning reports null and closes the popup.
                            OnTextValidated(null);
                        }
                    }
                };
                
                Alert.Show(config);
            }
            else if (!TextChanged())
            {
                // Text not changed, skip API and just close
                OnTextValidated(_previousText);
            }
            else if (IsValid())
            {
                // On an error the callback is not invoked, and the popup stays open with the typed
                // text.
                CardManager.Instance.ChangeNameForDeck(_deckId, _TextInputField.GetCurrentText(), (err) =>
                {
                    if (err == null)
                    {
                        OnTextValidated(_TextInputField.GetCurrentText());
                    }
                });
            }
            else
            {
                // Reached when the name changed but failed validation.
                ShowTextInvalidAlert();
            }
        }

        private void ShowTextInvalidAlert()
        {
            Alert.Config config = new Alert.Config()
            {
                Title = LocalizationManager.Instance.Localize("ID_DECK_NAME_INVALID_HEADER"),
                Message = LocalizationManager.Instance.Localize("ID_DECK_NAME_INVALID_TEXT"),
                UILayer = UILayer.POPUP
            };
                
            Alert.Show(config);
        }

        /// <summary>
        /// Every exit path that reports a result also closes the window.
        /// </summary>
        private void OnTextValidated(string text)
        {
            if (_onTextSelected != null)
            {
                _onTextSelected.Invoke(text);
            }

            Close();
        }

        private bool IsValid()
        {
            // Without a validator, any text counts as valid.
            return _TextValidator == null || _TextValidator.IsValid();
        }

        private bool TextEmpty()
        {
            return String.IsNullOrEmpty(_TextInputField.GetCurrentText());
        }

        private bool TextChanged()
        {
            // Compares with the name given to Init, so typing the original name back counts as
            // unchanged.
            return !_TextInputField.GetCurrentText().Equals(_previousText);
        }
    }
}
