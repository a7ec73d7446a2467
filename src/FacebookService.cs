/*
 * Wraps the Facebook Unity SDK for the game: SDK start-up, login and linking the Facebook token to
 * a game-server player, friend and picture lookups, app requests, gift and point-sending state,
 * and analytics events. Initialize calls FB.Init once and hooks resume, level-up and purchase
 * events to tracking calls. ConnectToFacebook logs in or checks the existing token, asks the
 * server which player owns the token, then resolves, offers an account choice, or links through
 * FacebookConnectServerAction. All state lives in static fields shared by the callbacks, mainly
 * connectedPlayerId and connectPromise, and results leave only through the static events. The
 * define keeps TrackPurchase calls compiled in.
 */
#define LIVE_TRACKING

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Core.Payment;
using Facebook.MiniJSON;
using Facebook.Unity;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Every member is static, so there is one shared login state. A second ConnectToFacebook call
    /// replaces connectPromise, and the callbacks then settle only the newer promise.
    /// </summary>
    public static class FacebookService
    {
        /// <summary>
        /// Raised with the result of PlayerIsConnectedToFacebook each time the connect, disconnect
        /// or start-up check flows change connectedPlayerId.
        /// </summary>
        public static event Action<bool> FacebookConnectStatusChanged;
        public static event Action<FriendFacebookData[]> AllFacebookFriendsReceived;
        public static event Action<FriendFacebookData> FacebookFriendReceived;
        public static event Action<FacebookProfilePictureData> ProfilePictureReceived;
        public static event Action<FriendServerData[]> FriendServerDataReceived;
        /// <summary>
        /// Carries only the entries just received in SetServerPointData, or null from
        /// ResetServerPointData, not the merged list.
        /// </summary>
        public static event Action<FriendServerData[]> FriendPointDataReceived;
        public static event Action<FacebookGiftData> FacebookGiftPending;
        public static event Action FacebookGiftCollected;
        public static event Action<string[]> FacebookFriendsInvited;
        public static event Action OnFacebookInitialized;
        /// <summary>
        /// Carries the absolute end time on the TimeUtil.RealTimeSinceStartup clock, not the
        /// remaining seconds.
        /// </summary>
        public static event Action<float> PointSendCooldownTimestampChanged;

        /// <summary>
        /// Set when FB.Init is first requested, before the SDK reports back. It differs from
        /// FB.IsInitialized and keeps the event handlers from being subscribed twice.
        /// </summary>
        public static bool IsInitialized { get; private set; }


        /// <summary>
        /// Replaced on every Initialize call. FacebookInitialized resolves whichever promise is
        /// stored here when the SDK callback arrives.
        /// </summary>
        private static Promise initializePromise;

        /// <summary>
        /// Server player id linked to the current Facebook token; 0 means none. It can hold another
        /// player's id while the account choice dialog is open.
        /// </summary>
        private static long connectedPlayerId;
        private static Promise connectPromise;

        /// <summary>
        /// Read permissions requested at each login.
        /// </summary>
        private const string kPermissionKeyPublicProfile = "public_profile";
        private const string kPermissionKeyEmail = "email";
        private const string kPermissionKeyFriends = "user_friends";

        /// <summary>
        /// Graph API field names, also used as keys when reading the parsed JSON responses.
        /// </summary>
        private const string kPermissionKeyId = "id";
        private const string kPermissionKeyName = "name";
        private const string kPermissionKeyFirstName = "first_name";
        private const string kPermissionKeyLastName = "last_name";
        private const string kPermissionKeyIsVerified = "is_verified";
        private const string kPermissionKeyLocale = "locale";
        private const string kPermissionKeyPicture = "picture";

        private const string kResponseData = "data";
        private const string kResponseUrl = "url";
        private const string kFieldSeparator = ",";
        /// <summary>
        /// Recomputed by CheckPermissions; decides whether the tracking profile request asks for
        /// the email field.
        /// </summary>
        private static bool hasEmailPermission;
        /// <summary>
        /// Null until one of the setters runs. AddServerFriendData and ResetServerPointData iterate
        /// it, so one of SetServerFriendData, ResetServerFriendData or SetServerPointData needs to
        /// run before them.
        /// </summary>
        private static FriendServerData[] friendServerDataList;
        /// <summary>
        /// Set only when the app-request fetch found at least one request;
        /// OnFacebookConnectSuccessful deletes these requests on the Graph API.
        /// </summary>
        private static AppRequestData[] currentAppRequests;
        /// <summary>
        /// Null means no gift is waiting to be collected.
        /// </summary>
        private static FacebookGiftData pendingGiftData;
        private static float pointSendCooldownTimestamp;

        #region Init
        /// <summary>
        /// When the SDK is already initialized, the new promise is resolved at once. Otherwise the
        /// first call subscribes the tracking handlers and starts FB.Init. A later call made before
        /// the SDK answers only stores a new promise, which FacebookInitialized then resolves.
        /// </summary>
        public static IPromise Initialize()
        {      
            // Reports the loading step before any SDK work so the loading screen reflects it.
            LoadingService.SetCurrentState(InitializationStep.Facebook);
            
            initializePromise = new Promise();
            
            if (FB.IsInitialized)
            {
                initializePromise.Resolve();
            }
            else
            {
                if (!IsInitialized)
                {
                    IsInitialized = true;
                    UnityEventHook.Resumed += OnGameResumed;
                    PlayerService.MyPlayerLevelChanged += PlayerLevelChanged;
                    Tracking.OnPurchaseSucceded += OnPurchaseSucceded;
                    
                    // FacebookInitialized runs when the SDK finishes and completes the promise
                    // stored at that moment.
                    FB.Init(FacebookInitialized);
                }
            }
            
            return initializePromise;
        }

        /// <summary>
        /// Opens the SDK request dialog with a fixed message and no preset recipients. The outcome
        /// arrives in OnInvitations.
        /// </summary>
        public static void InviteFriends()
        {
            FB.AppRequest(
                "Hey, play with me!", // Message to show in the friend request dialog.
                null,      // Comma-separated user IDs or profile URLs of users to send the request. If this is null dialog allows all users to be selected.
                null,      // Filter to apply to the list of users in the "To" field.
                null,      // A list of user IDs or profile URLs to set as defaults in the "To" field. Cannot be specified if filters should be displayed.
                null,      // Max number of users that you allow selecting in "To" field
                null,      // An extra JSON encoded string you can pass to your friend receiving the request
                null,      // Title of the request dialog.
                OnInvitations
            );
        }

        /// <summary>
        /// An error is shown as a foreground confirmation dialog. A cancelled dialog or one with no
        /// recipients does nothing. Otherwise the chosen recipient ids go out in
        /// FacebookFriendsInvited.
        /// </summary>
        private static void OnInvitations(IAppRequestResult inviteResult)
        {
            if (inviteResult.Error != null)
            {
                ConfirmationDialogProperties properties = new ConfirmationDialogProperties
                {
                    BodyText = inviteResult.Error
                };
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties, DialogPriority.Foreground));
            }
            else
            {
                if (inviteResult.To == null || inviteResult.Cancelled) return;
                
                List<string> invitedFriendIds = new List<string>();
                // Copies the recipients into a list so the event receives a plain array.
                foreach (string id in inviteResult.To)
                {
                    invitedFriendIds.Add(id);
                }
                FacebookFriendsInvited.Dispatch(invitedFriendIds.ToArray());
            }
        }

        /// <summary>
        /// Stores the gift first so listeners of FacebookGiftPending can read it back through
        /// GetPendingGift.
        /// </summary>
        public static void SetPendingGift(FacebookGiftData giftData)
        {
            pendingGiftData = giftData;
            FacebookGiftPending.Dispatch(pendingGiftData);
        }

        /// <summary>
        /// Turns seconds remaining into an absolute end time. Example: at RealTimeSinceStartup 100
        /// with remainingTime 30, 130 is stored; GetRemainingPointSendCooldownTime then returns 20
        /// at time 110 and -5 at time 135.
        /// </summary>
        public static void SetPointSendCooldownTimestamp(int remainingTime)
        {
            pointSendCooldownTimestamp = TimeUtil.RealTimeSinceStartup + remainingTime;
            PointSendCooldownTimestampChanged.Dispatch(pointSendCooldownTimestamp);
        }

        /// <summary>
        /// Returns a negative number once the cooldown has passed, so callers compare against zero.
        /// </summary>
        public static float GetRemainingPointSendCooldownTime()
        {
            return pointSendCooldownTimestamp - TimeUtil.RealTimeSinceStartup;
        }

        public static FacebookGiftData GetPendingGift()
        {
            return pendingGiftData;
        }

        /// <summary>
        /// Clears the gift before notifying, so GetPendingGift returns null inside
        /// FacebookGiftCollected handlers.
        /// </summary>
        public static void GiftCollected()
        {
            pendingGiftData = null;
            FacebookGiftCollected.Dispatch();
        }

        /// <summary>
        /// Requests one user's id, name and picture; CombineFields turns the three keys into
        /// "id,name,picture".
        /// </summary>
        public static void GetSpecificFriendData(string facebookId)
        {
            FB.API($"/{facebookId}?fields={CombineFields(kPermissionKeyId, kPermissionKeyName, kPermissionKeyPicture)}", HttpMethod.GET, OnSpecificFriendInfoReceived);
        }

        /// <summary>
        /// Skips failed, cancelled or empty results. It expects the shape picture.data.url, and a
        /// missing key throws from the dictionary indexer. Success raises FacebookFriendReceived
        /// with id, name and picture URL.
        /// </summary>
        private static void OnSpecificFriendInfoReceived(IGraphResult result)
        {
            if (result.RawResult == null || result.Error != null || result.Cancelled)
            {
                return;
            }

            Dictionary<string, object> response = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (response == null) return;
            
            Dictionary<string, object> picture = (Dictionary<string, object>)response[kPermissionKeyPicture];
            Dictionary<string, object> data = (Dictionary<string, object>)picture[kResponseData];
            FacebookFriendReceived.Dispatch(new FriendFacebookData((string)response[kPermissionKeyId], (string)response[kPermissionKeyName], (string)data[kResponseUrl]));
        }

        /// <summary>
        /// Asks for up to 5000 friends in one request. OnFriendsReceived reads only the data array
        /// of this response.
        /// </summary>
        public static void GetFriends()
        {
            FB.API($"/me/friends?limit=5000&fields={CombineFields(kPermissionKeyId, kPermissionKeyName, kPermissionKeyPicture)}", HttpMethod.GET, OnFriendsReceived);
        }

        /// <summary>
        /// Part of the connect flow: called when the server knows no player for the token. Its
        /// callback finishes the linking.
        /// </summary>
        private static void GetAppRequests()
        {
            FB.API("/me/apprequests", HttpMethod.GET, OnAppRequestsReceived);
        }

        /// <summary>
        /// Sends one DELETE request per id. The results go to OnAppRequestDeleted, which ignores
        /// them.
        /// </summary>
        private static void DeleteAppRequests(IReadOnlyList<string> appRequestIds)
        {
            for (int i = 0; i < appRequestIds.Count; i++)
            {
                string requestId = appRequestIds[i];
                FB.API($"/{requestId}", HttpMethod.DELETE, OnAppRequestDeleted);
            }
        }

        /// <summary>
        /// Runs the download as a coroutine on UnityEventHook, so the picture arrives later through
        /// ProfilePictureReceived.
        /// </summary>
        public static void GetFacebookProfilePicture(string userId, string pictureUrl)
        {
            UnityEventHook.StartCoroutine(GetPicture(userId, pictureUrl));
        }

        /// <summary>
        /// Passes no success or failure callbacks to the server action.
        /// </summary>
        public static void GetFacebookFriendServerData(string[] friendFacebookIds)
        {
            FacebookFriendInfoServerAction.Send(friendFacebookIds, null, null);
        }

        /// <summary>
        /// Uses an empty array rather than null, so AddServerFriendData can append to it next.
        /// </summary>
        public static void ResetServerFriendData()
        {
            friendServerDataList = new FriendServerData[0];
            FriendServerDataReceived.Dispatch(friendServerDataList);
        }

        /// <summary>
        /// Builds a new array of old entries followed by the new ones. Entries are not
        /// deduplicated; adding the same player twice stores it twice.
        /// </summary>
        public static void AddServerFriendData(IEnumerable<FriendServerData> friendData)
        {
            List<FriendServerData> serverDataList = new List<FriendServerData>();
            serverDataList.AddRange(friendServerDataList);
            serverDataList.AddRange(friendData);
            
            friendServerDataList = serverDataList.ToArray();
            FriendServerDataReceived.Dispatch(friendServerDataList);
        }

        /// <summary>
        /// Replaces the list reference directly; a null array is stored as is.
        /// </summary>
        public static void SetServerFriendData(FriendServerData[] friendData)
        {
            friendServerDataList = friendData;
            FriendServerDataReceived.Dispatch(friendServerDataList);
        }
        
        /// <summary>
        /// Null input is rejected with a warning. With no list yet, the point data becomes the
        /// list. Otherwise each received entry is matched by PlayerId and its fields are copied
        /// into the existing entry. Received entries with no match are not added. Example: a list
        /// holding players 1 and 2 and point data for players 2 and 3 updates player 2 only.
        /// </summary>
        public static void SetServerPointData(FriendServerData[] pointData)
        {
            if (pointData == null)
            {
                GGLog.LogWarning("Don't try to set null facebook point data! If you want to reset it use ResetServerPointData", LogMessageType.Facebook);
                return;
            }

            if (friendServerDataList == null)
            {
                friendServerDataList = pointData;
            }
            else
            {
                foreach (var receivedData in pointData)
                {
                    foreach (var data in friendServerDataList)
                    {
                        if (data.PlayerId == receivedData.PlayerId)
                        {
                            data.FacebookId = receivedData.FacebookId;
                            data.PlayerName = receivedData.PlayerName;
                            data.Xp = receivedData.Xp;
                            data.SentPoints = receivedData.SentPoints;
                            break;
                        }
                    }
                }
            }
            FriendPointDataReceived.Dispatch(pointData);
        }

        /// <summary>
        /// Sets SentPoints to 0 on the first entry matching each Facebook id. A null array skips
        /// the reset, but the null event is still raised.
        /// </summary>
        public static void ResetServerPointData(string[] friendFacebookIds)
        {
            if (friendFacebookIds != null)
            {
                foreach (string facebookId in friendFacebookIds)
                {
                    foreach (FriendServerData data in friendServerDataList)
                    {
                        if (data.FacebookId == facebookId)
                        {
                            data.SentPoints = 0;
                            break;
                        }
                    }
                }
            }
            FriendPointDataReceived.Dispatch(null);
        }
        #endregion
        
        #region Listeners
        /// <summary>
        /// Downloads the texture and wraps the whole image in a sprite with a zero pivot, the
        /// bottom-left corner. A network error shows the error text in a foreground dialog instead
        /// of raising ProfilePictureReceived.
        /// </summary>
        private static IEnumerator GetPicture(string userId, string pictureUrl)
        {
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(pictureUrl);
            yield return request.SendWebRequest();
            
            if (!request.isNetworkError)
            {
                Texture2D texture = ((DownloadHandlerTexture) request.downloadHandler).texture;
                FacebookProfilePictureData pictureData = new FacebookProfilePictureData(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2()), userId);
                ProfilePictureReceived.Dispatch(pictureData);
            }
            else
            {
                ConfirmationDialogProperties properties = new ConfirmationDialogProperties
                {
                    BodyText = request.error
                };
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties, DialogPriority.Foreground));
            }
        }

        /// <summary>
        /// Delete results are ignored, so a failed delete is not reported.
        /// </summary>
        private static void OnAppRequestDeleted(IGraphResult result)
        {
            
        }

        /// <summary>
        /// Collects each request's id and sender id from the data array. It then links the token to
        /// the local player, passing the first request's sender id, or an empty string when there
        /// are none. All requests are kept so OnFacebookConnectSuccessful can delete them after
        /// linking.
        /// </summary>
        private static void OnAppRequestsReceived(IGraphResult result)
        {
            if (result.RawResult == null || result.Error != null || result.Cancelled)
            {
                return;
            }

            List<AppRequestData> requestData = new List<AppRequestData>();
            
            Dictionary<string, object> response = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (response == null) return;
            // Each entry needs an id and a from.id; a missing key throws from the indexer.
            List<object> responseData = (List<object>) response[kResponseData];
            for (int i = 0; i < responseData.Count; i++)
            {
                object dictionaryObject = responseData[i];
                Dictionary<string, object> dictionary = (Dictionary<string, object>) dictionaryObject;
                Dictionary<string, object> from = (Dictionary<string, object>) dictionary["from"];
                requestData.Add(new AppRequestData((string) dictionary[kPermissionKeyId], (string) from[kPermissionKeyId]));
            }

            if (requestData.Count > 0)
            {
                FacebookConnectServerAction.Send(AccessToken.CurrentAccessToken.TokenString, PlayerService.MyPlayerId, OnFacebookConnectSuccessful, OnFacebookConnectFailed, requestData[0].SenderId);
                currentAppRequests = requestData.ToArray();
            }
            else
            {
                FacebookConnectServerAction.Send(AccessToken.CurrentAccessToken.TokenString, PlayerService.MyPlayerId, OnFacebookConnectSuccessful, OnFacebookConnectFailed, string.Empty);
            }
        }
        
        /// <summary>
        /// Turns every entry of the data array into FriendFacebookData using id, name and
        /// picture.data.url, then raises one event with the whole array.
        /// </summary>
        private static void OnFriendsReceived(IGraphResult result)
        {
            if (result.RawResult == null || result.Error != null || result.Cancelled)
            {
                return;
            }

            List<FriendFacebookData> friendDataList = new List<FriendFacebookData>();
            
            Dictionary<string, object> response = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (response == null) return;
            List<object> data = (List<object>) response[kResponseData];
            
            foreach (var dictionaryObject in data)
            {
                Dictionary<string, object> dictionary = (Dictionary<string, object>)dictionaryObject;
                Dictionary<string, object> picture = (Dictionary<string, object>) dictionary[kPermissionKeyPicture];
                Dictionary<string, object> pictureData = (Dictionary<string, object>) picture[kResponseData];

                friendDataList.Add(new FriendFacebookData((string)dictionary[kPermissionKeyId], (string)dictionary[kPermissionKeyName], (string)pictureData[kResponseUrl]));
            }

            AllFacebookFriendsReceived.Dispatch(friendDataList.ToArray());
        }

        
        /// <summary>
        /// FB.Init callback: logs app activation, completes the initialization promise, then
        /// notifies listeners.
        /// </summary>
        private static void FacebookInitialized()
        {
            TrackAppOpen();
            initializePromise.Resolve();
            OnFacebookInitialized.Dispatch();
        }

        /// <summary>
        /// Also runs on every resume. The FB.IsInitialized check skips activation while the SDK is
        /// not ready.
        /// </summary>
        private static void TrackAppOpen()
        {
            if(FB.IsInitialized)
                FB.ActivateApp();
        }

        /// <summary>
        /// Subscribed in Initialize; forwards the product id and the shop currency of the package.
        /// </summary>
        private static void OnPurchaseSucceded(float price, IGamePaymentPackage package)
        {
            TrackPurchase(package.ProductIdentifier, package.ShopData.Currency, price);
        }
        
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when
        /// LIVE_TRACKING is defined, as it is at the top of the file.
        /// </summary>
        [Conditional("LIVE_TRACKING")]
        private static void TrackPurchase(string packageId, string currency, float price)
        {
            Dictionary<string, object> bundle = new Dictionary<string, object>
            {
                { "package_id", packageId },
                { "fb_currency", currency }
            };
            
            // Switches the thread to the invariant culture for the LogPurchase call, so any number
            // formatting inside it does not use the device's decimal separator, then restores the
            // previous culture.
            var oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            
            // Reports the price scaled by the configured revenue split. Example: price 4.99 with a
            // split of 0.7 logs 3.493.
            var fbPrice = price * Configurations.GameRuntimeConfiguration.RevenueSplit;
            FB.LogPurchase(fbPrice, currency, bundle);
            System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;

        }
        
        private static void OnGameResumed(float timePaused)
        {
            TrackAppOpen();
        }
        
        private static void PlayerLevelChanged(int newLevel)
        {
            TrackLevelUp(newLevel);
        }
        
        /// <summary>
        /// Logs the standard level-achieved event with the new level as fb_level. Nothing is logged
        /// while the SDK is not initialized.
        /// </summary>
        private static void TrackLevelUp(int level)
        {
            if (FB.IsInitialized)
            {
                Dictionary<string, object> tutorialparams = new Dictionary<string, object>
                {
                    { "fb_level", level }
                };

                FB.LogAppEvent("fb_mobile_level_achieved", null, tutorialparams);
            }
        }
        
        /// <summary>
        /// Restores connection state at start-up without a prompt. With no SDK login, the id
        /// becomes 0 and no event is raised. A login with an empty token string logs in again with
        /// the three permissions before asking the server. A login with a token first checks it
        /// with a cheap "me?fields=id" Graph call.
        /// </summary>
        public static void InitializeFacebookInfo()
        {
            if (!FB.IsLoggedIn)
            {
                connectedPlayerId = 0;
            }
            else
            {
                if (string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
                {   
                    FB.LogInWithReadPermissions(new[] {kPermissionKeyPublicProfile, kPermissionKeyEmail, kPermissionKeyFriends},
                        result =>
                        {
                            if (result.AccessToken == null || string.IsNullOrEmpty(result.AccessToken.TokenString))
                            {
                                // A re-login with no token only logs a warning; connectedPlayerId
                                // and listeners are left unchanged.
                                GGLog.LogWarning(new AccountLogVO(3006,
                                    "Can not receive an access token on second connect after already connected!"),
                                    LogMessageType.Facebook);
                            }
                            else
                            {
                                CheckPermissions();
                                FacebookConnectInfoServerAction.Send(result.AccessToken.TokenString, OnInitialFacebookInfoReceived, OnInitialFacebookInfoFailed);             
                            }
                        });
                }
                else
                {
                    FB.API("me?fields=id", HttpMethod.GET, OnAPITestCall);
                }
            }
        }

        /// <summary>
        /// A Graph error means the stored token cannot be used, so the id is cleared without
        /// raising an event. On success, permissions are read without tracking and the server is
        /// asked which player owns the token.
        /// </summary>
        private static void OnAPITestCall(IGraphResult graphResult)
        {
            if (!string.IsNullOrEmpty(graphResult.Error))
            {
                connectedPlayerId = 0;
            }
            else
            {
                CheckPermissions();
                FacebookConnectInfoServerAction.Send(AccessToken.CurrentAccessToken.TokenString, OnInitialFacebookInfoReceived, OnInitialFacebookInfoFailed);
            }
        }

        /// <summary>
        /// A null player from the server is treated as not connected. The raised status is true
        /// only when the returned id equals the local player.
        /// </summary>
        private static void OnInitialFacebookInfoReceived(ConnectedPlayerParam connectedPlayer)
        {
            connectedPlayerId = connectedPlayer?.Id ?? 0;
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
        }

        private static void OnInitialFacebookInfoFailed(StatusCode statusCode)
        {
            connectedPlayerId = 0;
            GGLog.LogWarning(new AccountLogVO(3006, "Failure on checking connected player with server: " + statusCode), LogMessageType.Facebook);
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
        }
        
        /// <summary>
        /// Returns a promise that later callbacks settle. An existing login is checked first with a
        /// Graph call; if it fails, the user logs in again. A new login goes through
        /// OnFacebookConnected. Both paths end in FacebookConnectInfoServerAction with
        /// OnFacebookInfoReceived or OnFacebookInfoFailed.
        /// </summary>
        public static IPromise ConnectToFacebook()
        {
            connectPromise = new Promise();
            if (FB.IsLoggedIn && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
            {
                FB.API("me?fields=id", HttpMethod.GET, result =>
                {
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        connectedPlayerId = 0;
                        FB.LogInWithReadPermissions(new[] {kPermissionKeyPublicProfile, kPermissionKeyEmail, kPermissionKeyFriends}, OnFacebookConnected);
                    }
                    else
                    {
                        FacebookConnectInfoServerAction.Send(AccessToken.CurrentAccessToken.TokenString, OnFacebookInfoReceived, OnFacebookInfoFailed);
                    }
                });
            }
            else
            {
                FB.LogInWithReadPermissions(new[] {kPermissionKeyPublicProfile, kPermissionKeyEmail, kPermissionKeyFriends}, OnFacebookConnected);
            }
            return connectPromise;
        }

        /// <summary>
        /// With no token, the promise is rejected. The message is the SDK error when the login was
        /// not cancelled and reported one, and "Canceled or error: " plus the error text otherwise.
        /// With a token, CheckPermissions(true) also sends the tracking profile request before the
        /// server check.
        /// </summary>
        private static void OnFacebookConnected(ILoginResult result)
        {
            if (result.AccessToken == null)
            {
                string exceptionMessage;
                if (!result.Cancelled && !string.IsNullOrEmpty(result.Error))
                {
                    exceptionMessage = result.Error;
                    GGLog.LogWarning(new AccountLogVO(3006, result.Error), LogMessageType.Facebook);
                }
                else
                {
                    exceptionMessage = "Canceled or error: " + result.Error;
                }
                
                connectPromise.Reject(new Exception(exceptionMessage));
                connectPromise = null;
            }
            else
            {
                CheckPermissions(true);
                FacebookConnectInfoServerAction.Send(AccessToken.CurrentAccessToken.TokenString, OnFacebookInfoReceived, OnFacebookInfoFailed);
            }
        }

        /// <summary>
        /// There are three outcomes. A null result means no game player owns this token yet, so app
        /// requests are fetched and the token is linked to the local player. The local player's id
        /// means it is already linked, so the promise resolves. Any other id is stored and the
        /// account choice dialog opens.
        /// </summary>
        private static void OnFacebookInfoReceived(ConnectedPlayerParam connectedPlayer)
        {
            if (connectedPlayer == null)
            {
                GetAppRequests();
            }
            else
            {
                if (connectedPlayer.Id == PlayerService.MyPlayerId)
                {
                    connectedPlayerId = connectedPlayer.Id;
                    FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
                    if (connectPromise != null)
                    {
                        connectPromise.Resolve();
                        connectPromise = null;
                    }
                }
                else
                {
                    connectedPlayerId = connectedPlayer.Id;
                    ChooseAccountDialogProperies chooseAccountDialogProperies = new ChooseAccountDialogProperies
                    {
                        connectedPlayer = connectedPlayer,
                        DeviceAccountSelected = OnDeviceAccountChoosen,
                        ServerAccountSelected = OnServerAccountChoosen,
                        UserCanceled = OnUserCanceledSelection
                    };
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ChooseAccountDialogIdentifier, chooseAccountDialogProperies, DialogPriority.Foreground));    
                }
            }
        }

        /// <summary>
        /// Keeps the current device player by linking the token to PlayerService.MyPlayerId, then
        /// closes the dialog.
        /// </summary>
        private static void OnDeviceAccountChoosen()
        {
            FacebookConnectServerAction.Send(AccessToken.CurrentAccessToken.TokenString, PlayerService.MyPlayerId, OnFacebookConnectSuccessful, OnFacebookConnectFailed, string.Empty);
            UIService.CloseDialog(ScreenIdentifierType.ChooseAccountDialogIdentifier);
        }
        
        /// <summary>
        /// Links the token to the server-side player stored in connectedPlayerId.
        /// OnFacebookConnectSuccessful then switches the game to that player.
        /// </summary>
        private static void OnServerAccountChoosen()
        {
            FacebookConnectServerAction.Send(AccessToken.CurrentAccessToken.TokenString, connectedPlayerId, OnFacebookConnectSuccessful, OnFacebookConnectFailed, string.Empty);
            UIService.CloseDialog(ScreenIdentifierType.ChooseAccountDialogIdentifier);
        }

        /// <summary>
        /// The promise is rejected with an empty message.
        /// </summary>
        private static void OnUserCanceledSelection()
        {
            if (connectPromise != null)
            {
                connectPromise.Reject(new Exception(string.Empty));
                connectPromise = null;
            }
        }

        /// <summary>
        /// The server check failed: logs it, clears the link, raises the status event and rejects
        /// the pending promise.
        /// </summary>
        private static void OnFacebookInfoFailed(StatusCode statusCode)
        {
            GGLog.LogWarning(new AccountLogVO(3006, "Failure on checking connected player with server: " + statusCode), LogMessageType.Facebook);

            connectedPlayerId = 0;
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
            connectPromise.Reject(new Exception("Info failed on connect"));
            connectPromise = null;
        }
        
        /// <summary>
        /// Raises the status and resolves before any account switch. The switch branch runs
        /// whenever connectedPlayerId differs from the local player id at this point. It
        /// disconnects Google Play Games, saves the id for the current host in PlayerPrefs, drops
        /// pending asset bundle requests, closes settings, joins as that player and refetches data.
        /// </summary>
        private static void OnFacebookConnectSuccessful()
        {
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
            connectPromise.Resolve();
            connectPromise = null;

            if (connectedPlayerId != PlayerService.MyPlayerId)
            {
                GooglePlayGamesService.DisonnectFromGoogle();

                // Saving under the host's key lets the next start pick up the linked player.
                PlayerPrefs.SetString(AccountPlayerPrefsIds.GetKeyForPlayerId(NetworkModel.LastHost), connectedPlayerId.ToString());
                PlayerPrefs.Save();
                AssetBundleService.RemoveAllRequests();
                UIService.CloseDialog(ScreenIdentifierType.SettingsDialogIdentifier);
            
                PlayerModel.JoinAsPlayerId(connectedPlayerId, true);
                    
                AppStateService.GoToFetchDataState();
            }
            
            // Delete previous app requests
            if (currentAppRequests != null && currentAppRequests.Length > 0)
            {
                // Copies only the request ids, the form DeleteAppRequests needs.
                string[] appRequestIds = new string[currentAppRequests.Length];
                for (int i = 0; i < currentAppRequests.Length; i++)
                {
                    appRequestIds[i] = currentAppRequests[i].RequestId;
                }
                DeleteAppRequests(appRequestIds);
            }
        }
        
        /// <summary>
        /// The server rejected the link: clears the id, raises the status and rejects the pending
        /// promise.
        /// </summary>
        private static void OnFacebookConnectFailed(StatusCode statusCode)
        {
            connectedPlayerId = 0;
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
            connectPromise.Reject(new Exception("Connection failed on server side"));
            connectPromise = null;
        }
        
        /// <summary>
        /// Logs out of the SDK locally only and returns an already resolved promise.
        /// </summary>
        public static IPromise DisconnectFromFacebook()
        {
            FB.LogOut();
            connectedPlayerId = 0;
            FacebookConnectStatusChanged.Dispatch(PlayerIsConnectedToFacebook());
            return Promise.Resolved();
        }

        /// <summary>
        /// Requires both a nonzero id and a match with the local player. Examples: 0 gives false;
        /// 42 with local player 42 gives true; 42 with local player 7, as while the account choice
        /// is open, gives false.
        /// </summary>
        public static bool PlayerIsConnectedToFacebook()
        {
            return connectedPlayerId != 0 && connectedPlayerId == PlayerModel.MyPlayerId;
        }

        /// <summary>
        /// Lets other code set the linked id directly, with no status event raised.
        /// </summary>
        public static void SetConnectedPlayerId(long playerId)
        {
            connectedPlayerId = playerId;
        }

        /// <summary>
        /// Scans the current token's granted permissions for "email". With track set, it requests
        /// the profile fields for Tracking and adds email only when granted. The response goes to
        /// OnFbApiSuccess.
        /// </summary>
        private static void CheckPermissions(bool track = false)
        {
            hasEmailPermission = false;
            
            foreach (var permission in AccessToken.CurrentAccessToken.Permissions)
            {
                if (permission == kPermissionKeyEmail)
                {
                    hasEmailPermission = true;
                }
            }

            if (track)
            {
                if (hasEmailPermission)
                {
                    FB.API($"me?fields={CombineFields(kPermissionKeyId, kPermissionKeyName, kPermissionKeyFirstName, kPermissionKeyLastName,kPermissionKeyIsVerified, kPermissionKeyLocale, kPermissionKeyEmail)}", HttpMethod.GET, OnFbApiSuccess,  
                        new Dictionary<string, string>());
                }
                else
                {
                    FB.API($"me?fields={CombineFields(kPermissionKeyId, kPermissionKeyName, kPermissionKeyFirstName, kPermissionKeyLastName,kPermissionKeyIsVerified, kPermissionKeyLocale)}", HttpMethod.GET, OnFbApiSuccess,
                        new Dictionary<string, string>());
                }
            }
        }

        /// <summary>
        /// Joins the fields with commas and adds no trailing separator. Example: ("id", "name",
        /// "picture") gives "id,name,picture"; no arguments give an empty string.
        /// </summary>
        private static string CombineFields(params string[] fields)
        {
            StringBuilder fieldsBuilder = new StringBuilder();

            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                if (i != 0)
                {
                    fieldsBuilder.Append(kFieldSeparator);
                }
                fieldsBuilder.Append(field);
            }

            return fieldsBuilder.ToString();
        }

        /// <summary>
        /// Reads each field only when present. Missing strings become null, except email, which
        /// becomes an empty string. A missing is_verified counts as false, and verification is
        /// passed to Tracking as 1 or 0.
        /// </summary>
        private static void OnFbApiSuccess(IGraphResult graphResult)
        {
            var rawResult = graphResult.ResultDictionary;

            string userId = rawResult.ContainsKey(kPermissionKeyId) ? rawResult[kPermissionKeyId].ToString() : null;
            string firstName = rawResult.ContainsKey(kPermissionKeyFirstName) ? rawResult[kPermissionKeyFirstName].ToString() : null;
            string lastName = rawResult.ContainsKey(kPermissionKeyLastName) ? rawResult[kPermissionKeyLastName].ToString() : null;
            bool isVerified = rawResult.ContainsKey(kPermissionKeyIsVerified) && ((bool) rawResult[kPermissionKeyIsVerified]);
            string locale = rawResult.ContainsKey(kPermissionKeyLocale) ? rawResult[kPermissionKeyLocale].ToString() : null;
            string name = rawResult.ContainsKey(kPermissionKeyName) ? rawResult[kPermissionKeyName].ToString() : null;
            string email = rawResult.ContainsKey(kPermissionKeyEmail) ? rawResult[kPermissionKeyEmail].ToString() : string.Empty;
            Tracking.TrackFacebookUser(userId, name, firstName, lastName, locale, isVerified ? 1 : 0, email);
        }
        #endregion
        
        /// <summary>
        /// Because of the Conditional attribute, calls are compiled only in DEBUG builds. Each
        /// granted permission is logged on its own line.
        /// </summary>
        [Conditional("DEBUG")]
        private static void PrintPermissions()
        {
            IEnumerable<string> permissions = AccessToken.CurrentAccessToken.Permissions;
            foreach (string permission in permissions)
            {
                UnityEngine.Debug.Log(permission);
            }
        }
    }
}
