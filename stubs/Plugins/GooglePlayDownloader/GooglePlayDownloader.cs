// Plug-in stand-in for the Google Play expansion-file (OBB) downloader: the expansion folder is local, and fetching writes the main file at once.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    const string MainFile = "main.1.obb";
    const string PatchFile = "patch.1.obb";

    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>The main expansion file's path if it is there, else null.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        string path = GetMainOBBPath_ifNoExist(expansionFilePath);
        return File.Exists(path) ? path : null;
    }

    /// <summary>Where the main expansion file is, whether or not it is there.</summary>
    public static string GetMainOBBPath_ifNoExist(string expansionFilePath)
    {
        return expansionFilePath == null ? null : Path.Combine(expansionFilePath, MainFile);
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null) return null;
        string path = Path.Combine(expansionFilePath, PatchFile);
        return File.Exists(path) ? path : null;
    }

    /// <summary>The download completes at once: an empty main expansion file is written.</summary>
    public static void FetchOBB()
    {
        string path = GetMainOBBPath_ifNoExist(GetExpansionFilePath());
        if (!File.Exists(path)) File.WriteAllBytes(path, new byte[0]);
    }
}
