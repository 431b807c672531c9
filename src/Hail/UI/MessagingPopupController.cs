/*
 * Hosts a two-tab popup of news and inbox messages and keeps a per-user record of when news was
 * last checked. Awake wires the tab view to this controller and gives both tabs a callback that
 * hides the tab buttons and header while a single message is open. Each enable requests gifts and
 * news and broadcasts the result as ON_MESSAGING_UPDATE, which the news tab listens for. Finishing
 * the window intro broadcasts ON_MESSAGING_POPUP_INTRO_COMPLETE. The static helpers compare the
 * newest news timestamp with a time kept in PlayerPrefs, and AutoOpenLatestNewsPost opens the
 * popup straight onto the newest post.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Client.Service;
using BELNEZA.Client;
using TMPro;
using BELNEZA.Events;
using System;
using BELNEZA.Keystone.Services;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    public class MessagingPopupController : WindowController, ITabViewDelegate, ITabViewListener, IButtonBaseToggleGroupDelegate
    {

        /// <summary>
        /// Suffix of the PlayerPrefs key; the user id is put in front of it, so each user on the
        /// device keeps a separate last-login time.
        /// </summary>
        public const string PLAYER_PREFS_USER_LAST_LOGIN_KEY = "PLAYER_PREFS_USER_LAST_LOGIN_KEY";


        [SerializeField] private PopupTopBarContainer _TopBarContainer;

        [SerializeField] private TextMeshProUGUI _HeaderText;

        [SerializeField] private TabView _TabView;

        [SerializeField] private NewsFeedController _NewsTab;

        [SerializeField] private MailboxController _MailboxTab;

        [SerializeField] private ButtonBaseToggleGroup _TabButtons;

        [SerializeField] private Tabs _DefaultTab;

        /// <summary>
        /// The values double as tab indices, so they must match the order GetTabs returns, where
        /// the news tab is element 0 and the mailbox element 1.
        /// </summary>
        public enum Tabs
        {
            News = 0,
            Inbox = 1
        }

        /// <summary>
        /// Set only through Init, which only AutoOpenLatestNewsPost calls; when the popup is opened
        /// another way it stays null and Close skips it.
        /// </summary>
        private Action _onClosePopup;


        protected override void Awake()
        {
            // Registering as delegate and listener lets the tab view query GetTabs, GetDefaultTab
            // and ValidateSelection, and report OnTabsSetup and OnTabChange back to this class.
            _TabView.TabViewDelegate = this;
            _TabView.AddListener(this);

            _NewsTab.Init(_TopBarContainer, OnReadViewOpen);
            _MailboxTab.Init(_TopBarContainer, OnReadViewOpen);
        }

        private void Init(Action onClose)
        {
            _onClosePopup = onClose;
        }

        /// <summary>
        /// Either tab calls this with true when a message detail opens and with false on back, so
        /// the tab buttons and header are hidden only while a message is being read.
        /// </summary>
        private void OnReadViewOpen(bool open)
        {
            if (_TabButtons != null)
            {
                _TabButtons.gameObject.SetActive(!open);
            }
            if (_HeaderText != null)
            {
                _HeaderText.gameObject.SetActive(!open);
            }
        }

        protected override void OnWindowIntroComplete()
        {
            base.OnWindowIntroComplete();

            GameEventsManager.Instance.BroadcastMessage("ON_MESSAGING_POPUP_INTRO_COMPLETE");
        }



        /// <summary>
        /// Fetching on every enable means reopening the popup refreshes its contents.
        /// </summary>
        private void OnEnable()
        {
            GetMessages();
        }

        public void GetMessages()
        {
            if (ClientManager.Instance == null)
            {
                return;
            }
            WindowsManager.ShowLoading(LoadingViewType.UI);
            ClientManager.Instance.GiftService.GetGiftsAndNews((err, result) =>
            {
                // The loading overlay is hidden first, so it goes away on both the error and the
                // success path.
                WindowsManager.HideLoading(LoadingViewType.UI);
                if (err != null)
                {
                    Debug.LogError("Error getting gifts and news");
                }
                else {
                    // The result is broadcast rather than handed to the tabs; NewsFeedController
                    // picks it up through its listener. On error nothing is broadcast, so the tabs
                    // keep the data they already had.
                    GameEventsManager.Instance.BroadcastMessage("ON_MESSAGING_UPDATE", result);
                }
            });
        }


        private void OpenOnLatestNewsView()
        {
            if (_NewsTab != null)
            {
                NewsData latestNews = GetMostRecentNews();
                _NewsTab.ShowNewsView(latestNews);
            }
        }


        /// <summary>
        /// The close callback runs before the base window close.
        /// </summary>
        public override void Close()
        {
            if (_onClosePopup != null)
            {
                _onClosePopup();
            }
            base.Close();
        }


        #region ITabViewDelegate
        public bool ValidateSelection(int index, ButtonBaseController button)
        {
            // Any index below the tab count is accepted; with two tabs, 0 and 1 pass and 2 is
            // rejected.
            return index < _TabView.TabCount;
        }

        public void OnButtonSelected(int index, ButtonBaseController button)
        {
            // Pressing the tab that is already shown is ignored, so SelectTab is not called again
            // for it.
            if (index == _TabView.CurrentTab)
            {
                return;
            }
            _TabView.SelectTab(index);
        }

        public List<TabViewCell> GetTabs()
        {
            // This order defines the indices that GetDefaultTab and OnTabChange cast to and from
            // the Tabs enum.
            return new List<TabViewCell>() { _NewsTab, _MailboxTab };
        }

        public int GetDefaultTab()
        {
            return (int)_DefaultTab;
        }

        public void OnTabsSetup()
        {
            // The toggle buttons start on the same default tab that GetDefaultTab gives the tab
            // view, so highlight and content agree.
            _TabButtons.Init(this, (int)_DefaultTab);
        }

        public void OnTabChange(int previousTab, int currentTab)
        {
            // Any index other than News, including an out-of-range one, gets the inbox title.
            Tabs index = (Tabs)currentTab;

            if (_HeaderText != null)
            {
                if (index == Tabs.News)
                {
                    _HeaderText.text = LocalizationProvider.Localize("ID_GLOBAL_NEWS_TITLE");
                }
                else
                {
                    _HeaderText.text = LocalizationProvider.Localize("ID_GLOBAL_INBOX_TITLE");
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the stored time first, then overwrites it with the current UTC time, so a repeat
        /// call is true only if the newest news timestamp is later than that new stored time.
        /// Example: stored 100, newest news at 150 returns true and stores the present time.
        /// </summary>
        public static bool CheckNewsAfterLastLogin()
        {
            bool hasNews = false;
            NewsData latestNews = GetMostRecentNews();

            if (latestNews != null)
            {
                //If there's any news newer than the last login, then return true
                double lastLoginDate = GetLastLoginDate();
                double newsTimestamp = latestNews.Timestamp;

                if (newsTimestamp > lastLoginDate)
                {
                    hasNews = true;
                }
            }

            //Log current timestamp
            StoreLastLogin(ClientManager.Instance.GetUTCTime());

            return hasNews;
        }

        /// <summary>
        /// A linear scan for the largest Timestamp; because the comparison is strict, ties keep the
        /// earlier item. Example: timestamps 5, 9, 9 return the second entry. A null or empty list
        /// returns null.
        /// </summary>
        public static NewsData GetMostRecentNews()
        {
            List<NewsData> latestNews = ClientManager.Instance.GiftService.News;
            NewsData returnValue = null;

            if (latestNews != null)
            {
                //First go through the existing news data to find the newest news
                for (int i = 0; i < latestNews.Count; i++)
                {
                    if ((returnValue == null) || (latestNews[i].Timestamp > returnValue.Timestamp))
                    {
                        returnValue = latestNews[i];
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns 0 when there is no user id, no stored key, or a stored value of zero or less, so
        /// any news with a positive timestamp counts as newer.
        /// </summary>
        public static double GetLastLoginDate()
        {
            double lastLoginDate = 0;
            
            string userId = GetUserId();
            if (!string.IsNullOrEmpty(userId))
            {
                string playerPrefsKey = userId + PLAYER_PREFS_USER_LAST_LOGIN_KEY;

                if (PlayerPrefs.HasKey(playerPrefsKey))
                {
                    // PlayerPrefs keeps floats, so the value comes back at single precision.
                    lastLoginDate = PlayerPrefs.GetFloat(playerPrefsKey);
                }

                if (lastLoginDate <= 0)
                {
                    lastLoginDate = 0;
                }
            }

            return lastLoginDate;
        }

        private static string GetUserId()
        {
            IUserProvider provider = ServiceLocator.Get<IUserProvider>();
            if (provider != null && provider.User != null)
            {
                return provider.User.Id;
            }
            return String.Empty;
        }

        private static void StoreLastLogin(double loginDate)
        {
            string userId = GetUserId();
            string playerPrefsKey = userId + PLAYER_PREFS_USER_LAST_LOGIN_KEY;

            // The time is narrowed to float because PlayerPrefs has no double setter; Save writes
            // the prefs to disk at once.
            PlayerPrefs.SetFloat(playerPrefsKey, (float)loginDate);
            PlayerPrefs.Save();
        }

        public static void AutoOpenLatestNewsPost(Action onClose)
        {
            // Opens the window, gives it the close callback, then switches the news tab to the
            // detail view of the newest post.
            MessagingPopupController controller = WindowsManager.Open<MessagingPopupController>("Hail/5.0_Messaging/5.0_MOTD", UILayer.POPUP, false);
            controller.Init(onClose);
            controller.OpenOnLatestNewsView();
        }
    }
}
