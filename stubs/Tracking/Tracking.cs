// Stand-in for the tracking and push SDKs (AppsFlyer, Firebase.Messaging): calls are accepted and
// dropped; no push token is ever received.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    private static readonly string deviceId = Guid.NewGuid().ToString("N").Substring(0, 19);

    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appId) { }
    public static void setIsDebug(bool isDebug) { }
    public static void setCustomerUserID(string id) { }
    public static void init(string devKey, string callbackObject = null) { }
    public static void updateServerUninstallToken(string token) { }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
    /// <summary>The install's AppsFlyer id (a random id per run here).</summary>
    public static string getAppsFlyerId() => deviceId;
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs { }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
