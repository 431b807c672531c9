/*
 * Fetches gifts and news, keeps the latest lists in Gifts and News, and mirrors them into the
 * notification store. ClaimGift then claims one gift, applies its items locally and removes its
 * notification.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
	public class GiftService {
		public List<Model.Gift> Gifts = new List<Model.Gift>();
		public List<Model.NewsData> News = new List<Model.NewsData>();

		public GiftService() {
		}

		public void GetGiftsAndNews(Action<ResponseError, Model.GetGiftsResponse> callback) {
			ClientManager.Instance.Client.At("/gifts").Get<OZResponseWrapper<Model.GetGiftsResponse>>((err, res) => {
				if (err != null) {
					callback(err, null);
					return;
				}
				if (res != null) {
					if (res.result.Gifts != null) {
						this.Gifts = res.result.Gifts;
						if (res.result.Gifts.Count > 0) {
							for (int i = 0; i < res.result.Gifts.Count; i++) {
								// A MAIL notification is stored only for gift UIDs not yet known,
								// so repeated fetches add no duplicates. An empty gift list clears
								// every MAIL notification, while a null list leaves them as they
								// are.
								if(BELNEZA.Events.NotificationsManager.Instance.GetNotificationForID(Events.NotificationType.MAIL, res.result.Gifts[i].UID) == null){
									BELNEZA.Events.NotificationsManager.Instance.StoreNewNotification(Events.NotificationType.MAIL, res.result.Gifts[i].UID, true);
								}
							}
						} else {
							BELNEZA.Events.NotificationsManager.Instance.RemoveAllNotifications(Events.NotificationType.MAIL);
						}
					}
					if (res.result.NewsData != null) {
						this.News = res.result.NewsData;
						// Pinned items come first, then newer timestamps before older ones. For
						// example, pinned at 10, unpinned at 50 and unpinned at 20 sort in that
						// order.
						this.News.Sort((x, y) => {
							if (x.IsPinned != y.IsPinned) {
								return x.IsPinned ? -1 : 1;
							} else {
								return x.Timestamp == y.Timestamp ? 0 : x.Timestamp < y.Timestamp ? 1 : -1;
							}
						});
						if (res.result.NewsData.Count > 0) {
							for (int i = 0; i < res.result.NewsData.Count; i++) {
								// News notifications follow the same rule as gifts, keyed by each
								// item's _id, and an empty news list clears them all.
								if(BELNEZA.Events.NotificationsManager.Instance.GetNotificationForID(Events.NotificationType.NEWS, res.result.NewsData[i]._id) == null){
									BELNEZA.Events.NotificationsManager.Instance.StoreNewNotification(Events.NotificationType.NEWS, res.result.NewsData[i]._id, true);
								}
							}
						} else {
							BELNEZA.Events.NotificationsManager.Instance.RemoveAllNotifications(Events.NotificationType.NEWS);
						}
					}
				}
				callback(null, res.result);
			});
		}

		public void ClaimGift(Model.Gift gift, Action<ResponseError, Model.ClaimGiftResponse> callback) {
			var body = new Dictionary<string, object>();
            if (gift != null)
            {
                body["gift_uid"] = gift.UID;
            }
			ClientManager.Instance.Client.At("/gifts/claim").Body(body).Post<OZResponseWrapper<Model.ClaimGiftResponse>>((err, res) => {
				if (err != null) {
					callback(err, null);
					return;
				}
				// The drops applied are the items of the local gift object, not data from the
				// reply. They are recorded under the gift_claim source before the MAIL
				// notification for that UID is removed.
				var dropList = new List<Gamedata.IConsumable> ();
				for (var i = 0; i < gift.Items.Count; i++) {
					dropList.Add (gift.Items[i]);
				}
				Consumables.UpdateClientWithDrops (dropList, "gift_claim");
                BELNEZA.Events.NotificationsManager.Instance.RemoveNotification(Events.NotificationType.MAIL, gift.UID);
				callback(null, res.result);
			});
		}
	}
}
