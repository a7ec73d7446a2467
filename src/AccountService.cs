using System;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Logs the device in on the current host: with the player id stored for that host, or by
    /// registering a new player when there is none.
    /// </summary>
    public static class AccountService
    {
        /// <summary>
        /// Failed login or registration. The flags name the failures that the caller handles
        /// without the connection-lost dialog.
        /// </summary>
        public class LoginException : Exception
        {
            public readonly StatusCode StatusCode;

            public LoginException(StatusCode statusCode) : base("Login failed - StatusCode:" + statusCode)
            {
                StatusCode = statusCode;
            }

            public bool LowVersionError => StatusCode == StatusCode.InvalidClientVersion;
            public bool AccessDenied => StatusCode == StatusCode.AccessDenied;
            public bool InvalidBusinessTerms => StatusCode == StatusCode.InvalidBusinessTerms;
        }

        /// <summary>
        /// Set by AcceptTermsAndConditions; sent with the next login.
        /// </summary>
        private static bool termsAccepted;

        /// <summary>
        /// Stores a new device UUID for the current host unless one is stored already.
        /// </summary>
        public static void GenerateUUIDIfNeeded()
        {
            string key = AccountPlayerPrefsIds.GetKeyForUUID(NetworkModel.LastHost);
            if (string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
            {
                PlayerPrefs.SetString(key, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Resolves once the server has accepted the login (or registration); rejects with a
        /// LoginException.
        /// </summary>
        public static IPromise Login()
        {
            var promise = new Promise();
            string host = NetworkModel.LastHost;

            GenerateUUIDIfNeeded();
            string uuid = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForUUID(host));
            string trackingId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForTrackingId(host));
            int platformId = (int) DeviceInfoModel.GetPlatformType();

            Action<StatusCode> onFailure = statusCode =>
            {
                var exception = new LoginException(statusCode);
                GGLog.LogWarning(new AccountLogVO(ExtLogErrorCodes.Account_LoginDenied, exception.Message), LogMessageType.Account);
                if (exception.LowVersionError)
                {
                    HandleInvalidVersion();
                }
                else if (exception.InvalidBusinessTerms)
                {
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.UpdatedTermsDialogIdentifier, null, DialogPriority.Foreground));
                }
                promise.Reject(exception);
            };

            string storedPlayerId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForPlayerId(host));
            if (long.TryParse(storedPlayerId, out long playerId) && playerId > 0)
            {
                LoginServerAction.Send(uuid, platformId, playerId, trackingId, termsAccepted, promise.Resolve, onFailure);
            }
            else
            {
                if (!string.IsNullOrEmpty(storedPlayerId))
                {
                    GGLog.LogWarning(new AccountLogVO(ExtLogErrorCodes.Account_SavedPlayerIdNotParsable, storedPlayerId), LogMessageType.Account);
                }
                RegisterServerAction.Send(uuid, platformId, trackingId, SystemInfoUtils.GetPlainDeviceUniqueIdentifier(), promise.Resolve, onFailure);
            }

            return promise;
        }

        /// <summary>
        /// The client is too old for the server: requests stop and the update dialog asks the
        /// player to update from the store.
        /// </summary>
        public static void HandleInvalidVersion()
        {
            NetworkService.ShouldBlockRequests = true;
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.UpdateDialogIdentifier, new UpdateDialogProperties(), DialogPriority.Foreground));
        }

        /// <summary>
        /// The player accepted the updated terms: connect and log in again, now accepting them.
        /// </summary>
        public static void AcceptTermsAndConditions()
        {
            termsAccepted = true;
            NetworkService.ShouldBlockRequests = false;
            AppStateService.GoToConnectState();
        }

        public static void OpenStoreLink()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }
    }
}
