// Plug-in stand-in for Google Play Games: the client interface, its configuration and result types, and the editor's dummy client.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4
    }

    public class PlayerStats
    {
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }

    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback, bool silent);
        bool IsAuthenticated();
        void SignOut();
        string GetUserId();
        string GetUserDisplayName();
        void GetServerAuthCode(Action<CommonStatusCodes, string> callback);
        void GetPlayerStats(Action<CommonStatusCodes, PlayerStats> callback);
    }

    /// <summary>The editor's client: nobody can sign in.</summary>
    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback, bool silent) { if (callback != null) callback(false); }
        public bool IsAuthenticated() { return false; }
        public void SignOut() { }
        public string GetUserId() { return "DummyID"; }
        public string GetUserDisplayName() { return "Player"; }
        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback) { callback(CommonStatusCodes.SignInRequired, null); }
        public void GetPlayerStats(Action<CommonStatusCodes, PlayerStats> callback) { callback(CommonStatusCodes.SignInRequired, new PlayerStats()); }
    }
}

namespace GooglePlayGames.OurUtils
{
    /// <summary>The plug-in's debug log, off as in a release build.</summary>
    public static class Logger
    {
        public static void d(string msg)
        {
        }
    }
}

namespace GooglePlayGames.Android
{
    /// <summary>The device bridge; the stand-in client needs nothing from it.</summary>
    internal class AndroidClient
    {
    }
}

namespace GooglePlayGames.Native
{
    using GooglePlayGames.BasicApi;

    /// <summary>The device client: one Google account on this device (GAME_GOOGLE_ACCOUNT names another); an interactive
    /// sign-in always succeeds, a silent one fails once the player has signed out on this device (remembered, as the
    /// Java side reports it through IsSignInDeclined).</summary>
    internal class NativeClient : IPlayGamesClient
    {
        bool m_signedIn;

        internal NativeClient(PlayGamesClientConfiguration configuration, Android.AndroidClient clientImpl)
        {
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            m_signedIn = !silent || UnityEngine.PlayerPrefs.GetInt(UnityEngine.AndroidDevice.SignInDeclinedKey, 0) == 0;
            if (m_signedIn) UnityEngine.PlayerPrefs.DeleteKey(UnityEngine.AndroidDevice.SignInDeclinedKey);
            if (callback != null) callback(m_signedIn);
        }

        public bool IsAuthenticated() { return m_signedIn; }
        public void SignOut() { m_signedIn = false; UnityEngine.PlayerPrefs.SetInt(UnityEngine.AndroidDevice.SignInDeclinedKey, 1); }
        public string GetUserId()
        {
            string account = Environment.GetEnvironmentVariable("GAME_GOOGLE_ACCOUNT");
            return "g" + (string.IsNullOrEmpty(account) ? UnityEngine.SystemInfo.deviceUniqueIdentifier.Substring(0, 20) : account);
        }
        public string GetUserDisplayName() { return "Player"; }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            if (m_signedIn) callback(CommonStatusCodes.Success, "local-auth-" + GetUserId());
            else callback(CommonStatusCodes.SignInRequired, null);
        }

        public void GetPlayerStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            callback(m_signedIn ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired, new PlayerStats());
        }
    }
}
