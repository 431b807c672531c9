using System;
using System.IO;
using BELNEZA.Client;
using AlertController = BELNEZA.Keystone.UI.AlertController;
using Hail.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings, sign-in, the first-time tutorial, notifications, telemetry, server errors and the developer menu, played from the hub.</summary>
    public class SettingsTests
    {
        static string NewDir() { return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")); }

        static T Popup<T>(UILayer layer) where T : WindowController { return WindowsManager.GetLayerComponent<T>(layer); }

        [Fact]
        public void TheSettingsSaveTheVolumesAndQualityAndALaterStartAppliesThem()
        {
            string dir = NewDir();
            GameHost.BootToHub(dir);

            // A slider's rect spans the popup: its left quarter is a quarter of the range.
            GameHost.Play("tap _SettingsButton", "wait 0.5", "drag musicSlider -480 0", "drag qualitySlider -960 0", "tap _CloseButton", "wait 1");

            Assert.Equal(0.25f, AudioManager.Instance.GetVolume(AudioManager.AudioType.MUSIC), 2);
            Assert.StartsWith("Lowest", RenderProfileManager.Instance.ActiveProfile._id);
            PlayerPrefs.Save();

            // The options come back from the server on the next start and the audio manager takes them.
            GameHost.BootToHub(dir);
            Assert.Equal(0.25f, SettingsManager.Instance.Settings.Options.musicVol, 2);
            Assert.Equal(0.25f, AudioManager.Instance.GetVolume(AudioManager.AudioType.MUSIC), 2);
            Assert.Equal(1f, AudioManager.Instance.GetVolume(AudioManager.AudioType.SFX), 2);
        }

        [Fact]
        public void TheDevicesLanguageLoadsItsOwnStringsFromTheServer()
        {
            Environment.SetEnvironmentVariable("GAME_LOCALE", "debug");
            try
            {
                GameHost.BootToHub();
                GameHost.Play("tap _SettingsButton", "wait 0.5");
                Assert.Equal("debug", LocalizationManager.Locale);
                Assert.Equal("[debug] Signed in to Google Play", Popup<SettingsPopupController>(UILayer.POPUP).signInStatus.text);
            }
            finally { Environment.SetEnvironmentVariable("GAME_LOCALE", null); }
        }

        [Fact]
        public void GooglePlayLinksFromTheSettingsAndALinkedAccountOffersTheSwitch()
        {
            // A Google account of this test's own, so that no other start finds it linked.
            string account = Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_GOOGLE_ACCOUNT", account);
            try
            {
                string first = NewDir(), second = NewDir();
                GameHost.BootToHub(first);
                string firstId = ClientManager.Instance.User.Id;
                GameHost.Play("tap _SettingsButton", "wait 0.5", "tap googleSignOutButton", "wait 0.5");
                PlayerPrefs.Save();

                // Another device: its guest is linked to the Google account from the settings.
                GameHost.BootToHub(second);
                string secondId = ClientManager.Instance.User.Id;
                Assert.NotEqual(firstId, secondId);
                GameHost.Play("tap _SettingsButton", "wait 0.5", "tap googleSignOutButton", "wait 0.5", "tap googleSignInButton", "wait 1");
                Assert.Equal("g" + account, ClientManager.Instance.User.Google.ID);
                Assert.Equal("Signed in to Google Play", Popup<SettingsPopupController>(UILayer.POPUP).signInStatus.text);

                // The first device, signed out, starts on its own account; signing in there meets the link (409).
                GameHost.BootToHub(first);
                Assert.Equal(firstId, ClientManager.Instance.User.Id);
                GameHost.Play("tap _SettingsButton", "wait 0.5", "tap googleSignInButton", "wait 1");
                AlertController alert = Popup<AlertController>(UILayer.CRITICAL);
                Assert.Equal(LocalizationManager.Instance.Localize("ID_GLOBAL_GOOGLE_PLAY_SWITCH_ACCOUNT"), alert.Message.text);

                // Yes: the game starts again on the linked account.
                GameHost.Play("tap GlobalPopup/Button1");
                GameHost.RunUntil(() => GameHost.ClientReady() && ClientManager.Instance.User != null && ClientManager.Instance.User.Id == secondId, 60);
            }
            finally { Environment.SetEnvironmentVariable("GAME_GOOGLE_ACCOUNT", null); }
        }

        // The hub tutorial's first sequence: its two dialogs, then the card choice and its confirmation.
        static readonly string[] ChooseACard = { "tap ButtonHitBox", "wait 0.5", "tap ButtonHitBox", "wait 0.5", "tap Card1/Button", "tap _ConfirmButton", "wait 0.5", "tap GlobalPopup/Button1", "wait 1" };

        [Fact]
        public void ANewAccountsTutorialGivesTheChosenCardWithTabsLockedAndIsNotShownAgain()
        {
            string dir = NewDir();
            MainHubController hub = GameHost.BootToHub(dir);
            GameHost.Play("wait 0.5");
            Assert.Equal("Welcome to the hub!", UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteDialogController>().GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text);
            Assert.NotNull(hub.GetHubTabController<RankingsTabController>(MainHubController.HubScreens.Rankings).GetComponentInChildren<MainHubTabLockedController>());

            GameHost.Play(ChooseACard);
            GameHost.RunUntil(() => SettingsManager.Instance.Settings.FTE.Contains("fte_hub_01"));
            Assert.Equal(10, CardManager.Instance.GetUserCardById("card_fireball").Accumulated);
            PlayerPrefs.Save();

            // The next start goes on from the next sequence: no welcome, no card choice.
            GameHost.BootToHub(dir);
            GameHost.Play("wait 0.5");
            Assert.True(BELNEZA.FTE.FtueManager.InTutorial);
            Assert.Null(UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteDialogController>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteChooseCardController>());
        }

        [Fact]
        public void TheTutorialsNotificationStepRegistersForPushAndGivesItsReward()
        {
            GameHost.BootToHub();
            int premium = ClientManager.Instance.UserStat.TotalPremiumCurrency;
            GameHost.Play(ChooseACard);
            GameHost.Play("tap btnglobalmenu(Clone)[1]", "wait 1", "tap ButtonHitBox", "wait 1", "tap _EnableButton", "wait 1");

            GameHost.RunUntil(() => ClientManager.Instance.User.PushRewarded);
            Assert.Equal(ClientManager.Instance.DeviceToken(), ClientManager.Instance.User.PushToken);
            Assert.Equal(premium + 50, ClientManager.Instance.UserStat.TotalPremiumCurrency);
            GameHost.Play("wait 1");
            Assert.False(BELNEZA.FTE.FtueManager.InTutorial);
        }
    }
}
