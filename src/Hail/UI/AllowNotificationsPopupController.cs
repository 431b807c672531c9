/*
 * Offers a HardCurrency reward for enabling push notifications. Start puts the reward amount from
 * game constants into the button text, and the popup closes itself after its intro if the user was
 * already rewarded. OnClickEnable registers for push behind a loading view and a locked top bar.
 * It shows an alert on failure, or a reward callout, fly effect and bar animation on success.
 */
using BELNEZA.Client;
using UnityEngine;

namespace Hail.UI
{
    public class AllowNotificationsPopupController : WindowController
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI _RewardText;

        private int _rewardAmount;

        protected override void Start()
        {
            base.Start();

            // Reads push_enable_hc_reward with 0 as the default; the same value labels the success
            // callout.
            _rewardAmount = GamedataProvider.Gamedata.Constants.GetIntConstant("push_enable_hc_reward", 0);
            _RewardText.text = string.Format(LocalizationProvider.Localize("ID_BUTTON_ENABLEANDGET"), _rewardAmount); 
        }

        protected override void OnWindowIntroComplete()
        {
            base.OnWindowIntroComplete();

            // An already rewarded user is closed out right after the intro, which also broadcasts
            // the closed event.
            if (ClientManager.Instance.User.PushRewarded)
            {
                OnClose();
                return;
            }
        }

        public void OnClickEnable()
        {
            WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
            GlobalTopBarController.LockUpdates(true);
            ClientManager.Instance.RegisterPush(delegate (BELNEZA.Client.ResponseError err)
            {
                WindowsManager.HideLoading(LoadingViewType.SERVER);
                GlobalTopBarController.LockUpdates(false);
                // On failure the loading view and top bar lock are already released, and the popup
                // stays open so the button can be pressed again.
                if (err != null)
                {
                    var alert = new BELNEZA.Keystone.UI.Alert.Config
                    {
                        Title = LocalizationManager.Instance.Localize("Error"),
                        Message = LocalizationManager.Instance.Localize("Unable to register for push notifications at this time. Please try again later."),
                        UILayer = UILayer.POPUP
                    };
                    BELNEZA.Keystone.UI.Alert.Show(alert);
                    return;
                }

                // The position is copied before OnClose, so the callout chain does not depend on
                // the popup's text object.
                Vector3 spawnPos = _RewardText.transform.position;
                var fxType = GlobalTopBarController.FXStatType.HardCurrency;

                // Callout
                GlobalCalloutsController.ShowCallout("+" + _rewardAmount, spawnPos, "Hail/0.0_Global/HudTextCallout", delegate ()
                {
                    // FX
                    GlobalTopBarController.PlayFlyFX(spawnPos, fxType, delegate ()
                    {
                        // Stat Refresh Animation
                        GlobalTopBarController.AnimateBarValues(null);
                    });
                });
                // The popup closes right away, while the callout, fly effect and bar animation
                // continue in sequence.
                OnClose();

            });
        }

        public void OnClose()
        {
            Close();
            BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("ALLOW_NOTIFICATIONS_POPUP_CLOSED");
        }
    }
}
