/*
 * Fills an alert window from an Alert.Config and wires its buttons. SetUp sets the title and
 * message and hides every button. It then shows and labels one button per ButtonInfo entry, or a
 * single localized continue button when there are no actions. It then calls SetUpActions, which
 * replaces each button's listeners so that a click runs its action, if any, and always closes.
 * Close forwards the OnClose stored by SetUp to the base window close.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;
using Hail.UI;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{
	public class AlertController : Hail.UI.WindowController
	{
		public  List<ButtonBaseController>	ActionButtons;
		public 	GameObject  				CloseButton;
		public 	TextMeshProUGUI 			Title;
		public	TextMeshProUGUI 			Message;

		public 	Action						OnClose;

		/// <summary>
		/// When WindowActions is non-null, ButtonInfo must also be non-null and have no more
		/// entries than ActionButtons, because it is indexed straight into ActionButtons.
		/// </summary>
		public virtual void SetUp(Alert.Config config)
		{
			Title.text 	= config.Title;
			Message.text 	= config.Message;

			//Deactivate all buttons and activate as needed
			for (int i = 0; i < ActionButtons.Count; i++)
			{
				ActionButtons[i].gameObject.SetActive(false);
			}

			// Set up buttons and actions
			if (config.WindowActions != null)
			{
				for (int i = 0; i < config.ButtonInfo.Count; i++)
				{
					ButtonBaseController buttonController = ActionButtons[i];

					//Activate Button
					buttonController.gameObject.SetActive(true);
					//Set Button Text
					TextMeshProUGUI buttonText = buttonController.GetComponentInChildren<TextMeshProUGUI>();
					buttonText.text = config.ButtonInfo[i];
				}
			}
			else
			{
				//there are no actions
				//default to one button
				if (ActionButtons.Count > 0)
				{
					ButtonBaseController buttonController = ActionButtons[0];
					//Activate Button
					buttonController.gameObject.SetActive(true);
					//Set Button Text
					TextMeshProUGUI buttonText = buttonController.GetComponentInChildren<TextMeshProUGUI>();
					// With no actions, only the first button is shown, and SetUpActions later
					// gives it a listener that only closes.
					buttonText.text = LocalizationManager.Instance.Localize("ID_BUTTON_CONTINUE");
				}
			}

			if (CloseButton != null)
			{
				CloseButton.SetActive(false);
				CloseButton.SetActive(config.ShowClose);
			}

			SetUpActions(config.WindowActions);

			OnClose = config.OnClose;
		}


		public void SetUpActions(List<Action> windowActions)
		{
			//Setup button actions
			for (int i = 0; i < ActionButtons.Count; i++)
			{
				//Remove default listener
				ActionButtons[i].onClick.RemoveAllListeners();

				// Example: with three buttons and two actions, buttons 0 and 1 run their action
				// and then close, while button 2 only closes.
				if (windowActions != null && i < windowActions.Count)
				{
					// Copies the loop index so that each lambda captures its own value instead of
					// the shared loop variable.
					int index = i;
					// A null entry in the list skips the action but still closes the window.
					ActionButtons[i].onClick.AddListener(() => { if (windowActions[index] != null) { windowActions[index]();} Close(); });
				}
				else
				{
					//hide the window
					ActionButtons[i].onClick.AddListener(Close);
				}
			}
		}


		public override void Close()
		{
			Close(OnClose);
		}
	}

}
