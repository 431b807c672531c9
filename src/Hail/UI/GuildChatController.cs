//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;
using UnityEngine.UI;

using Hail.UI;
using TMPro;
using BELNEZA.Client;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using System;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildChatContentController
    ///-----------------------------------------------------------------------------
    public class GuildChatController : UIMonoBehaviour, SimpleScrollView.ISimpleScrollViewDelegate
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        SimpleScrollView _MessagesList;
        [SerializeField]
        MobileKeyboardInputController _MessageInput;
        [SerializeField]
        GuildInfoGroupController _ActiveQuestInfoController;
        [SerializeField]
        global::UI.TimerWidgetController _RequestCardTimer;
        [SerializeField]
        ButtonBaseController _RequestCardButton;
        [SerializeField]
        GameObject _FriendlyBattleGroup;
        [SerializeField]
        TextMeshProUGUI _OnlineMembers;
        /// <summary>
        /// Messages the scroll view renders. It is replaced by ChatManager's list on connect and on
        /// each received message, and every delegate method indexes it.
        /// </summary>
        List<ChatMessage> _chatMessages = new List<ChatMessage>();
        /// <summary>
        /// Default length cap, overwritten in Awake with the value from game data.
        /// </summary>
        int _maxChatMessageLength = 256;

        Guild _guild;
        /// <summary>
        /// Text component of a bubble prefab loaded in Awake. It is used only to measure how many
        /// lines a message wraps to.
        /// </summary>
        Text dynamicTextBox;

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------

        void Awake()
        {
            // The dynamic bubble prefab is loaded and its child named Message is looked up, so
            // GetTextPrefab can lay out text with the same settings a real bubble uses.
            GameObject dynamicTextBoxGlobalMesage = UIPrefabsManager.Load("Hail/2.0_MainHub/Guilds/ChatBubbleUserDynamic", false, false, false);
            GameObject TextInBubble = Utils.FindGameObject("Message", dynamicTextBoxGlobalMesage);
            dynamicTextBox = TextInBubble.GetComponent<Text>();
            
            _MessagesList.Delegate = this;
            // Submitting the mobile keyboard input sends the text through OnEndEditMessage.
            _MessageInput.RegisterOnSubmit(OnEndEditMessage);

            _maxChatMessageLength = GamedataManager.Instance.Gamedata.Constants.GetMaxChatMessageLength();
            // The input is limited to the same length that game data allows for chat messages.
            _MessageInput.SetMaxText(_maxChatMessageLength);
        }

        void OnEnable()
        {
            // Connect is given OnConnect directly, and ON_CHAT_CONNECTED is also listened to, so
            // the list refreshes whether the connection is reported through the callback or
            // through the event.
            ChatManager.Instance.Connect(OnConnect);
            GameEventsManager.Instance.RegisterListener("ON_CHAT_CONNECTED", OnConnect);
            GameEventsManager.Instance.RegisterListener("GUILD_MESSAGE_RECEIVED", OnMessage);
            GameEventsManager.Instance.RegisterListener("ON_CURRENT_GUILD_UPDATED", RefreshInfo);
        }

        void OnDisable()
        {
            // The three listeners added in OnEnable are removed here, so a disabled panel stops
            // refreshing.
            GameEventsManager.Instance.UnregisterListener("GUILD_MESSAGE_RECEIVED", OnMessage);
            GameEventsManager.Instance.UnregisterListener("ON_CHAT_CONNECTED", OnConnect);
            GameEventsManager.Instance.UnregisterListener("ON_CURRENT_GUILD_UPDATED", RefreshInfo);
        }

        void Start()
        {
            RefreshRequestCardView();  
        }

        public void EditMessage()
        {
            // On clicking the input area to edit the message
            if (_MessageInput != null)
            {
                _MessageInput.OpenKeyboard();
            }
        }

        public void OnClickRequestCards()
        {
            GuildRequestCardController controller = WindowsManager.Open<GuildRequestCardController>("Hail/2.0_MainHub/Guilds/6.1.1_RequestCards", UILayer.POPUP);
            // The request popup is given RefreshRequestCardView, so the button and timer can be
            // re-evaluated after a request.
            controller.Init(RefreshRequestCardView);
        }

        public void OnClickFriendlyBattle()
        {
            FriendlyBattlePopupController controller = WindowsManager.Open<FriendlyBattlePopupController>("Hail/2.0_MainHub/Guilds/6.1.2.1_FriendlyBattlePopup", UILayer.POPUP);
            // ToggleFriendlyBattleGroup becomes the popup's confirm callback. True shows the
            // pending-battle group as soon as the request is sent, and false hides it again if the
            // server call fails.
            controller.Init(ToggleFriendlyBattleGroup);
        }

        public void OnClickCancelFriendlyBattle()
        {
            // The group is hidden immediately without waiting for the cancel result, and any error
            // is ignored.
            ClientManager.Instance.GuildService.FriendlyCancel((err) => { });
            ToggleFriendlyBattleGroup(false);
        }

        void ToggleFriendlyBattleGroup(bool on)
        {
            _FriendlyBattleGroup.SetActive(on);
        }

        void RefreshInfo()
        {
            _ActiveQuestInfoController.Init(GuildTabController.CurrentGuild);
        }

        void OnConnect()
        {
            // Both handlers take ChatManager's current message list and rebuild, so OnConnect also
            // shows history that is already present at connection time.
            _chatMessages = ChatManager.Instance.Messages;
            RefreshMessages();
        }

        void OnMessage()
        {
            _chatMessages = ChatManager.Instance.Messages;
            RefreshMessages();
        }

        void RefreshMessages()
        {
            // After the rebuild, the view scrolls to the newest message. With no messages it does
            // not scroll.
            _MessagesList.SetDirty();
            if (_chatMessages.Count > 0)
            {
                _MessagesList.ScrollToIndex(_chatMessages.Count - 1);
            }

            bool clearChatNotifications = true;

            // Dont clear the notifications if the player is not on the chat screen
            MainHubController controller = WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN);
            // Notifications are kept only when a hub screen is found and its current tab is not
            // Chat. If no hub controller exists, they are cleared.
            if (controller != null &&
                controller.GetCurrentTabType() != MainHubController.HubScreens.Chat)
            {
                clearChatNotifications = false;
            }

            if (clearChatNotifications)
            {
                NotificationsManager.Instance.RemoveAllNotifications(NotificationType.CHAT);
            }
        }

        void OnEndEditMessage(string s)
        {
            // Empty submissions are dropped, and send failures are not reported to the player.
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            ChatManager.Instance.SendChatMessage(s, (err) =>
            {
                // do nothing
            });
        }

        void RefreshRequestCardView()
        {
            string timerTokenId = GamedataManager.Instance.Gamedata.Constants.GetCardDonationTimerTokenId();
            InventoryToken token = InventoryManager.Instance.Inventory.GetToken(timerTokenId);

            // The button is disabled and the timer shown only while the donation timer token
            // exists and its ExpiresAt lies after the current server UTC time. A missing or past
            // token enables the button instead.
            bool canRequestCards = false;
            // If there's no token, I can request
            if (token != null &&
                token.ExpiresAt > ClientManager.Instance.GetUTCTime())
            {
                canRequestCards = true;
            }

            if (canRequestCards)     // show the timer view
            {
                _RequestCardTimer.gameObject.SetActive(true);
                // The timer gets the expiry time and RefreshRequestCardView as its callback.
                _RequestCardTimer.Init(token.ExpiresAt, RefreshRequestCardView, string.Empty);

                _RequestCardButton.SetState(ButtonState.DISABLED, true);
            }
            else    // card expired, can be requested.
            {
                _RequestCardTimer.gameObject.SetActive(false);
                _RequestCardButton.SetState(ButtonState.ACTIVE, true);
            }
        }

        string GetTextPrefab(string prefab, string message)
        {
            if(dynamicTextBox)
            {
                 // The message is laid out with the bubble's own rect size and settings. The line
                 // count is clamped to the range 1 to 4 and appended after a zero, so 2 lines give
                 // the prefab plus "02" and 6 lines give "04". Without the measuring text box, the
                 // one-line variant "01" is used.
                 dynamicTextBox.cachedTextGenerator.Populate(message, dynamicTextBox.GetGenerationSettings(dynamicTextBox.GetComponent<RectTransform>().rect.size));
                int numberOfLines = dynamicTextBox.cachedTextGenerator.lineCount;
                numberOfLines = Mathf.Clamp(numberOfLines, 1, 4); 
                return prefab + "0" + numberOfLines.ToString();
            }
            return prefab + "01";
        }


        //---------------
        // SCROLL VIEW
        //---------------
        public int CellCount()
        {
            return _chatMessages.Count;
        }

        public string GetCellPath(int index)
        {
            string resultPrefab = string.Empty;
            
            switch (_chatMessages[index].MessageType)
            {
                case GuildMessageTypes.TEXT:
                    // A text message counts as the user's own when From equals the user's
                    // nickname. That selects the user bubble over the guild-member bubble.
                    if (_chatMessages[index].From.Equals(ClientManager.Instance.User.Nickname))
                    {
                        resultPrefab = GetTextPrefab("Hail/2.0_MainHub/Guilds/ChatBubbleUser", _chatMessages[index].Message);
                    }
                    else
                    {
                        resultPrefab = GetTextPrefab("Hail/2.0_MainHub/Guilds/ChatBubbleGuildMembers", _chatMessages[index].Message);
                    }
                    break;
                case GuildMessageTypes.JOINED_GUILD:
                    // Join and promote messages share the positive notification prefab, while
                    // leave, kick and demote share the negative one.
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatPositiveNotification";
                    break;
                case GuildMessageTypes.LEFT_GUILD:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatNegativeNotification";
                    break;
                case GuildMessageTypes.ASK_DONATION:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatDonationRequest";
                    break;
                case GuildMessageTypes.USER_KICKED:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatNegativeNotification";
                    break;
                case GuildMessageTypes.PROMOTED:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatPositiveNotification";
                    break;
                case GuildMessageTypes.DEMOTED:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatNegativeNotification";
                    break;
                case GuildMessageTypes.FRIENDLY_BATTLE:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatFriendlyBattleRequest";
                    break;
                case GuildMessageTypes.ASK_TO_JOIN:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatJoinRequest";
                    break;
                case GuildMessageTypes.SHARE_REPLAY:
                    resultPrefab = "Hail/2.0_MainHub/Guilds/ChatShare";
                    break;
                // Unknown message types return an empty path.
                default:
                    break;
            }
            return resultPrefab;
        }

        public void SetCell(int index, ScrollViewCell cell)
        {
            GuildChatCellBaseController controller = cell.GetComponent<GuildChatCellBaseController>();
            if (controller != null)
            {
                // Cells without a GuildChatCellBaseController are left without content.
                controller.Init(_chatMessages[index]);
            }
        }

        public Vector2 GetCellSize(int index)
        {
            return Vector2.zero;
        }
    }
}
