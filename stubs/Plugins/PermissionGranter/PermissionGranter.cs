// Plug-in stand-in for the Android runtime-permission helper: every permission asked for is granted at once (refused when DenyRequests is set).
using System;

public static class PermissionGranter
{
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }

    /// <summary>The user's answer to every request: refuse. Starts from GAME_DENY_PERMISSIONS=1; a test may set it.</summary>
    public static bool DenyRequests = Environment.GetEnvironmentVariable("GAME_DENY_PERMISSIONS") == "1";

    /// <summary>Told true when a permission is granted, false when it is refused.</summary>
    public static event Action<bool> PermissionRequestCallback;

    public static void GrantPermission(AndroidPermission permission)
    {
        Action<bool> callback = PermissionRequestCallback;
        if (callback != null) callback(!DenyRequests);
    }

    public static void OpenAppSettings()
    {
    }
}
