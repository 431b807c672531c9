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
        /// <summary>
        /// A new folder under the temp directory each call; boots that share one folder act as
        /// later starts on the same device.
        /// </summary>
        static string NewDir() { return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")); }

        /// <summary>
        /// Null when no window of type T is on that layer, which the expired-token test uses to
        /// check that no popup appeared.
        /// </summary>
        static T Popup<T>(UILayer layer) where T : WindowController { return WindowsManager.GetLayerComponent<T>(layer); }

        [Fact]
        public void TheSettingsSaveTheVolumesAndQualityAndALaterStartAppliesThem()
        {
            string dir = NewDir();
            GameHost.BootToHub(dir);

            // A slider's rect spans the popup: its left quarter is a quarter of the range.
            GameHost.Play("tap _SettingsButton", "wait 0.5", "drag musicSlider 480 540", "drag qualitySlider 0 540", "tap _CloseButton", "wait 1");

            // The drag to x 480 sets the music volume to a quarter of the range, 0.25; the 2
            // compares to two decimal places.
            Assert.Equal(0.25f, AudioManager.Instance.GetVolume(AudioManager.AudioType.MUSIC), 2);
            // Dragging the quality slider to x 0 picks the lowest render profile.
            Assert.StartsWith("Lowest", RenderProfileManager.Instance.ActiveProfile._id);
            // Writes the prefs, including the stored token, to the data folder so the second boot
            // logs in as the same user.
            PlayerPrefs.Save();

            // The options come back from the server on the next start and the audio manager takes them.
            GameHost.BootToHub(dir);
            // The volume is read back from the settings the server returned, not only from the
            // audio manager.
            Assert.Equal(0.25f, SettingsManager.Instance.Settings.Options.musicVol, 2);
            Assert.Equal(0.25f, AudioManager.Instance.GetVolume(AudioManager.AudioType.MUSIC), 2);
            // The SFX slider was never dragged, so it stays at full volume.
            Assert.Equal(1f, AudioManager.Instance.GetVolume(AudioManager.AudioType.SFX), 2);
        }

        [Fact]
        public void TheDevicesLanguageLoadsItsOwnStringsFromTheServer()
        {
            // GAME_LOCALE sets the device language; it is cleared in finally so later tests boot
            // in the default locale.
            Environment.SetEnvironmentVariable("GAME_LOCALE", "debug");
            try
            {
                GameHost.BootToHub();
                GameHost.Play("tap _SettingsButton", "wait 0.5");
                Assert.Equal("debug", LocalizationManager.Locale);
                // Strings of the debug locale carry a "[debug] " prefix, so this text shows they
                // came from that locale.
                Assert.Equal("[debug] Signed in to Google Play", Popup<SettingsPopupController>(UILayer.POPUP).signInStatus.text);
            }
            finally { Environment.SetEnvironmentVariable("GAME_LOCALE", null); }
        }

        [Fact]
        public void GooglePlayLinksFromTheSettingsAndALinkedAccountOffersTheSwitch()
        {
            // A Google account of this test's own, so that no other start finds it linked.
            string account = Guid.NewGuid().ToString("N");
            // Cleared in finally, so later boots do not sign in with this account.
            Environment.SetEnvironmentVariable("GAME_GOOGLE_ACCOUNT", account);
            try
            {
                string first = NewDir(), second = NewDir();
                GameHost.BootToHub(first);
                string firstId = ClientManager.Instance.User.Id;
                // Signing out here keeps the first device on its own account when it starts again.
                GameHost.Play("tap _SettingsButton", "wait 0.5", "tap googleSignOutButton", "wait 0.5");
                PlayerPrefs.Save();

                // Another device: its guest is linked to the Google account from the settings.
                GameHost.BootToHub(second);
                string secondId = ClientManager.Instance.User.Id;
                // Separate data folders give separate guest accounts.
                Assert.NotEqual(firstId, secondId);
                GameHost.Play("tap _SettingsButton", "wait 0.5", "tap googleSignOutButton", "wait 0.5", "tap googleSignInButton", "wait 1");
                // The linked ID is expected to be the account name with "g" in front.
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
                // Allows 60 s, since the restart runs a whole login before the user matches the
                // second device's.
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
            // The second text in the dialog holds its message; the first is taken to be something
            // else.
            Assert.Equal("Welcome to the hub!", UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteDialogController>().GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text);
            // The rankings tab carries a locked overlay while the tutorial runs.
            Assert.NotNull(hub.GetHubTabController<RankingsTabController>(MainHubController.HubScreens.Rankings).GetComponentInChildren<MainHubTabLockedController>());

            // The count before the tutorial; the choice should add 10, so 3 held would become 13.
            int held = CardManager.Instance.GetUserCardById("card_fireball").Accumulated;
            GameHost.Play(ChooseACard);
            // The reward arrives after the server saves the step, so this waits for "fte_hub_01"
            // before checking the count.
            GameHost.RunUntil(() => SettingsManager.Instance.Settings.FTE.Contains("fte_hub_01"));
            Assert.Equal(held + 10, CardManager.Instance.GetUserCardById("card_fireball").Accumulated);
            PlayerPrefs.Save();

            // The next start goes on from the next sequence: no welcome, no card choice.
            GameHost.BootToHub(dir);
            GameHost.Play("wait 0.5");
            // The tutorial is still running, now on a later sequence.
            Assert.True(BELNEZA.FTE.FtueManager.InTutorial);
            Assert.Null(UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteDialogController>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<BELNEZA.FTE.FteChooseCardController>());
        }

        [Fact]
        public void TheTutorialsNotificationStepRegistersForPushAndGivesItsRewardAndAPauseSchedulesTheChestReminder()
        {
            GameHost.BootToHub();
            // Premium currency before the tutorial; the push step should add 50.
            int premium = ClientManager.Instance.UserStat.TotalPremiumCurrency;
            GameHost.PlayHubTutorial();

            GameHost.RunUntil(() => ClientManager.Instance.User.PushRewarded);
            // The push token the server stored must match this device's token.
            Assert.Equal(ClientManager.Instance.DeviceToken(), ClientManager.Instance.User.PushToken);
            Assert.Equal(premium + 50, ClientManager.Instance.UserStat.TotalPremiumCurrency);
            GameHost.Play("wait 1");
            Assert.False(BELNEZA.FTE.FtueManager.InTutorial);

            // With a push token and a chest to open, going to the background schedules the reminder.
            var logged = new System.Collections.Generic.List<string>();
            // Collects every logged message while the pause runs.
            Application.LogCallback log = (message, trace, type) => logged.Add(message);
            Application.logMessageReceived += log;
            try { GameHost.Play("pause 0.2"); }
            finally { Application.logMessageReceived -= log; }
            // The reminder is logged with its id, its delay in seconds and its text.
            Assert.Contains(logged, m => m.Contains("local notification 2 in 3600 s: Card Battle: A chest is waiting for you to open it!"));
        }

        [Fact]
        public void GoingToTheBackgroundBeforeTheLoginHasAnsweredThrowsNothing()
        {
            // Boots only until the client manager exists but no user has come back from the login.
            GameHost.BootUntil(() => ClientManager.Instance != null && ClientManager.Instance.User == null);
            var thrown = new System.Collections.Generic.List<string>();
            // Only messages logged as exceptions count as thrown.
            Application.LogCallback log = (message, trace, type) => { if (type == LogType.Exception) thrown.Add(message); };
            Application.logMessageReceived += log;
            try { GameHost.Play("pause 0.2"); }
            finally { Application.logMessageReceived -= log; }
            Assert.Empty(thrown);
        }

        // The server stand-in's setting: the route answers with that code the given number of times.
        static void ServerAnswers(string route, int code, int times)
        {
            // The using block disposes the client once the request is done.
            using (var http = new System.Net.Http.HttpClient())
            {
                // Builds JSON such as {"route":"/settings/options","code":430,"times":1}.
                string body = "{\"route\":\"" + route + "\",\"code\":" + code + ",\"times\":" + times + "}";
                // Blocks on the response; a non-success status throws, failing the test before it
                // plays anything.
                http.PostAsync(GameServer.Address + "/debug/errors", new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            }
        }

        // Saving a changed option: the request the server is set to refuse.
        static readonly string[] SaveAnOption = { "tap _SettingsButton", "wait 0.5", "drag musicSlider 480 540", "tap _CloseButton", "wait 0.5" };

        [Fact]
        public void MaintenanceShowsItsPopupAndContinueLogsInAgain()
        {
            GameHost.BootToHub();
            string userId = ClientManager.Instance.User.Id;
            // One refusal only, so the login after Continue succeeds.
            ServerAnswers("/settings/options", 430, 1);
            GameHost.Play(SaveAnOption);

            Assert.Equal(LocalizationManager.Instance.Localize("ID_ERROR_MAINTENANCE_MODE"), Popup<AlertController>(UILayer.CRITICAL).Message.text);
            GameHost.Play("tap GlobalPopup/Button1");
            // The game first drops back to the title screen, then logs in again and returns to the
            // hub menu.
            GameHost.RunUntil(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.TitleScreenMode);
            GameHost.RunUntil(() => GameHost.ClientReady() && ClientManager.Instance.User != null && GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode, 60);
            Assert.False(ClientErrorManager.FatalErrorActive);
            // The new login keeps the same user.
            Assert.Equal(userId, ClientManager.Instance.User.Id);
        }

        [Fact]
        public void AnExpiredTokenIsRenewedBySigningInAgainWithoutAPopup()
        {
            GameHost.BootToHub();
            string token = EncryptedPlayerPrefs.GetString(ClientManager.CYCLONE_ACCESS_TOKEN_KEY);
            ServerAnswers("/settings/options", 420, 1);
            GameHost.Play(SaveAnOption);

            // Waits for a stored token that is both new and non-empty, so the renewal has
            // finished.
            GameHost.RunUntil(() => GameHost.ClientReady() && EncryptedPlayerPrefs.GetString(ClientManager.CYCLONE_ACCESS_TOKEN_KEY) != token && !string.IsNullOrEmpty(EncryptedPlayerPrefs.GetString(ClientManager.CYCLONE_ACCESS_TOKEN_KEY)), 60);
            Assert.Null(Popup<AlertController>(UILayer.CRITICAL));
        }

        [Fact]
        public void AForcedUpdateSendsThePlayerToTheStore()
        {
            GameHost.BootToHub();
            string opened = null;
            // Substring(21) drops the 21-character "Application.OpenURL: " prefix, leaving the
            // opened link.
            Application.LogCallback log = (message, stack, type) => { if (message.StartsWith("Application.OpenURL: ")) opened = message.Substring(21); };
            Application.logMessageReceived += log;
            try
            {
                ServerAnswers("/settings/options", 440, 1);
                GameHost.Play(SaveAnOption);
                Assert.Equal(LocalizationManager.Instance.Localize("ID_ERROR_FORCE_UPDATE_MESSAGE"), Popup<AlertController>(UILayer.CRITICAL).Message.text);
                GameHost.Play("tap GlobalPopup/Button1");
                // The popup's button opens the store link named in the game data's constants.
                Assert.Equal(GamedataManager.Instance.Gamedata.Constants.GetConstantByID("android_store"), opened);
            }
            finally { Application.logMessageReceived -= log; }
        }

        [Fact]
        public void AnOutageThatOutlastsTheRetriesShowsTheServerUnavailablePopup()
        {
            GameHost.BootToHub();
            // Three refusals: every attempt fails and the popup follows; the 40 s limit covers the
            // 5 s and 10 s waits.
            ServerAnswers("/settings/options", 503, 3);
            GameHost.Play(SaveAnOption);

            // Each attempt waits longer before the next (5 s, then 10 s).
            GameHost.RunUntil(() => ClientErrorManager.FatalErrorActive, 40);
            Assert.Equal(LocalizationManager.Instance.Localize("ID_ERROR_SERVER_UNAVAIL"), Popup<AlertController>(UILayer.CRITICAL).Message.text);
        }

        [Fact]
        public void AButtonTapIsReportedToTheServersAnalyticsWhileTheGameDataHasTelemetry()
        {
            GameHost.BootToHub();
            var sent = new System.Collections.Generic.List<string>();
            // Records the path of each request the client sends from here on.
            ClientManager.Instance.Client.Middleware.BeforeRequest(req => sent.Add(req.Path));
            Assert.NotNull(GamedataManager.Instance.Gamedata.Telemetry);

            // The FAQ button tap is the tap that should be reported.
            GameHost.Play("tap _SettingsButton", "wait 0.5", "tap _FaqButton", "wait 0.5");
            Assert.Contains("/analytics", sent);
        }

        [Fact]
        public void TheDeveloperMenusServerChoiceAndTogglesAreKeptAndHailStartsTheGame()
        {
            GameServer.Ensure();
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", NewDir());
            // When the selector loads the Boot scene, its root objects are built as StartBoot
            // builds them.
            Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> boot = (scene, mode) => { if (scene.name == "Boot") Program.BuildBootScene(); };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += boot;
            // The starting value, so the toggle's expected stored value can be worked out: enabled
            // gives 0, disabled gives 1.
            bool fte = Setup.FTEEnabled;
            try
            {
                Program.BuildSelectorScene();
                GameHost.Play("wait 0.2", "tap LOCAL", "tap FTE", "wait 0.2");
                Assert.Equal(ClientManager.Servers.LOCAL, ClientManager.GetURI());
                // Tapping FTE stores the opposite of the starting setting.
                Assert.Equal(fte ? 0 : 1, PlayerPrefs.GetInt("fte_enabled_pref"));

                GameHost.Play("tap HAIL");
                // Waits until the Boot scene's script exists, which shows HAIL loaded it.
                GameHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<BootScript>() != null);
                Assert.Equal(3, PlayerPrefs.GetInt("server_pref"));
                Assert.True(Setup.LoadHail);
            }
            finally
            {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= boot;
                // Resets the static Setup flags the selector changed, so later boots in this
                // process start as usual.
                Setup.LoadHail = false;
                Setup.LoadPrototypeOnStart = true;
                Setup.fromSelector = false;
            }
        }
    }
}
