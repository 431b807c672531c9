// Plug-in stand-in for Google Play Games: the social platform the game activates; sign-in signs in a local account.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_instance;
        readonly IPlayGamesClient m_client;
        readonly PlayGamesLocalUser m_localUser;

        PlayGamesPlatform()
        {
            m_client = PlayGamesClientFactory.GetPlatformPlayGamesClient(PlayGamesClientConfiguration.DefaultConfiguration);
            m_localUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get { return s_instance ?? (s_instance = new PlayGamesPlatform()); }
        }

        /// <summary>Makes this the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        internal IPlayGamesClient Client
        {
            get { return m_client; }
        }

        public ILocalUser localUser
        {
            get { return m_localUser; }
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            m_client.Authenticate(callback, silent);
        }

        public bool IsAuthenticated()
        {
            return m_client.IsAuthenticated();
        }

        public void SignOut()
        {
            m_client.SignOut();
        }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            m_client.GetServerAuthCode(callback);
        }

        /// <summary>Nothing is stored; the answer says whether a player is signed in.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(IsAuthenticated());
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // This always gives an empty array. The real platform loads the game's achievements
            // and the player's progress from the Play Games service.
            if (callback != null) callback(new IAchievement[0]);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform m_platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            m_platform = platform;
        }

        public string id
        {
            get { return m_platform.IsAuthenticated() ? m_platform.Client.GetUserId() : string.Empty; }
        }

        public string userName
        {
            get { return m_platform.IsAuthenticated() ? m_platform.Client.GetUserDisplayName() : string.Empty; }
        }

        public bool authenticated
        {
            get { return m_platform.IsAuthenticated(); }
        }

        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            // The stats are whatever the client gives: an empty PlayerStats whether or not a
            // player is signed in.
            m_platform.Client.GetPlayerStats(callback);
        }
    }
}
