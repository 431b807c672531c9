/*
 * Tests the boot sequence: GameHost.StartBoot starts it, optionally running a setup callback
 * first, and GameHost.RunUntil steps frames until a condition holds. Each test then checks the
 * boot popups, the recorded PlayerPrefs and whether MainObb resolves a path, where null means no
 * main expansion file is mounted.
 */
using System.IO;
using Hail.UI;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        static string MainObb()
        {
            return GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath());
        }

        [Fact]
        public void SetupReachesTheTitleScreenModeWithItsWindowOpen()
        {
            BootScript boot = GameHost.StartBoot();
            GameHost.RunUntil(() =>
            {
                // Tapping the permissions popup whenever it shows lets the boot get past the
                // storage request and on to the title screen.
                if (boot != null && boot.popupPermissions.activeInHierarchy) GameHost.Tap(boot.popupPermissions);
                return GameModeManager.Instance != null && GameModeManager.Instance.GameModeObject != null
                    && WindowsManager.GetLayerComponent<TitleScreenController>(UILayer.LOADING) != null;
            });

            Assert.Equal(GameModeManager.GameModeType.TitleScreenMode, GameModeManager.Instance.CurrentModeType);
            Assert.NotNull(GameModeManager.Instance.GameModeObject.GetComponent<TitleScreenMode>());
            Assert.True(WindowsManager.GetLayerComponent<TitleScreenController>(UILayer.LOADING).gameObject.activeInHierarchy);
            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // boot object was destroyed; Assert.Null would not see that.
            Assert.True(boot == null);   // LetsGo removed the boot UI
        }

        [Fact]
        public void WithThePermissionRecordedTheBootGoesStraightToTheObbMount()
        {
            BootScript boot = GameHost.StartBoot(dir => { PlayerPrefs.SetInt("WifiOk", 1); PlayerPrefs.Save(); });
            bool popupShown = false;
            GameHost.RunUntil(() =>
            {
                // The |= latches the flag, so a popup seen on any single frame still fails the
                // test even if it hides again.
                popupShown |= boot.popupPermissions.activeInHierarchy;
                return MainObb() != null;
            });

            Assert.False(popupShown);
            // A CanvasGroup alpha of 0 means the boot canvas was faded out.
            Assert.Equal(0f, boot.BootCanvas.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void PermissionDeniedTwiceShowsMediaRequiredAndRecordsTheDenial()
        {
            BootScript boot = GameHost.StartBoot(dir => PermissionGranter.DenyRequests = true);
            // With DenyRequests set, each tap is answered with a denial; the media-required popup
            // must stay hidden until the second denial.
            for (int asked = 0; asked < 2; asked++)
            {
                GameHost.RunUntil(() => boot.popupPermissions.activeInHierarchy);
                Assert.False(boot.popupMediaRequired.activeInHierarchy);
                GameHost.Tap(boot.popupPermissions);
            }

            Assert.True(boot.popupMediaRequired.activeInHierarchy);
            Assert.False(boot.popupPermissions.activeInHierarchy);
            Assert.Equal(1, PlayerPrefs.GetInt("denied_google_twice"));
            Assert.Null(MainObb());

            // The next launch, still denied, asks again at once instead of mounting without storage access.
            PlayerPrefs.Save();
            // The relaunch reads its data directory from GAME_DATA_DIR, so the denial saved just
            // above is there at start.
            boot = GameHost.StartBoot(dir => PermissionGranter.DenyRequests = true, System.Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
            GameHost.RunUntil(() => boot.popupMediaRequired.activeInHierarchy);
            Assert.Null(MainObb());
        }
    }
}
