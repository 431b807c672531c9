using System;
using System.IO;
using System.Threading;
using BELNEZA.Client;
using BELNEZA.Keystone;
using UnityEngine;
using UnityEngine.EventSystems;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Runs the engine stand-in's player loop for the tests, and the services Core starts.</summary>
    public static class GameHost
    {
        public static readonly string AssetsDir = FindAssets();

        static string FindAssets()
        {
            string env = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
            if (!string.IsNullOrEmpty(env)) return env;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "assets", "gamedata.json")))
                    return Path.Combine(dir.FullName, "assets");
            }
            throw new DirectoryNotFoundException("assets/gamedata.json");
        }

        /// <summary>Frames until the condition holds; fails after the given number of seconds of real time.</summary>
        public static void RunUntil(Func<bool> done, double seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("condition not reached");
                EngineLoop.Frame();
                Thread.Sleep(1);
            }
        }

        /// <summary>A clean engine with a fresh data folder and the Core services, as Setup adds them.</summary>
        public static GameObject StartCore()
        {
            EngineLoop.Reset();
            ForgetServices();
            var setup = new GameObject("Setup");
            setup.RegisterComponent<Core>();
            EngineLoop.Frame();
            return setup;
        }

        /// <summary>A clean engine, a fresh data folder (or the given one), and the boot scene's root objects as stubs/Player builds them; Setup starts on the first frame.
        /// The game's requests go to the server stand-in.</summary>
        public static BootScript StartBoot(Action<string> beforeStart = null, string dataDir = null)
        {
            GameServer.Ensure();
            EngineLoop.Reset();
            string dir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            ForgetServices();
            // BootScripts of earlier tests stay subscribed to the plug-in's static event: forget them.
            typeof(PermissionGranter).GetField("PermissionRequestCallback", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            PermissionGranter.DenyRequests = false;
            // The game's event bus is a static singleton: a new start gets a new one, as a new process would.
            typeof(BELNEZA.Events.GameEventsManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            if (beforeStart != null) beforeStart(dir);

            return Program.BuildBootScene();
        }

        /// <summary>The service registry keeps its first provider of each type for the process's life, as the game's one Core does: each test's Core registers its own.</summary>
        static void ForgetServices()
        {
            typeof(BELNEZA.Keystone.Services.ServiceLocator).GetField("_serviceLocator", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>A tap on an object's button, as the event system delivers it.</summary>
        public static void Tap(GameObject go)
        {
            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The user's typed commands (README), played by the Player's hand frame by frame until the last is done.</summary>
        public static void Play(params string[] commands)
        {
            foreach (string c in commands) Hand.Enqueue(c);
            RunUntil(() => { Hand.Step(); return Hand.Idle; }, 60);
        }

        /// <summary>A first start (or, with a used data folder, a later one) up to the main hub with its tabs made.</summary>
        public static Hail.UI.MainHubController BootToHub(string dataDir = null)
        {
            BootUntil(() => GameModeManager.Instance != null && GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode
                && Hail.UI.WindowsManager.GetLayerComponent<Hail.UI.MainHubController>(Hail.UI.UILayer.SCREEN) != null
                && Hail.UI.WindowsManager.GetLayerComponent<Hail.UI.MainHubController>(Hail.UI.UILayer.SCREEN).GetHubTabController<BELNEZA.Keystone.UI.TabViewCell>(Hail.UI.MainHubController.HubScreens.Rankings) != null, dataDir);
            return Hail.UI.WindowsManager.GetLayerComponent<Hail.UI.MainHubController>(Hail.UI.UILayer.SCREEN);
        }

        /// <summary>The boot until the condition holds; the permission info popup is tapped when it shows.</summary>
        public static void BootUntil(Func<bool> until, string dataDir = null)
        {
            BootScript boot = StartBoot(null, dataDir);
            RunUntil(() =>
            {
                if (boot != null && boot.popupPermissions.activeInHierarchy) Tap(boot.popupPermissions);
                return until();
            }, 60);
        }

        public static bool ClientReady() { return ClientManager.Instance != null && ClientManager.Instance.IsClientReady; }

        public static string Md5(string text)
        {
            byte[] h = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(h).ToLowerInvariant();
        }

        /// <summary>A new account's hub tutorial played through with taps, as its player would: the two dialogs and the card choice, the loadout tab's
        /// step and its dialog, the notifications step; then back on the battle tab.</summary>
        public static void PlayHubTutorial()
        {
            Play("wait 0.5", "tap ButtonHitBox", "wait 0.5", "tap ButtonHitBox", "wait 0.5", "tap Card1/Button", "tap _ConfirmButton", "wait 0.5", "tap GlobalPopup/Button1", "wait 1",
                "tap btnglobalmenu(Clone)[1]", "wait 1", "tap ButtonHitBox", "wait 1", "tap _EnableButton", "wait 1", "tap btnglobalmenu(Clone)[2]", "wait 1");
        }
    }
}
