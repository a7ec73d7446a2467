using UnityEngine;

namespace Core.Commons.Util
{
    /// <summary>
    /// A MonoBehaviour that outlives scene changes, so static code can run coroutines on it.
    /// Created on first use.
    /// </summary>
    public sealed class CoroutineHelper : MonoBehaviour
    {
        private static CoroutineHelper instance;

        public static CoroutineHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    var host = new GameObject("CoroutineHelper");
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<CoroutineHelper>();
                }

                return instance;
            }
        }
    }
}
