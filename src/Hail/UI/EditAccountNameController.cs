/*
 * Lets the player confirm or change their account nickname. Init keeps the part of the current
 * nickname before '#' as the previous name, blanking it for names starting with "Guest". It sizes
 * the input from gamedata limits and wires live validation, and TextValueChanged enables the
 * confirm button only for valid, non-empty text. OnConfirmUsername branches on empty, unchanged or
 * changed text and confirms through alerts; a changed name is sent to the server first. Each
 * completed path ends in OnUsernameValidated, which calls the stored callback, broadcasts the
 * confirmed event and closes the window.
 */
using Hail.UI;
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class EditAccountNameController : WindowController
	{
		[SerializeField]
		private ButtonBaseController _ConfirmButton;

		[SerializeField]
		private TextInputController _UsernameInputField;

		[SerializeField]
		private TextValidationController _TextValidator;

		private Action<string> _onUsernameSelected;

		private string _previousUsername;

		protected override void Start()
		{
			base.Start();
			// Gives the window a no-op callback, so it works without a caller. A later Init call
			// replaces it and re-reads the nickname.
			Init((string username) =>
			{
			});
		}

		public void Init(Action<string> onUsernameSelected)
		{
			_onUsernameSelected = onUsernameSelected;
			// Only the text before the first '#' is treated as the name. For example, "Ann#1234"
			// gives "Ann", and a name without '#' is kept whole.
			string[] array = ClientManager.Instance.User.Nickname.Split(new char[] { '#' });
			_previousUsername = array[0];

			// Get username max length
			int maxLength = GamedataManager.Instance.Gamedata.Constants.GetUsernameMaxLength();
			_UsernameInputField.SetMaxText(maxLength);

			// Allow grandfathered in username lengths past the character limit
			if (_previousUsername.Length > maxLength)
			{
				// The input limit is raised to fit an existing longer name. The validator below
				// still uses maxLength, so an edited version is checked against the normal limit,
				// while the unchanged name stays allowed.
				_UsernameInputField.SetMaxText(_previousUsername.Length);
			}

			TextValidationController.Config validateConfig = new TextValidationController.Config()
			{
				RegexPattern = GamedataManager.Instance.Gamedata.Constants.GetUsernameRegexExpression(),
				MinCharacters = GamedataManager.Instance.Gamedata.Constants.GetUsernameMinLength(),
				MaxCharacters = maxLength,
				EmptyFieldMessageID = "ID_17_NAME_WARNING_EMPTY"
			};

			// Don't autofill guest usernames
			if (!string.IsNullOrEmpty(_previousUsername) && _previousUsername.StartsWith("Guest"))
			{
				// With a guest name the field starts empty, so the confirm button starts disabled
				// until something is typed.
				_previousUsername = string.Empty;
			}

			_UsernameInputField.SetCurrentText(_previousUsername);
			// Without a validator the button state is never refreshed here, and IsValid treats any
			// text as valid.
			if (_TextValidator != null)
			{
				_TextValidator.Init(validateConfig);
				_UsernameInputField.RegisterOnValueChanged(TextValueChanged);
				// Runs once so the button matches the prefilled text.
				TextValueChanged();
			}
		}

		private void TextValueChanged()
		{
			if (!UsernameChanged())
			{
				// If the username is unchanged, no need to trigger text field validation (it should always be valid)
				_TextValidator.OverrideValid(true);
			}
			else
			{
				_TextValidator.OnValueChanged(_UsernameInputField.GetCurrentText());
			}

			// Empty text keeps the button disabled even when the validator accepts it.
			if (IsValid() && !UsernameEmpty())
			{
				_ConfirmButton.SetState(ButtonState.ACTIVE, true);
			}
			else
			{
				_ConfirmButton.SetState(ButtonState.DISABLED, true);
			}
		}

		public void OnConfirmUsername()
		{
			if (UsernameEmpty())
            {
				// Empty text still completes the flow: the alert's continue action reports null,
				// the same as an unchanged name.
				Alert.Config alertConfig = new Alert.Config()
				{
					Title = LocalizationManager.Instance.Localize("ID_GLOBAL_WARNING_TITLE"),
					Message = LocalizationManager.Instance.Localize("ID_17_NAME_WARNING_EMPTY_MESSAGE"),
					UILayer = UILayer.POPUP,
					ButtonInfo = new List<string>()
					{
						LocalizationManager.Instance.Localize("ID_BUTTON_CONTINUE")
					},
					WindowActions = new List<Action>()
					{
						() =>
							{
								OnUsernameValidated(null);
							}
					}
				};
				Alert.Show(alertConfig);
			}
			else if (!UsernameChanged())
			{
				// Username was unchanged
				ShowUsernameConfirmation(() =>
				{
					OnUsernameValidated(null);
				});
			}
			else
			{
				// Username was changed
				Action useNewUsernameAction = () =>
				{
					// Validity is checked again at the moment the player says yes, using the
					// field's text at that time.
					if (IsValid())
					{
						ClientManager.Instance.UserService.SetNickname(_UsernameInputField.GetCurrentText(), (err) =>
						{
							// On a server error nothing is reported, and the window stays open for
							// another try.
							if (err == null)
							{
								OnUsernameValidated(_UsernameInputField.GetCurrentText());
							}
						});
					}
					else
					{
						ShowUsernameInvalidAlert();
					}
				};
				ShowUsernameConfirmation(useNewUsernameAction);
			}
		}

		private void ShowUsernameConfirmation(Action confirmAction, Action cancelAction = null)
		{
			// Buttons and actions are paired by position: yes runs confirmAction and no runs
			// cancelAction, which is null unless one is passed.
			Alert.Show(new Alert.Config()
			{
				Title = LocalizationProvider.Localize("ID_CONFIRM_NICKNAME_TITLE"),
				Message = string.Format(LocalizationProvider.Localize("ID_CONFIRM_NICKNAME_DESC_FORMAT"), _UsernameInputField.GetCurrentText()),
				UILayer = UILayer.POPUP,
				ButtonInfo = new List<string>()
				{
					LocalizationProvider.Localize("ID_BUTTON_YES"),
					LocalizationProvider.Localize("ID_BUTTON_NO")
				},
				WindowActions = new List<Action>()
				{
					confirmAction,
					cancelAction
				}
			});
		}

		private void ShowUsernameInvalidAlert()
		{
			Alert.Config alertConfig = new Alert.Config()
			{
				Title = LocalizationManager.Instance.Localize("ID_17_USERNAME_INVALID_TITLE"),
				Message = LocalizationManager.Instance.Localize("ID_17_USERNAME_INVALID_TEXT"),
				UILayer = UILayer.POPUP
			};
			Alert.Show(alertConfig);
		}

		// Username is null if it's unchanged, or the new username if it's changed
		private void OnUsernameValidated(string username)
		{
			if (_onUsernameSelected != null)
			{
				_onUsernameSelected(username);
			}
			// Broadcast on every completed path, whether the name changed or not.
			GameEventsManager.Instance.BroadcastMessage("FTE_PVP_USERNAME_CONFIRMED");
			Close();
		}

		private bool IsValid()
		{
			return _TextValidator == null || _TextValidator.IsValid();
		}

		private bool UsernameEmpty()
        {
			return string.IsNullOrEmpty(_UsernameInputField.GetCurrentText());
        }

		private bool UsernameChanged()
		{
			// Empty text counts as unchanged. The comparison is case-sensitive, so "ann" against a
			// previous "Ann" counts as a change.
			return !string.IsNullOrEmpty(_UsernameInputField.GetCurrentText()) && !_UsernameInputField.GetCurrentText().Equals(_previousUsername);
		}
	}
}
