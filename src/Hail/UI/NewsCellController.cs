using UnityEngine;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using TMPro;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Model;
using System;

namespace Hail.UI
{
    /// <summary>
    /// One entry in the news list; it shows a post's summary and hands the post to the feed when it
    /// is tapped.
    /// </summary>
    public class NewsCellController : ScrollViewCell
    {
        [SerializeField] private TextMeshProUGUI _Title;
        [SerializeField] private CanvasGroup _LabelGroup;
        [SerializeField] private TextMeshProUGUI _Label;
        [SerializeField] private TextMeshProUGUI _Description;
        [SerializeField] private TextMeshProUGUI _Date;
        [SerializeField] private UIImage _Image;
        [SerializeField] private GameObject _NewBadge;

        private NewsData _data;
        private Action<NewsData> _onClickRead;

        public void Init(NewsData news, Action<NewsData> onClickRead)
        {
            _onClickRead = onClickRead;

            _data = news;

            if (_Title != null)
            {
                _Title.text = LocalizationProvider.Localize(_data.Title);
            }
            if (_Label != null)
            {
                // An empty label hides the label group through alpha and keeps its layout space;
                // the old label text stays but cannot be seen.
                if (string.IsNullOrEmpty(_data.Label))
                {
                    if (_LabelGroup != null)
                    {
                        _LabelGroup.alpha = 0;
                    }
                }
                else
                {
                    if (_LabelGroup != null)
                    {
                        _LabelGroup.alpha = 1;
                    }
                    _Label.text = LocalizationProvider.Localize(_data.Label);
                }
            }
            if (_Description != null)
            {
                _Description.text = LocalizationProvider.Localize(_data.Description);
            }
            if (_Date != null)
            {
                _Date.text = ClientManager.Instance.GetLocalTimeByUTCTimestamp(_data.Timestamp).ToString("F");
            }
            // With no image name the sprite already on the prefab is kept.
            if (!string.IsNullOrEmpty(_data.Image))
            {
                _Image.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/" + _data.Image);
            }

            if (_NewBadge != null)
            {
                // A missing notification entry leaves the badge as the prefab set it; only a
                // stored bool changes it.
                object isNew = NotificationsManager.Instance.GetNotificationForID(NotificationType.NEWS, _data._id);
                if (isNew != null)
                {
                    bool newNews = (bool)isNew;
                    _NewBadge.SetActive(newNews);
                }
            }
        }

        /// <summary>
        /// Clears the badge and stores the item as read only if the badge is showing, so repeated
        /// taps do not write again.
        /// </summary>
        public void RemoveNotification()
        {
            if (_NewBadge.activeSelf)
            {
                _NewBadge.SetActive(false);
                NotificationsManager.Instance.StoreNewNotification(NotificationType.NEWS, _data._id, false);
            }
        }

        public void OnClickRead()
        {
            RemoveNotification();
            
            if (_onClickRead != null)
            {
                _onClickRead(_data);
            }
        }
    }
}
