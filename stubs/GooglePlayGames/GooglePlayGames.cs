// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi,
// GooglePlayGames.OurUtils): authentication signs in the local user named by AOK_SIGNIN_USER
// (default "Player"); results arrive asynchronously on the player loop. Achievements are accepted
// and dropped.
using System;
using Stubs.Sdk;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public bool RequireEmail { get; private set; }
        public bool RequireIdToken { get; private set; }
        public bool RequireServerAuthCode { get; private set; }
        public Action SignOutCallback { get; private set; }

        public class Builder
        {
            private readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
            public Builder RequestEmail() { config.RequireEmail = true; return this; }
            public Builder RequestIdToken() { config.RequireIdToken = true; return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { config.RequireServerAuthCode = true; return this; }
            /// <summary>
            /// EnableSavedGames records nothing in this stub, while the plugin's builder turns
            /// saved games on in the configuration it builds.
            /// </summary>
            public Builder EnableSavedGames() => this;
            public Builder WithSignOutCallback(Action callback) { config.SignOutCallback = callback; return this; }
            public PlayGamesClientConfiguration Build() => config;
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlayGamesHelperObject
    {
        /// <summary>Runs the action on the player loop.</summary>
        public static void RunOnGameThread(Action action) => LocalUser.Post(action);
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;
        private bool authenticated;
        private int codes;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration config) => configuration = config ?? configuration;
        public static PlayGamesPlatform Activate() => Instance;

        public string localUserName => authenticated ? LocalUser.Name : "";
        public string localUserId => authenticated ? "g" + LocalUser.IdOf(LocalUser.Name) : "";

        public bool IsAuthenticated() => authenticated;

        /// <summary>Signs in the local user; the callback gets true.</summary>
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            // The silent flag is ignored and sign-in always succeeds in this stub, while the
            // plugin can pass false when sign-in fails or is cancelled.
            LocalUser.Post(() =>
            {
                authenticated = true;
                callback?.Invoke(true);
            });
        }

        public void SignOut()
        {
            authenticated = false;
            configuration.SignOutCallback?.Invoke();
        }

        public string GetIdToken() => authenticated && configuration.RequireIdToken ? "id-" + localUserId : null;
        public string GetUserEmail() => authenticated && configuration.RequireEmail ? LocalUser.Name.Replace(' ', '.').ToLowerInvariant() + "@localhost" : null;

        /// <summary>A new one-time server auth code for the signed-in user (empty when signed out).</summary>
        public void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback)
        {
            LocalUser.Post(() => callback?.Invoke(authenticated ? $"authcode-{localUserId}-{++codes}" : null));
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
            => LocalUser.Post(() => callback?.Invoke(authenticated));

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
            => LocalUser.Post(() => callback?.Invoke(authenticated));

        /// <summary>
        /// Shows nothing in this stub, unlike the plugin, which opens the achievements screen.
        /// </summary>
        public void ShowAchievementsUI() { }
    }
}
