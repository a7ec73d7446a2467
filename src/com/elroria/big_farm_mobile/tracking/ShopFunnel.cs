/*
 * Holds one shop funnel tracking event as plain settable properties: game, network, instance,
 * zone, player and device ids, session and shop step details, and client version, language and
 * connection, with no logic or checks.
 */
namespace com.elroria.big_farm_mobile.tracking
{
    /// <summary>
    /// The game's own shop funnel event; ids are plain numbers here.
    /// </summary>
    public class ShopFunnel
    {
        public int GameId { get; set; }
        public int NetworkId { get; set; }
        public int InstanceId { get; set; }
        public int ZoneId { get; set; }
        public long PlayerId { get; set; }
        public string Account_hash { get; set; }
        public int Device_id { get; set; }
        public int Client_timestamp { get; set; }
        public int Platform_id { get; set; }
        public int Store_id { get; set; }
        public int Shop_id { get; set; }
        public int Session_id { get; set; }
        public string Shop_step_name { get; set; }
        public int Shop_step_count_session { get; set; }
        /// <summary>
        /// As an int, Session_length_ms tops out at 2,147,483,647 ms, about 24.8 days.
        /// </summary>
        public int Session_length_ms { get; set; }
        public string Client_version { get; set; }
        public string Client_language_code { get; set; }
        public string Connection_type_name { get; set; }
    }
}
