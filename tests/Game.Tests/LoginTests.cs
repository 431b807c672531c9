using System;
using System.IO;
using BELNEZA.Client;
using Hail.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The login chain against the game server stand-in, from the boot as Setup runs it.</summary>
    public class LoginTests
    {
        static string AccessToken { get { return EncryptedPlayerPrefs.GetString(ClientManager.CYCLONE_ACCESS_TOKEN_KEY); } }

        [Fact]
        public void AFirstStartCreatesAGuestStoresItsTokenAndGetsTheClientDataReady()
        {
            GameHost.BootUntil(GameHost.ClientReady);

            ClientManager client = ClientManager.Instance;
            Assert.True(client.User.Guest);
            Assert.False(string.IsNullOrEmpty(EncryptedPlayerPrefs.GetString(ClientManager.CYCLONE_GUEST_USER_TOKEN_KEY)));
            Assert.False(string.IsNullOrEmpty(AccessToken));
            Assert.True(InAppPurchaseManager.Instance._isBillingInitialized);
            Assert.True(GamedataManager.Instance.Initialized);
            Assert.Equal(client.GamedataInfo.hash, GamedataManager.Instance.Hash);
            Assert.NotEmpty(GamedataManager.Instance.Gamedata.Cards.Items);
            Assert.NotNull(client.UserStat);
            Assert.NotNull(SettingsManager.Instance.Settings);
        }

        [Fact]
        public void ALaterStartLogsInWithTheStoredToken()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            GameHost.BootUntil(GameHost.ClientReady, dir);
            string userId = ClientManager.Instance.User.Id;
            string token = AccessToken;
            PlayerPrefs.Save();

            GameHost.BootUntil(GameHost.ClientReady, dir);

            // The token login keeps the session token; a guest login would have been given a new one.
            Assert.Equal(userId, ClientManager.Instance.User.Id);
            Assert.Equal(token, AccessToken);
        }

        [Fact]
        public void TheLoginGoesOnToTheMainHub()
        {
            // The hub's tabs are made on the frame after it opens.
            GameHost.BootToHub();

            GlobalHudController hud = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);
            Assert.NotNull(hud.TopBar);
            Assert.NotNull(hud.BottomBar);
            MainHubController hub = WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN);
            Assert.NotNull(hub.GetHubTabController<StoreTabController>(MainHubController.HubScreens.Rewards));
            Assert.NotNull(hub.GetHubTabController<LoadoutTabController>(MainHubController.HubScreens.Loadout));
            Assert.NotNull(hub.GetHubTabController<BELNEZA.Keystone.UI.TabViewCell>(MainHubController.HubScreens.Battle).GetComponent<PreBattleScreenController>());
            Assert.NotNull(hub.GetHubTabController<GuildTabController>(MainHubController.HubScreens.Chat));
            Assert.NotNull(hub.GetHubTabController<RankingsTabController>(MainHubController.HubScreens.Rankings));
        }

        [Fact]
        public void GameDataWhoseMd5DiffersFromTheServersHashIsRefused()
        {
            GameServer.Ensure();
            GameHost.StartCore();
            // The UI bundle, as Setup loads it before the login, for the error popup.
            bool uiLoaded = false;
            BELNEZA.AssetManager.Instance.LoadBundle("ui_bundle", s => uiLoaded = true);
            GameHost.RunUntil(() => uiLoaded);
            // The stand-in's game data under a fresh address, checked against a hash of other data.
            string url = GameServer.Address + "/gamedata/" + Guid.NewGuid().ToString("N") + "/gamedata.json";

            GamedataManager.Instance.DownloadAndParse(url, GameHost.Md5("{}"), "v-md5-test", null);
            GameHost.RunUntil(() => ClientErrorManager.FatalErrorActive);

            // The game's own fatal-error popup, for the hash (a failed download would say ID_ERROR_SLOW_CONNECTION).
            var popup = WindowsManager.GetLayerComponent<BELNEZA.Keystone.UI.AlertController>(UILayer.CRITICAL);
            Assert.Equal(LocalizationManager.Instance.Localize("ID_ERROR_INVALID_GD_HASH"), popup.Message.text);
            Assert.False(GamedataManager.Instance.Initialized);
            Assert.Null(GamedataManager.Instance.Gamedata);
            Assert.Null(GamedataManager.Instance.Hash);
        }
    }
}
