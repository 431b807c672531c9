using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
    /// <summary>
    /// Inbox tab of the messaging popup. Like the news tab, it keeps the callback that tells the
    /// popup when a read view opens or closes. It shows the oldest gift still held (subject,
    /// sender, message, date); claiming it gives its items and shows the next one.
    /// </summary>
    public class MailboxController : TabViewCell
    {
        [SerializeField] private TextMeshProUGUI _SubjectText;
        [SerializeField] private TextMeshProUGUI _FromText;
        [SerializeField] private TextMeshProUGUI _MessageText;
        [SerializeField] private TextMeshProUGUI _DateText;
        [SerializeField] private GameObject _GiftGroup;
        [SerializeField] private GameObject _EmptyMessage;

        private System.Action<bool> _onOpenReadView;

        private List<Gift> Gifts
        {
            get { return ClientManager.Instance != null ? ClientManager.Instance.GiftService.Gifts : null; }
        }

        public void Init(PopupTopBarContainer topBar, System.Action<bool> readViewOpen)
        {
            _onOpenReadView = readViewOpen;
        }

        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ON_MESSAGING_UPDATE", Refresh);
            Refresh();
        }

        private void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("ON_MESSAGING_UPDATE", Refresh);
        }

        private Gift CurrentGift()
        {
            return Gifts != null && Gifts.Count > 0 ? Gifts[0] : null;
        }

        private void Refresh()
        {
            Gift gift = CurrentGift();
            if (_GiftGroup != null)
            {
                _GiftGroup.SetActive(gift != null);
            }
            if (_EmptyMessage != null)
            {
                _EmptyMessage.SetActive(gift == null);
            }
            if (gift == null)
            {
                return;
            }

            _SubjectText.text = gift.Subject;
            _FromText.text = gift.From;
            _MessageText.text = gift.Message;
            _DateText.text = gift.FormattedTimestamp();
        }

        public void OnClickClaim()
        {
            Gift gift = CurrentGift();
            if (gift == null)
            {
                return;
            }

            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            ClientManager.Instance.GiftService.ClaimGift(gift, (err, result) =>
            {
                WindowsManager.HideLoading(LoadingViewType.SERVER);
                // A refused claim keeps the gift shown.
                if (err != null)
                {
                    return;
                }
                Gifts.Remove(gift);
                Refresh();
            });
        }
    }
}
