// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms) and for Google Play Games
// (GooglePlayGames, GooglePlayGames.BasicApi), written for this project. No network: sign-in
// succeeds unless PLAYGAMES_SIGNIN=fail, and every request prints what was asked.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // The default platform. There is one local user, shared by every platform.
    public class Local : ISocialPlatform, ILocalUser
    {
        static bool signedIn;
        internal string label = "Social";

        public ILocalUser localUser => this;
        public bool authenticated => signedIn;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = Environment.GetEnvironmentVariable("PLAYGAMES_SIGNIN")?.ToLowerInvariant() != "fail";
            Host.Print(signedIn ? "Sign-in: signed in" : "Sign-in: failed");
            callback?.Invoke(signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback) => Answer($"ReportScore({board}, {score})", callback);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Answer("ReportProgress(" + achievementID + ", " + progress.ToString(CultureInfo.InvariantCulture) + ")", callback);

        public void ShowAchievementsUI() => Answer("ShowAchievementsUI()", null);
        public void ShowLeaderboardUI() => Answer("ShowLeaderboardUI()", null);

        internal void Answer(string what, Action<bool> callback)
        {
            Host.Print(label + ": " + what + (signedIn ? "" : " - not signed in"));
            // The callback runs at once, before the call returns, and passes the sign-in state.
            // Google Play Games answers asynchronously, once its service has replied.
            callback?.Invoke(signedIn);
        }

        internal static void SignOutUser() => signedIn = false;
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ISocialPlatform local = new Local();

        public static ISocialPlatform Active { get; set; } = local;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();

        internal static void Reset()
        {
            Local.SignOutUser();
            Active = local;
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        PlayGamesPlatform() { label = "Play Games"; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        // Makes Play Games the Social.Active platform.
        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance);

        public void SignOut()
        {
            SignOutUser();
            Host.Print("Play Games: signed out");
        }

        /// <summary>
        /// This stub only prints the id. Google Play Games opens the leaderboard with that id.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId) => Answer("ShowLeaderboardUI(" + leaderboardId + ")", null);
    }
}

namespace GooglePlayGames.BasicApi
{
    // Placeholder, so that `using GooglePlayGames.BasicApi;` compiles.
    public enum SignInStatus { }
}
