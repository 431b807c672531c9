/*
 * Drives the news tab: a scroll list of news cells built from the gift service's news list, and a
 * detail view that replaces the list when a post is read. Refreshes come through the
 * ON_MESSAGING_UPDATE event, which is heard only while the object is enabled. An update missed
 * while disabled is made up by a refresh on the next enable. Opening and closing the detail view
 * is reported through the callback given to Init, so the owning popup can hide its header and tab
 * buttons.
 */
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class NewsFeedController : TabViewCell, SimpleScrollView.ISimpleScrollViewDelegate
    {

        [SerializeField] private SimpleScrollView _NewsScrollView;
        [SerializeField] private NewsViewController _NewsView;
        [SerializeField] private GameObject _LoadingWidget;
        [SerializeField] private GameObject _EmptyMessage;

        /// <summary>
        /// Read from the gift service on each access, not cached; null when there is no
        /// ClientManager instance.
        /// </summary>
        private List<NewsData> News
        {
            get
            {
                if (ClientManager.Instance != null)
                {
                    return ClientManager.Instance.GiftService.News;
                }
                return null;
            }
        }

        private System.Action<bool> _onOpenReadView;

        /// <summary>
        /// Set on disable so that the next enable refreshes, catching updates broadcast while the
        /// listener was unregistered.
        /// </summary>
        private bool _refreshOnEnable;

        public void Init(PopupTopBarContainer topBar, System.Action<bool> readViewOpen)
        {
            // The stored callback receives true when a post opens and false on back.
            _onOpenReadView = readViewOpen;
        }

        private void Awake()
        {
            // Starts in list mode, with the empty message shown when there are no posts.
            _NewsScrollView.Delegate = this;

            if (_EmptyMessage != null)
            {
                _EmptyMessage.SetActive(News.Count <= 0);
            }
            Setup();
        }

        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ON_MESSAGING_UPDATE", GetNews);
            if (_refreshOnEnable)
            {
                _refreshOnEnable = false;
                GetNews();
            }
        }

        private void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("ON_MESSAGING_UPDATE", GetNews);
            _refreshOnEnable = true;
        }

        private void Setup()
        {
            if (_NewsView != null)
            {
                _NewsView.gameObject.SetActive(false);
            }
            if (_NewsScrollView != null)
            {
                _NewsScrollView.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Runs on each messaging update: hides the loading widget, shows the empty message when
        /// there are no posts, and marks the scroll view dirty so the list follows the current News
        /// data.
        /// </summary>
        private void GetNews()
        {
            if (_LoadingWidget != null)
            {
                _LoadingWidget.SetActive(false);
            }

            if (_EmptyMessage != null)
            {
                _EmptyMessage.SetActive(News.Count <= 0);
            }

            if (_NewsScrollView != null)
            {
                _NewsScrollView.SetDirty();
            }
        }

        /// <summary>
        /// Swaps the list for the detail view. The view is activated before Init, so its OnEnable
        /// listener is already registered when it receives the post.
        /// </summary>
        private void OnReadNews(NewsData data)
        {
            if (_NewsScrollView != null)
            {
                _NewsScrollView.gameObject.SetActive(false);
            }
            if (_NewsView != null)
            {
                _NewsView.gameObject.SetActive(true);
                _NewsView.Init(data);
            }
            if (_onOpenReadView != null)
            {
                _onOpenReadView(true);
            }
        }

        public void ShowNewsView(NewsData data)
        {
            // This is the auto-open entry; a click on a cell goes to OnReadNews directly and does
            // not touch the notification.
            OnReadNews(data);

            //When we open a read view (through auto open), also clear the notification for that news
            NotificationsManager.Instance.StoreNewNotification(NotificationType.NEWS, data._id, false);
        }

        /// <summary>
        /// Reverses OnReadNews, so the popup header and tab buttons come back.
        /// </summary>
        public void OnClickBack()
        {
            if (_NewsView != null)
            {
                _NewsView.gameObject.SetActive(false);
            }
            if (_NewsScrollView != null)
            {
                _NewsScrollView.gameObject.SetActive(true);
            }
            if (_onOpenReadView != null)
            {
                _onOpenReadView(false);
            }
        }

        #region SimpleScrollViewDelegate
        public int CellCount()
        {
            return News.Count;
        }

        public string GetCellPath(int index)
        {
            // The cell prefab comes from the post's WidgetStyle; when no prefab exists at that
            // path, the default news widget is used instead.
            string cellPath = "Hail/5.0_Messaging/" + News[index].WidgetStyle;
            if (string.IsNullOrEmpty(cellPath))
            {
                cellPath = "Hail/5.0_Messaging/MOTD_NewsWidget";
            } else if (!UIPrefabsManager.PrefabExists(cellPath))
            {
                cellPath = "Hail/5.0_Messaging/MOTD_NewsWidget";
            }

            return cellPath;
        }

        public void SetCell(int index, ScrollViewCell cell)
        {
            // Cells of any other type are left as they are.
            NewsCellController controller = cell as NewsCellController;
            if (controller != null)
            {
                controller.Init(News[index], OnReadNews);
            }
        }

        public Vector2 GetCellSize(int index)
        {
            return Vector2.zero;
        }
        #endregion
    }
}
