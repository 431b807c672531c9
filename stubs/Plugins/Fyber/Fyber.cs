// Plug-in stand-in for the Fyber ads SDK (FyberPlugin): starts, and no ad is ever filled.
using System;
using System.Collections.Generic;

namespace FyberPlugin
{
    public enum AdFormat
    {
        OFFER_WALL, REWARDED_VIDEO
    }

    public class Settings
    {
    }

    public class Fyber
    {
        string m_appId;
        string m_userId;
        string m_securityToken;
        bool m_manualPrecaching;

        public static Fyber With(string appId)
        {
            return new Fyber { m_appId = appId };
        }

        public Fyber WithUserId(string userId)
        {
            m_userId = userId;
            return this;
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            m_securityToken = securityToken;
            return this;
        }

        public Fyber WithManualPrecaching()
        {
            m_manualPrecaching = true;
            return this;
        }

        public Settings Start()
        {
            // Nothing is initialised: the app id, user id, token and precaching choice are only
            // kept. The real Start brings up the SDK before handing back its Settings.
            return new Settings();
        }
    }

    public class RequestError
    {
        public string Description { get; internal set; }
    }

    public class Ad
    {
        /// <summary>
        /// No ad is shown here, and neither AdStarted nor AdFinished is raised, unlike a real Fyber
        /// ad.
        /// </summary>
        public void Start()
        {
        }
    }

    public class AdResult
    {
        public string Message { get; internal set; }
    }

    public interface RequestCallback
    {
        void OnAdAvailable(Ad ad);
        void OnAdNotAvailable(AdFormat adFormat);
        void OnRequestError(RequestError error);
    }

    /// <summary>Events the SDK raises about requests and ads; the stand-in raises only AdNotAvailable.</summary>
    public static class FyberCallback
    {
        public static event Action<RequestError> RequestFail;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<Ad> AdAvailable;
        public static event Action<Ad> AdStarted;
        public static event Action<AdResult> AdFinished;
        public static event Action<string> NativeError;

        internal static void RaiseAdNotAvailable(AdFormat format)
        {
            Action<AdFormat> handler = AdNotAvailable;
            if (handler != null) handler(format);
        }
    }

    public abstract class Requester<T> where T : Requester<T>
    {
        readonly Dictionary<string, string> m_parameters = new Dictionary<string, string>();
        readonly AdFormat m_format;

        protected Requester(AdFormat format)
        {
            m_format = format;
        }

        public T AddParameter(string key, string value)
        {
            m_parameters[key] = value;
            return (T)this;
        }

        /// <summary>No ad is ever filled: the request answers AdNotAvailable.</summary>
        public void Request()
        {
            // The answer comes at once, inside this call, and the added parameters are never sent.
            // The real SDK asks its servers for an ad and answers through FyberCallback
            // afterwards.
            FyberCallback.RaiseAdNotAvailable(m_format);
        }
    }

    public class OfferWallRequester : Requester<OfferWallRequester>
    {
        OfferWallRequester() : base(AdFormat.OFFER_WALL) { }

        public static OfferWallRequester Create()
        {
            return new OfferWallRequester();
        }
    }

    public class RewardedVideoRequester : Requester<RewardedVideoRequester>
    {
        RewardedVideoRequester() : base(AdFormat.REWARDED_VIDEO) { }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }
    }
}
