/*
 * Loads the news list from a bundled JSON text resource named "news" and deserializes it. After a
 * successful load, every entry ID is synced with the NEWS notifications, so new entries get a
 * notification and an empty list clears them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Events;
using UnityEngine;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// List of news entries loaded from the bundled resources.
    /// </summary>
    public class NewsFeed
    {
        [JsonProperty("news")]
        public List<NewsData> News;

        public static NewsFeed GetNewsFeed(string userId)
        {
            TextAsset asset = Resources.Load("news") as TextAsset;
            // A missing resource, or one that is not a TextAsset, makes the as-cast yield null,
            // and the method returns null.
            if (asset == null)
                return null;

            // JsonConvert returns null for a "null" document, in which case no notifications are
            // touched.
            NewsFeed feed = JsonConvert.DeserializeObject<NewsFeed>(asset.text);
            if (feed != null)
                StoreNewsNotifications(feed.News);

            return feed;
        }

        /// <summary>
        /// Stores a notification for every news entry that has none yet;
        /// clears all news notifications when the list is empty
        /// </summary>
        private static void StoreNewsNotifications(List<NewsData> newsList)
        {
            // A missing news array leaves existing notifications alone, whereas an empty array
            // clears them all.
            if (newsList == null)
                return;

            if (newsList.Count > 0)
            {
                for (int i = 0; i < newsList.Count; i++)
                {
                    // IDs that already have a notification are skipped, so repeated loads do not
                    // store duplicates.
                    if (NotificationsManager.Instance.GetNotificationForID(NotificationType.NEWS, newsList[i]._id) != null)
                        continue;

                    NotificationsManager.Instance.StoreNewNotification(NotificationType.NEWS, newsList[i]._id, true);
                }
            }
            else
                NotificationsManager.Instance.RemoveAllNotifications(NotificationType.NEWS);
        }
    }

    public class NewsData
    {
        [JsonProperty("_id")]
        public string _id;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("type")]
        public string NewsType;

        [JsonProperty("category")]
        public string Category;

        [JsonProperty("title")]
        public string Title;

        [JsonProperty("desc")]
        public string Description;

        [JsonProperty("msg")]
        public string Message;

        [JsonProperty("img")]
        public string Image;

        [JsonProperty("timestamp")]
        public long Timestamp;

        [JsonProperty("widget_style")]
        public string WidgetStyle;

        [JsonProperty("label")]
        public string Label;

        [JsonProperty("is_pinned")]
        public bool IsPinned;
    }
}
