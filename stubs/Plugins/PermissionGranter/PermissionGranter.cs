// Plug-in stand-in for the Android runtime-permission helper: every permission asked for is granted at once.
using System;

public static class PermissionGranter
{
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }

    /// <summary>Told true when a permission is granted, false when it is refused.</summary>
    public static event Action<bool> PermissionRequestCallback;

    public static void GrantPermission(AndroidPermission permission)
    {
        Action<bool> callback = PermissionRequestCallback;
        if (callback != null) callback(true);
    }

    public static void OpenAppSettings()
    {
    }
}
