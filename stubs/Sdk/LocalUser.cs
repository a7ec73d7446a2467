// Support for the sign-in and ads stand-ins (Facebook.Unity, GooglePlayGames, Heyzap, Unity Ads):
// the local user named by a setting, and delivery of SDK results later on the player loop.
using System;
using System.Linq;
using System.Threading;

namespace Stubs.Sdk
{
    internal static class LocalUser
    {
        /// <summary>The signed-in user's name: environment variable AOK_SIGNIN_USER, default "Player".</summary>
        public static string Name => Env("AOK_SIGNIN_USER") ?? "Player";

        /// <summary>The user's friends: environment variable AOK_FACEBOOK_FRIENDS, a comma list of names; none when unset.</summary>
        public static string[] Friends => (Env("AOK_FACEBOOK_FRIENDS") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();

        /// <summary>A stable numeric id for a name (the same name always gets the same id).</summary>
        public static string IdOf(string name)
        {
            ulong h = 14695981039346656037UL;
            foreach (char c in name) { h ^= c; h *= 1099511628211UL; }
            return "10" + (h % 10_000_000_000_000UL).ToString("D13");
        }

        private static string Env(string key)
        {
            string v = Environment.GetEnvironmentVariable(key);
            return string.IsNullOrWhiteSpace(v) ? null : v.Trim();
        }

        /// <summary>Runs the action later on the player loop (as an SDK callback arrives), or at once without a loop.</summary>
        public static void Post(Action action)
        {
            if (action == null) return;
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => action(), null);
            else action();
        }
    }
}
