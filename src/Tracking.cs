/*
 * Collects game, device, shop and payment data into analytics events and sends them through a
 * tracking service that Initialize obtains from the module system, so Initialize must run before
 * any method that builds an event. Each event gets the shared identifiers (game, network,
 * instance, zone, player) plus a Unix-seconds timestamp from the helpers at the end. Static fields
 * carry state across calls: a persisted launch counter, a per-process game-state counter, the
 * loading steps already reported, and a shop session keyed by the time the shop was opened, whose
 * step counter restarts at each shop click. Payment verification and failure feed the shop funnel,
 * and several static events let a scene component run timed play-time and performance tracking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Core.Payment;
using Core.Tracking;
using Core.Commons;
using Core.Commons.Modularity;
using Elroria.Core.Tracking;
using UnityEngine;

namespace PELSALIA.AoK
{
    using Environment = EnvironmentModel;

    /// <summary>
    /// Holds its state in static fields shared by every caller for the life of the process; only
    /// the loading-step map is ever cleared, and only on the first Initialize.
    /// </summary>
    public static class Tracking
    {
        #region members

        /// <summary>
        /// Unix epoch in UTC; Timestamp and TimeStampInMicro subtract it from DateTime.UtcNow, so
        /// neither depends on the device time zone.
        /// </summary>
        private static readonly DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Maps each loading step whose _START was reported to whether its _END was reported too,
        /// so each START and END goes out at most once.
        /// </summary>
        private static readonly Dictionary<LoadingProcessSteps, bool> currentTrackedSteps =
            new Dictionary<LoadingProcessSteps, bool>();

        private static ITrackingService trackingService = null;

        /// <summary>
        /// Counts ClientFunnel calls since the process started and is sent as the game-state index
        /// of the session; it is never reset.
        /// </summary>
        private static int gameStateCountSession = 0;
        private static bool isInitialized = false;
        /// <summary>
        /// Launch number read from and written back to PlayerPrefs by UpdateSessionCount, so it
        /// grows across app launches; 1 means the first launch on this install.
        /// </summary>
        private static int sessionCount = 0;
        private static string accountHash = string.Empty;

        /// <summary>
        /// Player id belonging to the last connected save.
        /// </summary>
        private static long playerId = 0;

        /// <summary>
        /// Position of the next step in the current shop funnel; SendShopFunnel resets it to 0 on
        /// shop_click and post-increments it for every step.
        /// </summary>
        private static int shopCount = 0;
        /// <summary>
        /// The shop session id: the Unix-seconds time of the last TrackShopOpen, kept both as
        /// invariant-culture text and as an int so that string and int event fields carry the same
        /// value.
        /// </summary>
        private static string shopClickTimeStampString = string.Empty;
        private static int shopClickTimeStampInt = 0;
        /// <summary>
        /// Longest step name SendShopFunnel sends; longer names are cut to this many characters.
        /// </summary>
        private const int maxShopStepLength = 256;
        /// <summary>
        /// Matches each run of digits in a displayed price; OnPaymentVerified joins the runs back
        /// into a parseable number.
        /// </summary>
        private const string regexPrice = "[0-9]+";

        /// <summary>
        /// These four events are subscribed by TrackingController in its Start: play-time tracking,
        /// one performance sample with a trigger name, timed performance sampling, and
        /// post-tutorial timing.
        /// </summary>
        public static event Action StartTrackingPlayTime;
        public static event Action<string> TrackPerfromanceMeasurement;
        public static event Action StartPerfromanceMeasurement;
        public static event Action StartPostTutorialTracking;

        /// <summary>
        /// Raised from OnPaymentVerified with the price parsed from the package's displayed price
        /// string, only when that parse succeeds.
        /// </summary>
        public static event Action<float, IGamePaymentPackage> OnPurchaseSucceded;

        #endregion

        #region methods

        /// <summary>
        /// Only the first call does real work; later calls just set the loading state and return an
        /// already resolved promise. The first call resets the loading-step map, bumps the
        /// persisted launch count and reloads the account hash before installing and initializing
        /// the core tracking module and fetching its service, so these values are ready for the
        /// first event. Until then trackingService is null and any event-building method throws.
        /// </summary>
        public static IPromise Initialize()
        {
            LoadingService.SetCurrentState(InitializationStep.Tracking);
            Promise promise = new Promise();

            if (isInitialized)
            {
                promise.Resolve();
                return promise;
            }

            currentTrackedSteps.Clear();
            UpdateSessionCount();
            UpdateAccountHash();

            var moduleManager = Core.Modularity.GetModuleManager();

            moduleManager.Install<CoreTrackingModule>();
            moduleManager.InitializeModule<CoreTrackingModule>();

            trackingService = Core.Modularity.GetService<ITrackingService>();

            // Subscribed only once, because the guard above stops later calls before this point.
            FarmPaymentService.PaymentVerified += OnPaymentVerified;

            promise.Resolve();
            isInitialized = true;
            
            // Raising this makes TrackingController begin its timed performance samples.
            StartPerformanceMeasurement();
            return promise;
        }

        /// <summary>
        /// Reads the tracking id stored in PlayerPrefs under a key derived from the last host and
        /// shares it with the log service; every event carrying the account hash uses this cached
        /// value, so it has to be called again after the host changes.
        /// </summary>
        public static void UpdateAccountHash()
        {
            accountHash = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForTrackingId(NetworkService.LastHost));
            ExtLogMessageService.TrackingId = accountHash;
        }

        /// <summary>
        /// Notifies AppsFlyerService and raises StartPostTutorialTracking so TrackingController
        /// starts its post-tutorial timers.
        /// </summary>
        public static void TutorialFinished()
        {
            AppsFlyerService.TutorialFinished();
            StartPostTutorialTracking.Dispatch();
        }

        #region logging

        /// <summary>
        /// Sends one funnel event for a game state name; the loading-step methods,
        /// TrackReconnectClicked and TrackPlayedTime all pass through here. Each call increments
        /// the game-state counter first, so the first event of a process carries 1.
        /// </summary>
        public static void ClientFunnel(string currentGameState)
        {
            var clientFunnel = trackingService.GetEvent<ClientFunnel>();

            gameStateCountSession++;

            clientFunnel.GameId = (int) Environment.GameId;
            clientFunnel.NetworkId = (int) Environment.NetworkId;
            clientFunnel.InstanceId = Environment.InstanceId;
            clientFunnel.PlayerId = GetPlayerId().ToString();
            clientFunnel.Client_timestamp = Timestamp();
            // Milliseconds since app start, e.g. 12.5 s gives 12500.
            clientFunnel.Session_length_ms = (int) (TimeUtil.RealTimeSinceStartup * 1000f);
            clientFunnel.Gamestate_name = currentGameState; // game state
            clientFunnel.Account_hash = accountHash;
            clientFunnel.Client_language_code = LocaleModel.CurrentLanguageCode;
            clientFunnel.Gamestate_count_session = gameStateCountSession; // count of all game states for current session
            clientFunnel.Device_language_code = LocaleModel.DeviceLanguageCode;
            clientFunnel.Client_version = Environment.GameVersion.Build.ToString();
            clientFunnel.ZoneId = Environment.ZoneId;
            clientFunnel.Device_id = DeviceInfoModel.DeviceCategory;
            clientFunnel.Platform_id = DeviceInfoModel.GetPlatformType();
            // WarmLaunch whenever the persisted launch count is above 1, so only the very first
            // launch after install reports ColdLaunch.
            clientFunnel.Session_type_name = sessionCount > 1 ? SessionType.WarmLaunch.ToString() : SessionType.ColdLaunch.ToString();
            clientFunnel.Session_count = sessionCount;
            clientFunnel.Install_source_name = GetStoreType().ToString();
            clientFunnel.Connection_type_name = DeviceInfoModel.ConnectionType.ToString();

            trackingService.Track(clientFunnel);
        }

        /// <summary>
        /// Sends the bare step name with no suffix and no de-duplication, unlike the Start and Ends
        /// variants; the returned promise is already resolved.
        /// </summary>
        public static IPromise TrackLoadingProcess(LoadingProcessSteps step)
        {
            Promise promise = new Promise();

            ClientFunnel(step.ToString());

            promise.Resolve();
            return promise;
        }

        public static IPromise TrackLoadingProcessStart(LoadingProcessSteps step)
        {
            var promise = new Promise();

            // A step's START is sent only once; a later call for the same step is ignored, even
            // after its END was sent.
            if (!currentTrackedSteps.ContainsKey(step))
            {
                ClientFunnel(step + "_START");
                currentTrackedSteps.Add(step, false);
            }

            promise.Resolve();
            return promise;
        }

        public static IPromise TrackLoadingProcessEnds(LoadingProcessSteps step)
        {
            var promise = new Promise();

            // END is sent only if START was recorded and END has not been; an END without a prior
            // START is dropped.
            if (currentTrackedSteps.TryGetValue(step, out var isAlreadyTracked) && !isAlreadyTracked)
            {
                ClientFunnel(step + "_END");
                currentTrackedSteps[step] = true;
            }

            promise.Resolve();
            return promise;
        }

        public static void TrackReconnectClicked()
        {
            ClientFunnel("CONNECTION_RETRY");
        }

        /// <summary>
        /// Builds a connection event from the last connect and ping times kept by NetworkService;
        /// the campaign and referral fields are filled with fixed zero or empty values.
        /// </summary>
        public static IPromise SendClientConnection()
        {
            Promise promise = new Promise();

            var con = trackingService.GetEvent<Connection>();
            con.GameId = (int) Environment.GameId;
            con.NetworkId = (int) Environment.NetworkId;
            con.InstanceId = Environment.InstanceId;
            con.PlayerId = GetPlayerId().ToString();

            con.Client_timestamp = Timestamp();
            // Hours of UTC offset shifted by 13; see UtcOffset.
            con.ClientTimeZone = UtcOffset();
            con.AccountHash = accountHash;
            con.ZoneId = Environment.ZoneId;
            con.Lang = LocaleModel.DeviceLanguageCode;
            con.ConTime = NetworkService.TimeForLastConnectInMilliseconds.ToString();
            con.RoundTime = NetworkService.LastPingTime.ToString();
            con.Delay = 0;
            con.Downloadrate = 0;
            con.ConnectionType = DeviceInfoModel.ConnectionType.ToString();
            con.Bluebox = 0;
            con.Adgr = 0;
            con.Aid = 0;
            con.Camp = 0;
            con.Lp = 0;
            con.PartnerId = 0;
            con.Creative = 0;
            con.Cid = string.Empty;
            con.GoogleNetwork = string.Empty;
            con.Keyword = string.Empty;
            con.Matchtype = string.Empty;
            con.Placement = string.Empty;
            con.Referrer = "0";
            con.StoreId = GetStoreType();
            con.Tid = string.Empty;
            
            trackingService.Track(con);
            promise.Resolve();

            return promise;
        }

        /// <summary>
        /// Sends a one-off device profile built from DeviceInfoModel with the shared identifiers;
        /// advertiser fields are fixed to "0".
        /// </summary>
        public static IPromise SendDeviceInformation()
        {
            Promise promise = new Promise();

            var udi = trackingService.GetEvent<UnityDeviceInformation>();
            udi.GameId = (int) Environment.GameId;
            udi.NetworkId = (int) Environment.NetworkId;
            udi.InstanceId = Environment.InstanceId;
            udi.PlayerId = GetPlayerId().ToString();
            udi.ZoneId = Environment.ZoneId;
            udi.Account_hash = accountHash;
            udi.Device_id = GetDeviceType();
            udi.Device_language = LocaleModel.DeviceLanguageCode;
            udi.Client_timestamp = Timestamp();
            udi.Platform_id = DeviceInfoModel.GetPlatformType();
            udi.Device_model = DeviceInfoModel.ProductModel;
            udi.Android_device_name = DeviceInfoModel.AndroidDevice;
            udi.Device_unique_id = DeviceInfoModel.UniqueId;
            udi.Screen_resolution_x = (int) DeviceInfoModel.Resolution.x;
            udi.Screen_resolution_y = (int) DeviceInfoModel.Resolution.y;
            // The cast applies before the multiplication, so a width of 6.8 cm becomes 6 and is
            // sent as 60.
            udi.Screen_size_x = (int) DeviceInfoModel.ScreenSizeCm.x * 10;
            udi.Screen_size_y = (int) DeviceInfoModel.ScreenSizeCm.y * 10;
            udi.Screen_dpi = (int) DeviceInfoModel.DPI;
            udi.Sd_hd_resolution = string.Empty;
            // Total memory is clamped to at least 1.
            udi.Cpu_memory_total = Mathf.Max(1, DeviceInfoModel.CPUMemorySize);
            udi.Cpu_memory_free = DeviceInfoModel.CPUFreeMemorySize;
            udi.Is_64bit = DeviceInfoModel.Is64Bit ? 1 : 0;
            udi.Gpu_name = DeviceInfoModel.GPUName;
            udi.Gpu_vendor = DeviceInfoModel.GPUVendor;
            udi.Gpu_version = DeviceInfoModel.GPUVersion;
            udi.Gpu_memory = DeviceInfoModel.GPUMemorySize;
            udi.Cpu_name = DeviceInfoModel.CPUArchitecture;
            udi.Processor_count = DeviceInfoModel.CPUProcessorCount;
            udi.Device_os = DeviceInfoModel.OS;
            udi.Store_id = GetStoreType();
            udi.Advertiser_id = "0";
            udi.Advertiser_vendor = "0";
            
            trackingService.Track(udi);
            promise.Resolve();

            return promise;
        }

        /// <summary>
        /// Sends the given social account profile fields unchanged, together with the shared
        /// identifiers and the current timestamp.
        /// </summary>
        public static void TrackFacebookUser(string facebookId, string fullname, string firstName, string lastName,
            string localeCode, int isVerified, string email)
        {
            var userData = trackingService.GetEvent<UserData>();
            userData.GameId = (int) Environment.GameId;
            userData.NetworkId = (int) Environment.NetworkId;
            userData.InstanceId = Environment.InstanceId;
            userData.PlayerId = GetPlayerId().ToString();
            userData.ZoneId = Environment.ZoneId;
            userData.Timestamp = Timestamp();
            userData.Facebook_id = facebookId;
            userData.Full_name = fullname;
            userData.First_name = firstName;
            userData.Last_name = lastName;
            userData.Locale_code = localeCode;
            userData.Is_account_verified = isVerified;
            userData.Email = email;

            trackingService.Track(userData);
        }

        #endregion

        #region performance

        /// <summary>
        /// Turns one finished performance sample into an event; FPS average, max and min are sent
        /// as text, the memory values as numbers.
        /// </summary>
        public static void TrackPerformance(PerformanceMeasurementData performanceData)
        {
            var fpsAndMemoryUsae = trackingService.GetEvent<FPSAndMemoryUsage>();
            fpsAndMemoryUsae.GameId = Environment.GameId;
            fpsAndMemoryUsae.NetworkId = Environment.NetworkId;
            fpsAndMemoryUsae.InstanceId = Environment.InstanceId;
            fpsAndMemoryUsae.PlayerId = GetPlayerId().ToString();
            fpsAndMemoryUsae.ZoneId = Environment.ZoneId;
            fpsAndMemoryUsae.Timestamp = Timestamp();
            fpsAndMemoryUsae.Fps = performanceData.fps;
            fpsAndMemoryUsae.Fps_avg = performanceData.meanFps.ToString();
            fpsAndMemoryUsae.Fps_max = performanceData.maxFps.ToString();
            fpsAndMemoryUsae.Fps_min = performanceData.minFps.ToString();
            fpsAndMemoryUsae.Memory_avg = performanceData.meanMemory;
            fpsAndMemoryUsae.Memory_max = performanceData.maxMemory;
            fpsAndMemoryUsae.Memory_min = performanceData.minMemory;

            // Memory_usage is filled only when mean memory lies strictly between 0 and 10;
            // otherwise it is not assigned here.
            if (performanceData.meanMemory > 0 && performanceData.meanMemory < 10.0f)
            {
                fpsAndMemoryUsae.Memory_usage = performanceData.meanMemory;
            }

            fpsAndMemoryUsae.Client_trigger_name = performanceData.perfromanceTrigger;
            fpsAndMemoryUsae.Critical_frame_times_ratio = "0";

            trackingService.Track(fpsAndMemoryUsae);
        }

        #endregion

        #region shop

        /// <summary>
        /// Starts a new shop session: the current Unix-seconds time becomes the session id before
        /// any shop event is built, so the ShopClick, shop-click and funnel events sent here share
        /// it. The shop_click funnel step then resets the step counter, so it goes out as step 0
        /// with the source appended, e.g. "shop_click#Store".
        /// </summary>
        public static void TrackShopOpen(ShopClickSource source)
        {
            shopClickTimeStampInt = Timestamp();
            shopClickTimeStampString = shopClickTimeStampInt.ToString(CultureInfo.InvariantCulture);
            TrackShopClick();
            
            var shopClick = trackingService.GetEvent<GamePaymentshopClick>();
            
            shopClick.GameId = (int) Environment.GameId;
            shopClick.NetworkId = (int) Environment.NetworkId;
            shopClick.InstanceId = Environment.InstanceId;
            shopClick.ZoneId = Environment.ZoneId;
            shopClick.PlayerId = GetPlayerId().ToString();
            shopClick.ConnectionType = DeviceInfoModel.ConnectionType.ToString();
            // A separate Timestamp call, so it can be one second later than the session id.
            shopClick.Client_timestamp = Timestamp();
            shopClick.SessionId = shopClickTimeStampString;
            shopClick.StoreId = GetStoreType();
            shopClick.DeviceId = GetDeviceType();
            shopClick.ClickSourceId = (int) source;
            
            trackingService.Track(shopClick);
            
            SendShopFunnel(ShopStep.shop_click, "#" + source);
        }

        /// <summary>
        /// Sends the view_loaded funnel step first, then a loaded event tied to the current shop
        /// session; it relies on TrackShopOpen having set the session id.
        /// </summary>
        public static void SendShopLoaded()
        {
            SendShopFunnel(ShopStep.view_loaded, string.Empty);

            var shopLoaded = trackingService.GetEvent<ShopLoaded>();

            shopLoaded.GameId = (int) Environment.GameId;
            shopLoaded.NetworkId = (int) Environment.NetworkId;
            shopLoaded.InstanceId = Environment.InstanceId;
            shopLoaded.ZoneId = Environment.ZoneId;
            shopLoaded.PlayerId = GetPlayerId().ToString();
            shopLoaded.SessionId = shopClickTimeStampString;
            shopLoaded.Client_timestamp = Timestamp();
            shopLoaded.Microtime = TimeStampInMicro().ToString(CultureInfo.InvariantCulture);
            shopLoaded.DeviceId = GetDeviceType();
            shopLoaded.ShopId = ShopType.FarmShop;
            shopLoaded.StoreId = GetStoreType();
            shopLoaded.Is_maintenance_page_shown = 0;
            shopLoaded.ConnectionType = DeviceInfoModel.ConnectionType.ToString();
            trackingService.Track(shopLoaded);
        }

        /// <summary>
        /// The step name is the enum name plus the parameter, e.g. payment_failure with
        /// "#5|Declined" gives "payment_failure#5|Declined". Steps are numbered in call order from
        /// 0 at the last shop_click: shop_click 0, view_loaded 1, checkout 2.
        /// </summary>
        public static void SendShopFunnel(ShopStep step, string parameter = "")
        {
            if (step == ShopStep.shop_click)
            {
                shopCount = 0;
            }

            var stepName = step + parameter;

            if (stepName.Length > maxShopStepLength)
            {
                stepName = stepName.Substring(0, maxShopStepLength);
            }

            // Post-increment: this step takes the current value and the next step gets one more.
            var shopStepCount = shopCount++;

            // A checkout step also sends a separate CheckOut event, before the funnel event.
            if (step == ShopStep.checkout)
            {
                SendShopCheckout();
            }

            var shopFunnel = trackingService.GetEvent<com.elroria.big_farm_mobile.tracking.ShopFunnel>();
            shopFunnel.GameId = (int) Environment.GameId;
            shopFunnel.NetworkId = (int) Environment.NetworkId;
            shopFunnel.InstanceId = Environment.InstanceId;
            shopFunnel.ZoneId = Environment.ZoneId;
            // PlayerId is the number itself here, not its text as in the other events.
            shopFunnel.PlayerId = GetPlayerId();
            shopFunnel.Account_hash = accountHash;
            shopFunnel.Device_id = (int) GetDeviceType();
            shopFunnel.Client_timestamp = Timestamp();
            shopFunnel.Platform_id = (int) DeviceInfoModel.GetPlatformType();
            shopFunnel.Store_id = (int) GetStoreType();
            shopFunnel.Shop_id = (int) ShopType.FarmShop;
            shopFunnel.Session_id = shopClickTimeStampInt;
            shopFunnel.Shop_step_name = stepName;
            shopFunnel.Shop_step_count_session = shopStepCount;
            shopFunnel.Session_length_ms = (int) (TimeUtil.RealTimeSinceStartup * 1000f);
            shopFunnel.Client_version = Environment.GameVersion.Build.ToString();
            shopFunnel.Client_language_code = LocaleModel.DeviceLanguageCode;
            shopFunnel.Connection_type_name = DeviceInfoModel.ConnectionType.ToString();
            trackingService.Track(shopFunnel);
        }

        /// <summary>
        /// Sends the checkout event with region and order ids fixed at 0 and the current shop
        /// session id.
        /// </summary>
        private static void SendShopCheckout()
        {
            var checkOut = trackingService.GetEvent<CheckOut>();

            checkOut.GameId = (int) Environment.GameId;
            checkOut.NetworkId = (int) Environment.NetworkId;
            checkOut.InstanceId = Environment.InstanceId;
            checkOut.ZoneId = Environment.ZoneId;
            checkOut.PlayerId = GetPlayerId().ToString();
            checkOut.Microtime = TimeStampInMicro().ToString(CultureInfo.InvariantCulture);
            checkOut.Client_timestamp = Timestamp();
            checkOut.ShopId = ShopType.FarmShop;
            checkOut.RegionId = 0;
            checkOut.OrderId = 0;
            checkOut.SessionId = shopClickTimeStampString;
            trackingService.Track(checkOut);
        }

        /// <summary>
        /// Sent from TrackShopOpen after the session id is updated, with a fixed SHOP_OPEN
        /// parameter and click source 0.
        /// </summary>
        private static void TrackShopClick()
        {
            var shopClick = trackingService.GetEvent<Elroria.Core.Tracking.ShopClick>();
            
            shopClick.GameId = (int)Environment.GameId;
            shopClick.NetworkId = (int)Environment.NetworkId;
            shopClick.InstanceId = Environment.InstanceId;
            shopClick.ZoneId = Environment.ZoneId;
            shopClick.PlayerId = GetPlayerId().ToString();
            shopClick.SessionId = shopClickTimeStampString;
            shopClick.Microtime = TimeStampInMicro().ToString(CultureInfo.InvariantCulture);
            shopClick.ShopId = ShopType.FarmShop;
            shopClick.ClickSourceId = 0;
            shopClick.ParamType = "SHOP_OPEN";
            shopClick.ParamValue = string.Empty;
            shopClick.Date = Timestamp();
            
            trackingService.Track(shopClick);
        }
        
        /// <summary>
        /// Reports a store package purchase as a complete shop session: TrackShopOpen starts a
        /// fresh session, so the steps go shop_click#Store (0),
        /// store_payment_successful#&lt;package id&gt; (1), shop_quit (2).
        /// </summary>
        private static void TrackStorePackagePurchase(string packageId)
        {
            TrackShopOpen(ShopClickSource.Store);
            SendShopFunnel(ShopStep.store_payment_successful, string.Format("#{0}", packageId));
            SendShopFunnel(ShopStep.shop_quit, string.Empty);
        }

        /// <summary>
        /// Same three-step session as a purchase, with the failure parameter appended to the middle
        /// step.
        /// </summary>
        private static void TrackStorePackageFailure(string parameter)
        {
            TrackShopOpen(ShopClickSource.Store);
            SendShopFunnel(ShopStep.store_payment_failure, parameter);
            SendShopFunnel(ShopStep.shop_quit, string.Empty);
        }

        #endregion

        #region triggerExternalEvents

        public static void EnableTrackingPlayTime()
        {
            StartTrackingPlayTime.Dispatch();
        }

        /// <summary>
        /// The trigger's enum name becomes the trigger string handed to subscribers.
        /// </summary>
        public static void TriggerPerformanceMeasurement(PerformanceMeasureTriggers trigger)
        {
            TrackPerfromanceMeasurement.Dispatch( trigger.ToString());
        }

        private static void StartPerformanceMeasurement()
        {
            StartPerfromanceMeasurement.Dispatch();
        }

        #endregion

        /// <summary>
        /// Play-time milestones go out as ordinary client funnel events under the given game state
        /// name.
        /// </summary>
        public static void TrackPlayedTime(string gamestateName)
        {
            ClientFunnel(gamestateName);
        }

        /// <summary>
        /// The feedback data is the platform type name and the text joined by an underscore;
        /// Client_timestamp and Date both take the current Unix seconds.
        /// </summary>
        public static void SendFeedback(string text)
        {
            var feedback = trackingService.GetEvent<Elroria.Core.Tracking.Feedback>();
            feedback.GameId = (int) Environment.GameId;
            feedback.InstanceId = Environment.InstanceId;
            feedback.NetworkId = (int) Environment.NetworkId;
            feedback.ZoneId = Environment.ZoneId;
            feedback.PlayerId = GetPlayerId().ToString();
            feedback.Client_timestamp = Timestamp();
            feedback.Date = Timestamp();
            feedback.Feedback_source_language_code = LocaleModel.CurrentLanguageCode;
            feedback.Feedback_source_id = FeedbackSource.Player;
            feedback.Feedback_data = string.Format("{0}_{1}", DeviceInfoModel.GetPlatformType().ToString(), text);

            trackingService.Track(feedback);
        }

        /// <summary>
        /// Parses the displayed price and raises OnPurchaseSucceded, then records the funnel: store
        /// packages get a full store-purchase session, all others a single payment_succesful step
        /// in the current shop session. A null package skips the price parse and gets the single
        /// step.
        /// </summary>
        private static void OnPaymentVerified(IGamePaymentPackage package)
        {
            if (package?.ShopData != null)
            {
                // Digit runs are concatenated; the last run becomes the decimal part only if it is
                // not the first run and has fewer than 3 digits. Examples: "4,99" gives 4.99,
                // "1.234,56" gives 1234.56, "1,000" gives 1000, "5" gives 5.
                MatchCollection splits = Regex.Matches(package.ShopData.PriceAsString, regexPrice);
                var price = string.Empty;

                for (int index = 0; index < splits.Count; index++)
                {
                    if (index == 0)
                    {
                        price += splits[index];
                    }
                    else if (index == splits.Count - 1 && splits[index].Length < 3)
                    {
                        price = price + "." + splits[index];
                    }
                    else
                    {
                        price += splits[index];
                    }
                }

                // A price with no digits leaves an empty string and float.Parse throws; the
                // exception is logged as a warning, OnPurchaseSucceded is not raised, and the
                // funnel tracking below still runs.
                try
                {
                    var floatedPrice = float.Parse(price, CultureInfo.InvariantCulture);
                    OnPurchaseSucceded.Dispatch(floatedPrice, package);
                }
                catch (Exception e)
                {
                    GGLog.LogWarning("[" + e + "] Can't parse the price for " + package + " (" + package.ShopData.Currency + " " + package.ShopData.PriceAsString + ")", LogMessageType.Payment);
                }
            }
            
            if (package != null && package.IsStorePackage())
            {
                TrackStorePackagePurchase(package.ProductIdentifier);
                return;
            }

            SendShopFunnel(ShopStep.payment_succesful, string.Empty);
        }

        public static void OnPaymentFailed(PaymentErrorVO errorVO)
        {
            // The parameter is "#code|description" with every space removed, e.g. code 5 and "Card
            // declined" give "#5|Carddeclined".
            var parameter = string.Format("#{0}|{1}", errorVO.ErrorCode, errorVO.Description.Replace(" ", string.Empty));
            SendShopFunnel(ShopStep.payment_failure, parameter);
        }
        
        #endregion

        #region helper

        /// <summary>
        /// Increments the launch counter stored under "TrackingSession" and saves PlayerPrefs at
        /// once so the new count is written immediately; the first launch reads 0 and stores 1.
        /// </summary>
        private static void UpdateSessionCount()
        {
            sessionCount = PlayerPrefs.GetInt("TrackingSession", 0);
            sessionCount++;
            PlayerPrefs.SetInt("TrackingSession", sessionCount);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, truncated to int.
        /// </summary>
        private static int Timestamp()
        {
            int ts = (int) (DateTime.UtcNow - epochStart).TotalSeconds;

            return ts;
        }

        private static long TimeStampInMicro()
        {
            // Ticks are 100 ns each, so dividing by 10 gives microseconds since the epoch.
            long ts = (DateTime.UtcNow - epochStart).Ticks / 10;

            return ts;
        }

        /// <summary>
        /// Always reports Google Play, whatever the platform.
        /// </summary>
        private static StoreType GetStoreType()
        {
            return StoreType.GooglePlay;
        }

        /// <summary>
        /// Android devices are split by screen diagonal: above 6 inches is Tablet, 6 or less is
        /// Phablet. iOS devices are told apart by a model-name substring; every other platform is
        /// Unknown.
        /// </summary>
        private static DeviceType GetDeviceType()
        {
            var deviceType = DeviceType.Unknown;

            if (Application.platform == RuntimePlatform.Android)
            {
                deviceType = DeviceInfoModel.ScreenDiagonalInches > 6 ? DeviceType.Tablet : DeviceType.Phablet;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (SystemInfo.deviceModel.Contains("iPad"))
                {
                    deviceType = DeviceType.iPad;
                }
                else if (SystemInfo.deviceModel.Contains("iPod"))
                {
                    deviceType = DeviceType.iPod;
                }
                else
                {
                    deviceType = DeviceType.iPhone;
                }
            }

            return deviceType;
        }

        /// <summary>
        /// Min: -11, Max: 14
        /// Should be in range of [2, 27], so by adding 13 we are OK.
        /// </summary>
        private static int UtcOffset()
        {
            var localZone = System.TimeZone.CurrentTimeZone;
            // Only whole hours count, so +5:30 gives 5 + 13 = 18 and -3:30 gives -3 + 13 = 10; the
            // offset is taken at the current local time, so daylight saving is included.
            return localZone.GetUtcOffset(System.DateTime.Now).Hours + 13;
        }

        /// <summary>
        /// Returns the id cached for the last connected host when there is one, replacing it with
        /// PlayerModel.MyPlayerId when that is nonzero and different. Without a cached id it parses
        /// the id stored in PlayerPrefs and caches it; if the key is absent or the text does not
        /// parse, it falls back to PlayerModel.MyPlayerId without caching.
        /// </summary>
        private static long GetPlayerId()
        {
            // Change the playerId according to the last connected save, since it can change even at the same host if
            // the connection settings are changed.
            if (PlayerPrefs.HasKey(AccountPlayerPrefsIds.GetKeyForPlayerId(NetworkModel.LastHost)))
            {
                if (playerId != 0)
                {
                    if (PlayerModel.MyPlayerId != 0 && PlayerModel.MyPlayerId != playerId)
                    {
                        playerId = PlayerModel.MyPlayerId;
                    }

                    return playerId;
                }

                var lastPlayerId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForPlayerId(NetworkModel.LastHost));

                // A failed parse sets playerId to 0, so the next call reads PlayerPrefs again.
                if (long.TryParse(lastPlayerId, out playerId))
                {
                    return playerId;
                }
            }

            return PlayerModel.MyPlayerId;
        }

        #endregion
    }
}
