/*
 * Picks the Play Games client the app runs with and holds the plugin's version constants. In the
 * Unity editor a DummyClient is returned. On a device the configuration is passed to a
 * NativeClient that is backed by an AndroidClient.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        public PlayGamesClientFactory()
        {
        }

        /// <summary>
        /// The choice rests on Application.isEditor alone, so every non-editor build gets the
        /// native Android-backed client. The configuration is used only on that path and is ignored
        /// in the editor.
        /// </summary>
        internal static GooglePlayGames.BasicApi.IPlayGamesClient GetPlatformPlayGamesClient(GooglePlayGames.BasicApi.PlayGamesClientConfiguration config)
        {
            if (Application.isEditor)
            {
                OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            }

            OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
            return new Native.NativeClient(config, new Android.AndroidClient());
        }
    }
    public class PluginVersion
    {
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5 = "00915";
        public const string VersionKey27Patch = "00927a";
        public const string VersionKeyJarResolver = "00928";
        public const string VersionKeyNativeCRM = "00930";
        public const string VersionKeyJNIStats = "00934";

        public const int VersionInt = 2356;

        public const string VersionString = "0.9.34";

        public const string VersionKey = VersionKeyJNIStats;
        public const int MinGmsCoreVersionCode = 8487000;

        public const string PlayServicesVersionConstraint = "9+";
    }

}
