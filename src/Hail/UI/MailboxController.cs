using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    /// <summary>
    /// Inbox tab of the messaging popup. Like the news tab, it keeps the callback that tells the
    /// popup when a read view opens or closes.
    /// </summary>
    public class MailboxController : TabViewCell
    {
        private System.Action<bool> _onOpenReadView;

        public void Init(PopupTopBarContainer topBar, System.Action<bool> readViewOpen)
        {
            _onOpenReadView = readViewOpen;
        }
    }
}
