// Stand-in for UnityEngine.Social / UnityEngine.SocialPlatforms (the Unity engine, not rebuilt): one local user that signs in
// (id and name from the host's settings, failing when a test asks) and leaderboards that keep the scores posted, in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public class LocalUser : ILocalUser
    {
        public string userName => Social.LocalUserName;
        public string id => Social.LocalUserId;
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback) => Authenticate((ok, _) => callback?.Invoke(ok));
        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = !Social.SignInFails;
            callback?.Invoke(authenticated, authenticated ? null : "Sign in failed");
        }
        internal void SignOut() => authenticated = false;
    }

    // the leaderboards and user of the stand-in platform, kept in memory
    public class LocalPlatform : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;
        public readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
        public string LeaderboardShown;
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated) ReportedScores.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(user.authenticated);
        }
        public void ShowLeaderboardUI() => ShowLeaderboardUI(null);
        public void ShowLeaderboardUI(string board) { if (user.authenticated) LeaderboardShown = board ?? ""; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // host settings: the local user's id and name; a test sets SignInFails to make Authenticate fail
        public static string LocalUserId = Environment.GetEnvironmentVariable("TACTICAL_USER_ID") ?? "local-player";
        public static string LocalUserName = Environment.GetEnvironmentVariable("TACTICAL_USER_NAME") ?? "Player";
        public static bool SignInFails;
        static ISocialPlatform active;
        public static ISocialPlatform Active { get => active ??= new LocalPlatform(); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
