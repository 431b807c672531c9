// The start: plays the engine's part: builds the boot scene's root objects (Setup, BootUI), or with --selector the developer menu's scene (SelectorMenu), and runs the player loop at 30 fps, playing the user's typed commands (Hand) from standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const double FrameSeconds = 1.0 / 30.0;
    static BootScript s_boot;
    static readonly HashSet<int> s_seen = new HashSet<int>();
    static readonly HashSet<GameObject> s_shown = new HashSet<GameObject>();

    static int Main(string[] args)
    {
        double limit = 0;
        int i = Array.IndexOf(args, "--seconds");
        if (i >= 0 && i + 1 < args.Length) limit = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);

        // The game's servers are the stand-in on this machine (README: GAME_SERVER_OVERRIDE), port 3000 unless set.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_OVERRIDE")))
            Environment.SetEnvironmentVariable("GAME_SERVER_OVERRIDE", "http://127.0.0.1:3000");

        bool stop = false;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };

        // There is no scene file: when the code loads "Boot" again, its objects are built again.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Boot" && mode == LoadSceneMode.Single) BuildBootScene(); };
        if (Array.IndexOf(args, "--selector") >= 0) BuildSelectorScene();
        else BuildBootScene();

        // The user's commands, one a line; piped from a file, the Player stops once the last has been played.
        bool inputEnded = false;
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) Hand.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true };
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !stop && !EngineLoop.QuitRequested && (limit <= 0 || clock.Elapsed.TotalSeconds < limit); frame++)
        {
            if (inputEnded && Console.IsInputRedirected && Hand.Idle) break;
            Hand.Step();
            Trace();   // what a tap opened at once, before its frame runs
            EngineLoop.Frame((float)FrameSeconds);
            Trace();
            TapPermissionInfo();
            double wait = frame * FrameSeconds - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        if (!EngineLoop.QuitRequested) Application.Quit();
        EngineLoop.Frame((float)FrameSeconds);   // OnApplicationQuit, PlayerPrefs saved
        return 0;
    }

    /// <summary>The boot scene's root objects: "Setup", the offline strings, and "BootUI" with BootScript and the children its Awake finds by name.</summary>
    public static BootScript BuildBootScene()
    {
        new GameObject("Setup").AddComponent<Setup>();
        new GameObject("offline_loc_en").AddComponent<BootOfflineLoc>().locData = Resources.Load<TextAsset>("OfflineData/offline_loc_en");

        // Built inactive, then activated, so BootScript wakes with its references set, as after a scene load.
        GameObject bootUI = new GameObject("BootUI");
        bootUI.SetActive(false);
        GameObject canvas = Child(bootUI, "BootCanvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasGroup>().alpha = 0f;
        Child(Child(canvas, "FileBar"), "BarTexture").AddComponent<Image>();
        GameObject overall = Child(canvas, "OverallBar");
        Child(overall, "BarTexture").AddComponent<Image>();
        Child(overall, "Text").AddComponent<Text>();

        BootScript boot = bootUI.AddComponent<BootScript>();
        boot.BootCanvas = canvas.GetComponent<Canvas>();
        boot.popupPermissions = Popup(canvas, "PopupPermissions", boot.PermissionInfoClicked);
        boot.popupNoConnection = Popup(canvas, "PopupNoConnection", boot.RetryDownload);
        boot.popupMediaRequired = Popup(canvas, "PopupMediaRequired", boot.GoToSettings);
        boot.popupDialog = Popup(canvas, "PopupDialog", null);
        s_boot = boot;
        bootUI.SetActive(true);
        return boot;
    }

    /// <summary>The developer menu's scene: its camera and the SelectorMenu, whose HAIL button loads the boot scene.</summary>
    public static SelectorMenu BuildSelectorScene()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return new GameObject("SelectorMenu").AddComponent<SelectorMenu>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A hidden popup; its button calls the BootScript method the scene wires to it.
    static GameObject Popup(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = Child(parent, name);
        go.SetActive(false);
        if (onClick != null) go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    // The user's part: the permission info popup's button is tapped when it shows.
    static void TapPermissionInfo()
    {
        if (s_boot == null || !s_boot.popupPermissions.activeInHierarchy) return;
        Console.WriteLine("[Player] tap: " + s_boot.popupPermissions.name);
        ExecuteEvents.Execute(s_boot.popupPermissions, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    // A line for each game script that appears in the scene (an alert's or a callout's text with it) and each boot popup shown, so every boot step shows in the output.
    static void Trace()
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (mb.GetType().Assembly == typeof(UnityEngine.Object).Assembly || !s_seen.Add(mb.GetInstanceID())) continue;
            string path = mb.name;
            for (Transform t = mb.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            Console.WriteLine("[Player] t=" + Time.time.ToString("0.0") + " " + path + ": " + mb.GetType().Name);
            // An alert popup's text, as the player would read it.
            BELNEZA.Keystone.UI.AlertController alert = mb as BELNEZA.Keystone.UI.AlertController;
            if (alert != null && alert.Title != null) Console.WriteLine("[Player] t=" + Time.time.ToString("0.0") + " popup: " + alert.Title.text + ": " + alert.Message.text);
            // A callout's text: it shows only for a moment.
            Hail.UI.BaseCalloutController callout = mb as Hail.UI.BaseCalloutController;
            if (callout != null && !string.IsNullOrEmpty(callout.Text)) Console.WriteLine("[Player] t=" + Time.time.ToString("0.0") + " callout: " + callout.Text);
        }
        if (s_boot == null) return;
        foreach (GameObject popup in new[] { s_boot.popupPermissions, s_boot.popupNoConnection, s_boot.popupMediaRequired, s_boot.popupDialog })
        {
            if (popup.activeInHierarchy && s_shown.Add(popup)) Console.WriteLine("[Player] t=" + Time.time.ToString("0.0") + " shown: " + popup.name);
            else if (!popup.activeInHierarchy) s_shown.Remove(popup);
        }
    }
}
