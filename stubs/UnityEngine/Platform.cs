// Stand-in for Unity's platform services Caching, Social, AndroidJavaClass/AndroidJavaObject: inert on this host.
using System;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ClearCache() => true;
    }

    public static class Social
    {
        public static void ShowAchievementsUI() { }
        /// <summary>
        /// The callback always gets false, so every report reads as failed.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
    }

    // There is no Java VM here: calls return defaults.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;
        public FieldType Get<FieldType>(string fieldName) => default;
        public FieldType GetStatic<FieldType>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
