using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Tracks whether the in-game blog (GameRuntimeConfiguration.InternationalBlogUrl) has content
    /// the player has not read. The blog version is a hash of the fetched page; the last read
    /// version is kept in PlayerPrefs.
    /// </summary>
    public static class IngameBlogService
    {
        public static event Action OnBlogUpdated;

        /// <summary>
        /// Null until a fetch of the blog succeeded.
        /// </summary>
        private static string currentBlogVersion;

        /// <summary>
        /// The page last fetched; null until a fetch succeeded.
        /// </summary>
        public static string BlogText { get; private set; }

        public static void Initialize()
        {
            CheckBlogVersion(isInitialCheck: true);
        }

        /// <summary>
        /// Fetches the blog in the background and raises OnBlogUpdated when its version changed.
        /// A failed fetch keeps the known version. The initial check and the re-checks after a
        /// reconnect work the same way.
        /// </summary>
        public static void CheckBlogVersion(bool isInitialCheck)
        {
            string url = Configurations.GameRuntimeConfiguration != null ? Configurations.GameRuntimeConfiguration.InternationalBlogUrl : null;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            UnityEventHook.StartCoroutine(FetchBlog(url));
        }

        public static bool IsBlogUnread()
        {
            return currentBlogVersion != null && currentBlogVersion != PlayerPrefs.GetString(PlayerPrefsConstant.BlogVersion, string.Empty);
        }

        public static void OnBlogWasRead()
        {
            if (currentBlogVersion == null)
            {
                return;
            }

            PlayerPrefs.SetString(PlayerPrefsConstant.BlogVersion, currentBlogVersion);
            PlayerPrefs.Save();
            OnBlogUpdated.Dispatch();
        }

        private static IEnumerator FetchBlog(string url)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    GGLog.LogWarning("Blog could not be loaded: " + request.error, LogMessageType.Blog);
                    yield break;
                }

                string version;
                using (var sha = SHA1.Create())
                {
                    version = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(request.downloadHandler.text ?? string.Empty)));
                }

                BlogText = request.downloadHandler.text;
                if (version != currentBlogVersion)
                {
                    currentBlogVersion = version;
                    OnBlogUpdated.Dispatch();
                }
            }
        }
    }
}
