// Plug-in stand-in for the Facebook SDK (Facebook.Unity): initialises at once, logs nothing; a login signs in this device's local account.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString) { TokenString = tokenString; }
        public string TokenString { get; private set; }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string ContentType = "fb_content_type";
        public const string Currency = "fb_currency";
        public const string Level = "fb_level";
        public const string NumItems = "fb_num_items";
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        static bool s_loggedIn;

        /// <summary>True once this device's account has logged in.</summary>
        public static bool IsLoggedIn
        {
            get { return s_loggedIn; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            // Init finishes inside this call and onHideUnity is never called. The Facebook SDK
            // initialises asynchronously and calls onHideUnity when its own screens cover or
            // uncover the game.
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        /// <summary>Logs in the local account of this device (its data folder): its token is the same on every login.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            s_loggedIn = true;
            // No dialog is shown and the permissions are ignored. The token is a SHA-1 of the
            // device identifier and the data path, not one issued by Facebook.
            byte[] h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(UnityEngine.SystemInfo.deviceUniqueIdentifier + ":" + UnityEngine.Application.persistentDataPath));
            if (callback != null) callback(new Result { AccessToken = new AccessToken("local-fb-" + System.Convert.ToHexString(h).ToLowerInvariant()) });
        }

        /// <summary>
        /// App events and purchases are dropped here, where the Facebook SDK would send them to its
        /// app analytics.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
        }

        public static class Mobile
        {
            /// <summary>There is never a deferred app link: the result has no URL.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                if (callback != null) callback(new Result());
            }
        }

        sealed class Result : ILoginResult, IAppLinkResult
        {
            public string Error { get { return null; } }
            public string Url { get { return null; } }
            public AccessToken AccessToken { get; set; }
        }
    }
}
