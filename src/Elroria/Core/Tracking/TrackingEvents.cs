/*
 * Plain data types for the tracking events: a few enums and property-only classes that all derive
 * from TrackingEvent and add their own fields. They hold no behaviour, so every value comes from
 * whoever fills the event. An unset property keeps its type default: 0 for numbers, null for
 * strings and 0 for enums.
 */
namespace Elroria.Core.Tracking
{
    // Events of the shared tracking schema. The game fills them through
    // ITrackingService.GetEvent and hands them back to ITrackingService.Track.

    public enum SessionType
    {
        /// <summary>
        /// Members without explicit values are numbered from 0, so ColdLaunch is 0 and WarmLaunch
        /// is 1.
        /// </summary>
        ColdLaunch,
        WarmLaunch
    }

    public enum StoreType
    {
        /// <summary>
        /// Unknown is 0, so a StoreType property left unset reads as Unknown; GooglePlay is 1,
        /// AppStore 2 and Amazon 3.
        /// </summary>
        Unknown,
        GooglePlay,
        AppStore,
        Amazon
    }

    public enum DeviceType
    {
        /// <summary>
        /// Unknown is 0 and is the value of an unset device field; the rest follow in order, up to
        /// iPod as 5.
        /// </summary>
        Unknown,
        Phablet,
        Tablet,
        iPhone,
        iPad,
        iPod
    }

    public enum PlatformType
    {
        /// <summary>
        /// Unknown 0, Android 1, iOS 2; an unset Platform_id reads as Unknown.
        /// </summary>
        Unknown,
        Android,
        iOS
    }

    /// <summary>
    /// Shops are numbered across the studio's games; this game's farm shop is shop 3.
    /// </summary>
    public enum ShopType
    {
        /// <summary>
        /// FarmShop is a second name for the same value 3. No member is 0, so a ShopId that is
        /// never set holds 0, which matches neither name.
        /// </summary>
        Shop3 = 3,
        FarmShop = Shop3
    }

    /// <summary>
    /// Who sent a feedback: the player, or a publisher by number.
    /// </summary>
    public enum FeedbackSource
    {
        /// <summary>
        /// No member is 0, so a Feedback_source_id that is never set holds 0 and matches neither
        /// Player nor Publisher5.
        /// </summary>
        Player = 1,
        Publisher5 = 5
    }

    /// <summary>
    /// The fields every event carries: which game, network, instance and zone, and which player.
    /// </summary>
    public abstract class TrackingEvent
    {
        /// <summary>
        /// These five ids are shared by every event class below; the ints default to 0 and PlayerId
        /// to null until the caller fills them.
        /// </summary>
        public int GameId { get; set; }
        public int NetworkId { get; set; }
        public int InstanceId { get; set; }
        public int ZoneId { get; set; }
        public string PlayerId { get; set; }
    }

    /// <summary>
    /// Device and platform go in as enum values, while session type, install source and connection
    /// type go in as free strings.
    /// </summary>
    public class ClientFunnel : TrackingEvent
    {
        public int Client_timestamp { get; set; }
        public int Session_length_ms { get; set; }
        public string Gamestate_name { get; set; }
        public string Account_hash { get; set; }
        public string Client_language_code { get; set; }
        public int Gamestate_count_session { get; set; }
        public string Device_language_code { get; set; }
        public string Client_version { get; set; }
        public DeviceType Device_id { get; set; }
        public PlatformType Platform_id { get; set; }
        public string Session_type_name { get; set; }
        public int Session_count { get; set; }
        public string Install_source_name { get; set; }
        public string Connection_type_name { get; set; }
    }

    /// <summary>
    /// ConTime and RoundTime are strings while Delay and Downloadrate are ints; the store is the
    /// only enum field here.
    /// </summary>
    public class Connection : TrackingEvent
    {
        public int Client_timestamp { get; set; }
        public int ClientTimeZone { get; set; }
        public string AccountHash { get; set; }
        public string Lang { get; set; }
        public string ConTime { get; set; }
        public string RoundTime { get; set; }
        public int Delay { get; set; }
        public int Downloadrate { get; set; }
        public string ConnectionType { get; set; }
        public int Bluebox { get; set; }
        public int Adgr { get; set; }
        public int Aid { get; set; }
        public int Camp { get; set; }
        public int Lp { get; set; }
        public int PartnerId { get; set; }
        public int Creative { get; set; }
        public string Cid { get; set; }
        public string GoogleNetwork { get; set; }
        public string Keyword { get; set; }
        public string Matchtype { get; set; }
        public string Placement { get; set; }
        public string Referrer { get; set; }
        public StoreType StoreId { get; set; }
        public string Tid { get; set; }
    }

