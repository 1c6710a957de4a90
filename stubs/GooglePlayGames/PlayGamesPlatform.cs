// Stand-in for GooglePlayGames (Google Play Games plugin, not rebuilt): the platform signs in the stand-in local user and keeps posted scores in memory.
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled { get; private set; }
        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
            public Builder EnableSavedGames() { config.SavedGamesEnabled = true; return this; }
            public PlayGamesClientConfiguration Build() => config;
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Built on LocalPlatform here, so sign-in and scores use that class; the plugin's platform
    /// goes to Google Play Games.
    /// </summary>
    public class PlayGamesPlatform : LocalPlatform
    {
        static PlayGamesPlatform instance;
        public static PlayGamesClientConfiguration Configuration { get; private set; }
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Configuration = configuration; instance = new PlayGamesPlatform(); }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
    }
}
