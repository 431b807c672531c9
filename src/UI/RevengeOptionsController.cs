/*
 * Runs the post-battle revenge flow for both players. A private state machine drives it, and
 * revenge messages for the current match ID travel through the PvP service. The loser may request
 * revenge; the winner gets a confirm popup and answers with accept or decline. After an accept,
 * both sides open a deck confirm popup, and pressing fight sends a start message; the loser first
 * creates a direct battle request and attaches its match code to that message. The winner counts
 * start messages and, once two have arrived and a code is known, accepts the direct battle;
 * match-found then starts the game through a transition mode. Init must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hail.UI;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;
using UnityEngine;

namespace UI
{
    public class RevengeOptionsController : MonoBehaviour
    {
        [SerializeField]
        GameObject RevengeButton;

        [SerializeField]
        GameObject ContinueButton;

        [SerializeField]
        GameObject EmoteButton;

        [SerializeField]
        TimerWidgetController timer;

        /// <summary>
        /// The wire values of the messages. OnRevengeMessage matches incoming text against exactly
        /// these strings.
        /// </summary>
        const string REVENGE_MESSAGE_REQUEST = "REQUEST_REVENGE";
        const string REVENGE_MESSAGE_RESPONSE_ACCEPT = "RESPONSE_REVENGE_ACCEPT";
        const string REVENGE_MESSAGE_RESPONSE_DECLINE = "RESPONSE_REVENGE_DECLINE";
        const string REVENGE_MESSAGE_START = "START_REVENGE";

        BELNEZA.Keystone.Services.ITimeProvider _timeProvider;
        BELNEZA.Keystone.Services.ITimeProvider TimeProvider
        {
            get
            {
                if (_timeProvider == null)
                {
                    _timeProvider = ServiceLocator.Get<BELNEZA.Keystone.Services.ITimeProvider>();
                }
                return _timeProvider;
            }
        }

        /// <summary>
        /// The loser goes NONE, then LOSER_WAITING_RESPONSE, then DECK_SELECTION, then
        /// READY_TO_FIGHT. The winner goes NONE, then WINNER_SUBMITTING_RESPONSE, then
        /// WINNER_RESPONSE_SUBMITTED, then DECK_SELECTION, then READY_TO_FIGHT. A decline, a
        /// request timeout or Continue leads to TERMINAL.
        /// </summary>
        private enum State
        {
            NONE,
            LOSER_WAITING_RESPONSE,
            WINNER_SUBMITTING_RESPONSE,
            WINNER_RESPONSE_SUBMITTED,
            DECK_SELECTION,
            READY_TO_FIGHT,
            TERMINAL
        }
        private State CurrentState = State.NONE;

        private string _matchId;
        private bool _isInitialized = false;
        /// <summary>
        /// Counts START messages received. It is capped at two.
        /// </summary>
        private int _playersReady = 0;
        private bool _isWinner;

        /// <summary>
        /// Keeps the last non-empty match code seen in a START message. The winner needs it to
        /// accept the direct battle.
        /// </summary>
        private string _matchCode = string.Empty;

        private BattleConfirmPopupController _confirmPopup;

        public void Init(bool isWinner)
        {
            _isWinner = isWinner;
            // Read once here, so a current match must exist when Init is called.
            _matchId = ClientManager.Instance.HailPVPService.CurrentMatch.match_id;
            SubscribeToRevengeMessages();
            ConfigureDefaultState();
            _isInitialized = true;
        }

        private void ConfigureDefaultState()
        {
            // Both buttons start disabled. Continue is enabled after three seconds only if the
            // state is still NONE, so the delayed enable does nothing once a revenge flow has
            // begun.
            RevengeButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);
            ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);

            if (!_isWinner)
            {
                // Only the loser gets an active revenge button.
                RevengeButton.SetActive(true);
                RevengeButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);

                // Wait 3 seconds on continue before active it.
                Action waitForContinueActive = () =>
                {
                    if (CurrentState == State.NONE)
                    {
                        ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                    }
                };
                DelayedAction(waitForContinueActive, 3);
            }
            else if (_isWinner) 
            {
                // Wait 3 seconds on continue before active it.
                Action waitForContinueActive = () =>
                {
                    if (CurrentState == State.NONE)
                    {
                        ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                    }
                };
                DelayedAction(waitForContinueActive, 3);
            }
        }

        public void OnContinueClick()
        {
            // Setting TERMINAL also stops a pending delayed enable, a later revenge click and
            // incoming requests from having any effect.
            CurrentState = State.TERMINAL;
            UnsubscribeToRevengeMessages();
        }


        public void OnRevengeClick() 
        {
            // Revenge can be requested only from NONE, so repeated clicks, or clicks after
            // Continue, are ignored.
            if (CurrentState != State.NONE)
            {
                return;
            }

            CurrentState = State.LOSER_WAITING_RESPONSE;

            // Configure Loser's UI
            RevengeButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);
            ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);

            timer.gameObject.SetActive(true);
            // Gives the winner ten seconds to answer. On expiry, Continue is re-enabled and the
            // state becomes TERMINAL, so a late response is dropped by OnRevengeRequestResponse.
            timer.Init(TimeProvider.GetUTCTime() + 10d, () =>
            {
                ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                timer.TimeLabel.text = LocalizationManager.Instance.Localize("ID_REVENGE_NOT_ACCEPTED");
                CurrentState = State.TERMINAL;
            }, LocalizationManager.Instance.Localize("ID_GLOBAL_WAITINGFOROPPONENT_TIMER"));

            RevengeMessage revengeMessage = new RevengeMessage
            {
                matchId = _matchId,
                message = REVENGE_MESSAGE_REQUEST
            };

            // Only an error is handled here: Continue is re-enabled so the loser can leave, and
            // the state stays LOSER_WAITING_RESPONSE.
            ClientManager.Instance.HailPVPService.SendRevengeMessage(revengeMessage, (ResponseError err, BaseResponseWrapper res) =>
            {
                // Error case only.
                if(err != null)
                {
                    ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                    return;
                }
            });
        }


        void OnAcceptRevengeClick()
        {
            // Accept and decline both require WINNER_SUBMITTING_RESPONSE, so the popup can produce
            // only one answer, whether it comes from a button or from its timeout.
            if (!_isInitialized || CurrentState != State.WINNER_SUBMITTING_RESPONSE)
            {
                return;
            }
            // The winner's deck selector is not opened here. OnRevengeRequestResponse opens it in
            // this state when an accept message arrives through the subscription.
            CurrentState = State.WINNER_RESPONSE_SUBMITTED;
            ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);
            RevengeMessage revengeMessage = new RevengeMessage
            {
                matchId = _matchId,
                message = REVENGE_MESSAGE_RESPONSE_ACCEPT
            };
            ClientManager.Instance.HailPVPService.SendRevengeMessage(revengeMessage);
        }


        void OnDeclineRevengeClick()
        {
            if (!_isInitialized || CurrentState != State.WINNER_SUBMITTING_RESPONSE)
            {
                return;
            }
            CurrentState = State.WINNER_RESPONSE_SUBMITTED;
            RevengeMessage revengeMessage = new RevengeMessage
            {
                matchId = _matchId,
                message = REVENGE_MESSAGE_RESPONSE_DECLINE
            };
            ClientManager.Instance.HailPVPService.SendRevengeMessage(revengeMessage);
        }

        void OnRevengeMessage(RevengeMessage revengeMessage)
        {
            // Messages with any other text are ignored.
            switch (revengeMessage.message)
            {
                case REVENGE_MESSAGE_REQUEST:
                    OnRevengeRequest();
                    break;
                case REVENGE_MESSAGE_RESPONSE_ACCEPT:
                case REVENGE_MESSAGE_RESPONSE_DECLINE:
                    OnRevengeRequestResponse(revengeMessage.message);
                    break;
                case REVENGE_MESSAGE_START:
                    OnRevengeStart(revengeMessage);
                    break;
            }
        }

        void SubscribeToRevengeMessages()
        {
            // Registers this handler with the PvP service. The matching unsubscribe call takes no
            // handler argument.
            ClientManager.Instance.HailPVPService.SubscribeToRevengeMessages(OnRevengeMessage);
        }

        void UnsubscribeToRevengeMessages()
        {
            // Guarded because this also runs from OnDestroy, when the client manager may already
            // be gone.
            if(ClientManager.Instance != null)
            {
                ClientManager.Instance.HailPVPService.UnsubscribeToRevengeMessages();
            }
        }


        // Listeners.
        void OnRevengeRequest()
        {
            // Only the winner reacts to a request, and only from NONE. On the loser side the
            // message is ignored.
            if (!_isWinner)
            {
                return;
            }

            if (CurrentState != State.NONE)
            {
                return;
            }
            CurrentState = State.WINNER_SUBMITTING_RESPONSE;
            DisplayRevengeRequestPopup();
        }

        void OnRevengeRequestResponse(string message)
        {
            // Responses count only while the loser is waiting or the winner has answered. After
            // the state becomes TERMINAL, they are dropped.
            if (CurrentState != State.LOSER_WAITING_RESPONSE && CurrentState != State.WINNER_RESPONSE_SUBMITTED)
            {
                return;
            }

            if (!_isWinner)
            {
                // Stops the timer widget's coroutines before its label is replaced with the
                // outcome.
                timer.StopAllCoroutines();
                if(message == REVENGE_MESSAGE_RESPONSE_ACCEPT)
                {
                    timer.TimeLabel.text = LocalizationManager.Instance.Localize("ID_REVENGE_ACCEPTED");
                    DisplayDeckSelector();
                    if(EmoteButton != null)
                    {
                        EmoteButton.SetActive(false);
                    }
                }
                else
                {
                    timer.TimeLabel.text = LocalizationManager.Instance.Localize("ID_REVENGE_NOT_ACCEPTED");
                    ContinueButton.SetActive(true);
                    ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                    UnsubscribeToRevengeMessages();
                    CurrentState = State.TERMINAL;
                }
            }
            else if(message == REVENGE_MESSAGE_RESPONSE_ACCEPT)
            {
                DisplayDeckSelector();
            }
            else
            {
                ContinueButton.SetActive(true);
                ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                UnsubscribeToRevengeMessages();
                CurrentState = State.TERMINAL;
            }
        }

        void DisplayRevengeRequestPopup()
        {
            // The popup's cancel path, including its own ten-second timeout, leads to a decline.
            RevengeRequestPopupController popup = Hail.UI.WindowsManager.Open<RevengeRequestPopupController>("Hail/1.0_Battle/ConfirmRevengePopup", Hail.UI.UILayer.POPUP);
            popup.Init(OnAcceptRevengeClick, OnDeclineRevengeClick);
        }

        void DisplayDeckSelector()
        {
            CurrentState = State.DECK_SELECTION;

            _confirmPopup = Hail.UI.WindowsManager.Open<BattleConfirmPopupController>("Hail/2.0_MainHub/2.1.1_BattleConfirm", Hail.UI.UILayer.POPUP);
            // The deck confirm popup gets a ten-second deadline, and OnFight is its confirm
            // callback.
            _confirmPopup.Init(TimeProvider.GetUTCTime() + 10d, OnFight);
        }
        void DelayedAction(Action action, float delay)
        {
            StartCoroutine(DelayedActionCoroutine(action, delay));
        }

        IEnumerator DelayedActionCoroutine(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke();
        }

        void OnFight()
        {
            // Repeated fight presses are ignored once the start has been sent.
            if (CurrentState == State.READY_TO_FIGHT)
            {
                return;
            }

            timer.gameObject.SetActive(true);
            // A second ten-second countdown waits for the opponent. On expiry it only re-enables
            // Continue and relabels the timer, and the state stays READY_TO_FIGHT.
            timer.Init(TimeProvider.GetUTCTime() + 10d, () =>
            {
                ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.ACTIVE, true);
                timer.TimeLabel.text = LocalizationManager.Instance.Localize("ID_REVENGE_NOT_ACCEPTED");
            }, LocalizationManager.Instance.Localize("ID_GLOBAL_WAITINGFOROPPONENT_TIMER"));

            CurrentState = State.READY_TO_FIGHT;
            ContinueButton.GetComponent<ButtonBaseController>().SetState(ButtonState.DISABLED, true);

            RevengeMessage revengeMessageResponse = new RevengeMessage
            {
                matchId = _matchId,
                message = REVENGE_MESSAGE_START
            };

            // The loser sends START only after the direct battle request returns a response, with
            // the match code attached; if the response is null, no START is sent. The winner sends
            // START without a code.
            if (!_isWinner)
            {
                ClientManager.Instance.HailPVPService.DirectBattleRequest(CardManager.Instance.SelectedDeck.ID, (ResponseError err, DirectMatchRequestResponse res) =>
                {
                    if (res == null)
                    {
                        return;
                    }
                    revengeMessageResponse.matchCode = res.matchCode;
                    ClientManager.Instance.HailPVPService.SendRevengeMessage(revengeMessageResponse);
                }, OnMatchFound, OnMatchError);
            }
            else
            {
                ClientManager.Instance.HailPVPService.SendRevengeMessage(revengeMessageResponse);
            }
        }

        void OnRevengeStart(RevengeMessage revengeMessage)
        {
            // Messages beyond the second START are ignored.
            if (_playersReady >= 2)
            {
                return;
            }
            _playersReady++;

            // An empty code does not overwrite a stored one, so the winner's code-less START
            // cannot erase the loser's code.
            if (!string.IsNullOrEmpty(revengeMessage.matchCode))
            {
                _matchCode = revengeMessage.matchCode;
            }

            // Only the winner accepts, and only on the second START. For example, the loser's
            // START with a code and the winner's own START can arrive in either order. If neither
            // message carried a code, nothing is accepted, and later STARTs are dropped by the cap
            // above.
            if (_isWinner && _playersReady == 2)
            {
                if (string.IsNullOrEmpty(_matchCode))
                {
                    return;
                }
                // Both sides finish in OnMatchFound. The loser reaches it through the callback
                // passed to DirectBattleRequest.
                ClientManager.Instance.HailPVPService.AcceptDirectBattleRequest(CardManager.Instance.SelectedDeck.ID, _matchCode, OnMatchFound, OnMatchError);
            }
        }

        void OnMatchFound(ResponseError err, HailMatchFoundResponse matchResponse)
        {
            if (err != null)
            {
                return;
            }
            StartGame(matchResponse);
        }

        void OnMatchError(ResponseError err)
        {
            if (err != null)
            {
                // _confirmPopup is set in DisplayDeckSelector, which always runs before either
                // battle request is sent.
                _confirmPopup.Close();
            }
        }

        void StartGame(HailMatchFoundResponse matchResponse)
        {
            // Once the transition is ready, this builds the mode data from the response, sets the
            // return hub screen to Battle, and fades in the loading screen before switching to
            // Hail mode.
            Action onReady = () =>
            {
                HailMode.HailData data = HailMode.BuildDataFromResponse(matchResponse);
                data.HubScreen = MainHubController.HubScreens.Battle;
                LoadingScreenManager.Instance.FadeIn(12, () =>
                {
                    GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, data);
                });
            };
            var transitionConfig = new TransitionMode.Config { OnReady = onReady };
            GameModeManager.Instance.SetMode(GameModeManager.GameModeType.TransitionMode, transitionConfig);
            // Unsubscribes and cleans up the finished game right after the transition is
            // requested, before onReady runs.
            UnsubscribeToRevengeMessages();
            HailGame.Instance.CleanUp(false);
        }

        private void OnDestroy()
        {
            // Unsubscribing here means the service subscription does not outlive this component.
            UnsubscribeToRevengeMessages();
        }
    }
}
