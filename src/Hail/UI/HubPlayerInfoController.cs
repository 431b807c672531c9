/*
 * Keeps the hub's player info widget showing the local user, refreshing it at Start and whenever
 * the current guild, the player's guild or the confirmed username changes; it also opens the
 * player profile popup on request. Listeners are added in Start and removed in OnDestroy, so they
 * stay active while the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Events;

namespace Hail.UI { 
    [RequireComponent(typeof(UserInfoController))]
    public class HubPlayerInfoController : UIMonoBehaviour {

        [SerializeField] private UserInfoController _UserInfoView;

        // Use this for initialization
        private void Start() {

            GameEventsManager.Instance.RegisterListener("ON_CURRENT_GUILD_UPDATED", UpdateView);
            GameEventsManager.Instance.RegisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", UpdateView);
            GameEventsManager.Instance.RegisterListener("FTE_PVP_USERNAME_CONFIRMED", UpdateView);

            UpdateView();
        }

        private void UpdateView() {
    
            // Refreshes only when a stat provider is registered.
            IUserStatProvider provider = ServiceLocator.Get<IUserStatProvider>();
            if (provider != null) {
                _UserInfoView.SetInfoForLocalUser();
            }
        }

        public void OpenUserProfilePopup() {

            PlayerInfoController controller = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);
            if (controller != null) { // For some reason wasn't getting created correctly (possibly with prefabs manager caching)
                // The popup is initialised with the local user's nickname and with its clan button
                // shown.
                controller.Init(ServiceLocator.Get<IUserProvider>().User.Nickname, showClanButton: true);
            }
        }
        
        private void OnDestroy() {

            GameEventsManager.Instance.UnregisterListener("ON_CURRENT_GUILD_UPDATED", UpdateView);
            GameEventsManager.Instance.UnregisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", UpdateView);
            GameEventsManager.Instance.UnregisterListener("FTE_PVP_USERNAME_CONFIRMED", UpdateView);
        }
    }
}
