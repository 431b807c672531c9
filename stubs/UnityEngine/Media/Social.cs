// Engine stand-in: the social platform front (a local, signed-out user until a platform plug-in takes over by setting Social.Active).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
    }

    public interface IAchievement { }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
    }

    // The platform in force when no plug-in is active: nobody is signed in, and nothing is reported.
    internal sealed class LocalPlatform : ISocialPlatform
    {
        sealed class LocalUser : ILocalUser
        {
            public string id { get { return "0"; } }
            public string userName { get { return "Player"; } }
            public bool authenticated { get { return false; } }
        }

        readonly LocalUser m_user = new LocalUser();
        public ILocalUser localUser { get { return m_user; } }
        /// <summary>
        /// Reports always fail here, and the local user is never signed in; Unity's local platform
        /// can sign its user in and then records the progress reported.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) callback(new IAchievement[0]); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_active;
        public static ISocialPlatform Active
        {
            get { if (s_active == null) s_active = new LocalPlatform(); return s_active; }
            set { s_active = value; }
        }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
    }
}