    /// <summary>
    /// Is_64bit is an int, not a bool, and the screen, memory and GPU sizes are all ints.
    /// </summary>
    public class UnityDeviceInformation : TrackingEvent
    {
        public string Account_hash { get; set; }
        public DeviceType Device_id { get; set; }
        public string Device_language { get; set; }
        public int Client_timestamp { get; set; }
        public PlatformType Platform_id { get; set; }
        public string Device_model { get; set; }
        public string Android_device_name { get; set; }
        public string Device_unique_id { get; set; }
        public int Screen_resolution_x { get; set; }
        public int Screen_resolution_y { get; set; }
        public int Screen_size_x { get; set; }
        public int Screen_size_y { get; set; }
        public int Screen_dpi { get; set; }
        public string Sd_hd_resolution { get; set; }
        public int Cpu_memory_total { get; set; }
        public int Cpu_memory_free { get; set; }
        public int Is_64bit { get; set; }
        public string Gpu_name { get; set; }
        public string Gpu_vendor { get; set; }
        public string Gpu_version { get; set; }
        public int Gpu_memory { get; set; }
        public string Cpu_name { get; set; }
        public int Processor_count { get; set; }
        public string Device_os { get; set; }
        public StoreType Store_id { get; set; }
        public string Advertiser_id { get; set; }
        public string Advertiser_vendor { get; set; }
    }

    /// <summary>
    /// The one event that carries the player's name, locale and e-mail; Is_account_verified is an
    /// int, not a bool.
    /// </summary>
    public class UserData : TrackingEvent
    {
        public int Timestamp { get; set; }
        public string Facebook_id { get; set; }
        public string Full_name { get; set; }
        public string First_name { get; set; }
        public string Last_name { get; set; }
        public string Locale_code { get; set; }
        public int Is_account_verified { get; set; }
        public string Email { get; set; }
    }

    public class GamePaymentshopClick : TrackingEvent
    {
        public string ConnectionType { get; set; }
        public int Client_timestamp { get; set; }
        public string SessionId { get; set; }
        public StoreType StoreId { get; set; }
        public DeviceType DeviceId { get; set; }
        public int ClickSourceId { get; set; }
    }

    /// <summary>
    /// Microtime is a string next to the int Client_timestamp; Is_maintenance_page_shown is an int.
    /// </summary>
    public class ShopLoaded : TrackingEvent
    {
        public string SessionId { get; set; }
        public int Client_timestamp { get; set; }
        public string Microtime { get; set; }
        public DeviceType DeviceId { get; set; }
        public ShopType ShopId { get; set; }
        public StoreType StoreId { get; set; }
        public int Is_maintenance_page_shown { get; set; }
        public string ConnectionType { get; set; }
    }

    public class CheckOut : TrackingEvent
    {
        public string Microtime { get; set; }
        public int Client_timestamp { get; set; }
        public ShopType ShopId { get; set; }
        public int RegionId { get; set; }
        /// <summary>
        /// OrderId is a long, the only 64-bit field of all the events.
        /// </summary>
        public long OrderId { get; set; }
        public string SessionId { get; set; }
    }

    /// <summary>
    /// This click event carries Date as an int and has no Client_timestamp.
    /// </summary>
    public class ShopClick : TrackingEvent
    {
        public string SessionId { get; set; }
        public string Microtime { get; set; }
        public ShopType ShopId { get; set; }
        public int ClickSourceId { get; set; }
        public string ParamType { get; set; }
        public string ParamValue { get; set; }
        public int Date { get; set; }
    }

    public class Feedback : TrackingEvent
    {
        public int Client_timestamp { get; set; }
        public int Date { get; set; }
        public string Feedback_source_language_code { get; set; }
        /// <summary>
        /// Unset, this field is 0, which is not a member of FeedbackSource.
        /// </summary>
        public FeedbackSource Feedback_source_id { get; set; }
        public string Feedback_data { get; set; }
    }
}
