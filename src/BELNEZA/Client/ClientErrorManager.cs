/*
 * Turns request failures into one error popup plus a forced disconnect and, once the player
 * confirms, tears down session state and returns to the title screen. HandleFatalError is guarded
 * by the static FatalErrorActive flag, so only one fatal popup is up at a time. Only OnConfirmQuit
 * clears that flag again. A static counter tracks fatal errors since the last ResetErrorCounter
 * call, and from the third one on, a server loading view is held for 15 seconds before the popup
 * appears. HandleError(ResponseError) sends status codes of 500 and above down the fatal path.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using Hail.UI;

namespace BELNEZA.Client
{
	public class ClientErrorManager : MonoBehaviour
	{
		public static bool FatalErrorActive = false;

		private static int _errorsReceived;

		public static void ResetErrorCounter()
		{
			_errorsReceived = 0;
		}

		public static void HandleFatalError(string message)
		{
			// While a fatal popup is pending, later fatal errors are dropped, not queued, and they
			// do not increment the counter.
			if (FatalErrorActive)
			{
				return;
			}

			// Pausing AI and closing these four UI layers happens only when an AISystem instance
			// exists; the popup and disconnect below run either way.
			if (BELNEZA.Simulation.AISystem.Instance != null)
			{
				BELNEZA.Simulation.AISystem.Instance.PauseAI();
				Hail.UI.WindowsManager.CloseAllOnLayer(Hail.UI.UILayer.DIALOGUE);
				Hail.UI.WindowsManager.CloseAllOnLayer(Hail.UI.UILayer.POPUP);
				Hail.UI.WindowsManager.CloseAllOnLayer(Hail.UI.UILayer.OVERLAY);
				Hail.UI.WindowsManager.CloseAllOnLayer(Hail.UI.UILayer.BATTLE);
			}

			// The counter only grows here and only returns to zero through ResetErrorCounter.
			_errorsReceived++;
			FatalErrorActive = true;

			Action handleError = delegate
			{
				Hail.UI.WindowsManager.HideLoading(Hail.UI.LoadingViewType.UI);
				ShowErrorMessage("ID_GLOBAL_ERROR", message, "ID_BUTTON_CONTINUE", OnConfirmQuit);
				// The disconnect runs as soon as the popup is shown, and OnConfirmQuit runs it
				// again when the button is pressed.
				ForceDisconnect();
			};

			// For example, on the third fatal error since a reset, _errorsReceived becomes 3, so
			// the server loading view stays up for 15 seconds before the popup; the first and
			// second errors show it at once.
			if (_errorsReceived >= 3)
			{
				Hail.UI.WindowsManager.ShowLoading(Hail.UI.LoadingViewType.SERVER, true);
				OZ.GameplayUtility.Delay((MonoBehaviour)null, 15f, delegate
				{
					Hail.UI.WindowsManager.HideLoading(Hail.UI.LoadingViewType.SERVER);
					handleError();
				});
			}
			else
			{
				handleError();
			}
		}

		private static void ForceDisconnect()
		{
			ClientManager.Instance.Disconnect(false);
			ClientManager.Instance.Close();
			ClientManager.Instance.StopHeartbeat();

			if (ClientManager.Instance.Client != null)
			{
				ClientManager.Instance.Client.CancelPendingRequests();
			}

			ClientManager.Instance.StopRequestTimer();

			if (AuthenticationManager.Instance != null)
			{
				AuthenticationManager.Instance.initialized = false;
			}

			BELNEZA.FTE.FtueManager.ForceCleanUp();
		}

		public static void ShowErrorMessage(string message)
		{
			ShowErrorMessage("ID_GLOBAL_ERROR", message, "ID_BUTTON_CONTINUE", delegate
			{
			});
		}

		private static void ShowErrorMessage(string title, string message, string button, Action callback)
		{
			string localizedTitle = LocalizationManager.Instance.Localize(title);
			string localizedMessage = LocalizationManager.Instance.Localize(message);
			string localizedButton = LocalizationManager.Instance.Localize(button);

			BELNEZA.Keystone.UI.Alert.Config config = new BELNEZA.Keystone.UI.Alert.Config
			{
				Title = localizedTitle,
				Message = localizedMessage,
				ShowClose = false,
				WindowActions = new List<Action> { callback },
				ButtonInfo = new List<string> { localizedButton },
				PrefabName = "Hail/0.0_Global/GlobalPopup"
			};

			BELNEZA.Keystone.UI.Alert.Show(config);
		}

		public static void OnConfirmQuit()
		{
			ForceDisconnect();
			// Clearing the flag here is what lets the next HandleFatalError call show a popup
			// again.
			FatalErrorActive = false;

			if (HailGame.Instance != null)
			{
				HailGame.Instance.CleanUp(false);
			}

			// The flag is set before the mode switch or refresh below, so it is already in place
			// when the title screen mode starts or refreshes.
			TitleScreenController.autoLogin = true;

			if (GameModeManager.Instance != null)
			{
				if (GameModeManager.Instance.CurrentModeType != GameModeManager.GameModeType.TitleScreenMode)
				{
					GameModeManager.Instance.SetMode(GameModeManager.GameModeType.TitleScreenMode, null, null, true);
				}
				else
				{
					// When already on the title screen, the mode object is sent "Refresh" instead
					// of switching modes; DontRequireReceiver avoids an error if nothing handles
					// it.
					GameModeManager.Instance.GameModeObject.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
				}
			}

			if (ChatManager.Instance != null)
			{
				ChatManager.Instance.ResetChatConnection();
			}

			if (CardManager.Instance != null)
			{
				CardManager.Instance.ClearCardsAndDecks();
			}
		}

		public static void HandleError(string msg)
		{
		}

		public static void HandleError(ResponseError res)
		{
			// For example, a 503 goes to HandleFatalError and a 404 goes to the string overload,
			// each with the error's message.
			if (res.statusCode >= 500)
			{
				HandleFatalError(res.message);
			}
			else
			{
				HandleError(res.message);
			}
		}
	}
}
