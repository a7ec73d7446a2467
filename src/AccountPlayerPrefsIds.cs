namespace PELSALIA.AoK
{
    /// <summary>
    /// PlayerPrefs keys of the account data. Each key carries the server host, so every server
    /// keeps its own player id, device UUID and tracking id.
    /// </summary>
    public static class AccountPlayerPrefsIds
    {
        private const string PlayerIdKey = "PlayerId";
        private const string UUIDKey = "UUID";
        private const string TrackingIdKey = "TrackingId";

        public static string GetKeyForPlayerId(string host) => PlayerIdKey + "_" + host;

        public static string GetKeyForUUID(string host) => UUIDKey + "_" + host;

        public static string GetKeyForTrackingId(string host) => TrackingIdKey + "_" + host;
    }
}
