/*
 * Sends the registration request for a new player, capturing locale, country, device category and
 * build at construction. On a response it saves the new player id in PlayerPrefs under a key
 * derived from the last host, then joins as that player and stores the chat auth token.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class RegisterServerAction : AServerAction<RegisterRequest, RegisterResponse>
    {
        private readonly string clientId;
        private readonly int platformId;
        private readonly int deviceType;
        private readonly string localeCode;
        private readonly string countryCode;
        private readonly int clientVersion;
        private readonly string trackingId;
        private readonly string deviceUniqueIdentifier;
        private readonly string plainDeviceUniqueIdentifier;

        private RegisterServerAction(string clientId, int platformId, string trackingId, string deviceId,
                                     Action sucessCallback,
                                     Action<StatusCode> failureCallback)
            : base(sucessCallback, failureCallback)
        {
            this.clientId = clientId;
            this.platformId = platformId;
            this.trackingId = trackingId;
            // Two identifiers are sent: this one from SystemInfoUtils as DeviceUniqueIdentifier,
            // and the caller's deviceId as TrackingDeviceInfo.
            deviceUniqueIdentifier = SystemInfoUtils.GetDeviceUniqueIdentifier();
            plainDeviceUniqueIdentifier = deviceId;
            deviceType = (int) DeviceInfoModel.DeviceCategory;
            localeCode = LocaleModel.CurrentLanguageCode;
            countryCode = LocaleModel.CurrentCountryCode;
            clientVersion = EnvironmentModel.GameVersion.Build;
            // Turns off the general error dialog for registration requests.
            ShowGeneralErrorDialog = false;
        }

        public override int CommandId => (int) ClientRequestType.Register;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override IMessage CreateRequestMessage()
        {
            return new RegisterRequest
            {
                ClientVersion = clientVersion,
                Country = countryCode,
                ClientId = clientId,
                DeviceType = deviceType,
                Locale = localeCode,
                PlatformType = platformId,
                TrackingId = trackingId,
                DeviceUniqueIdentifier = deviceUniqueIdentifier,
                TrackingDeviceInfo = plainDeviceUniqueIdentifier
            };
        }

        protected override void HandleResponse(RegisterResponse message)
        {
            // The key is derived from the last host, so an id stored for one host is kept apart
            // from ids stored under other hosts.
            PlayerPrefs.SetString(AccountPlayerPrefsIds.GetKeyForPlayerId(NetworkModel.LastHost),
                message.PlayerId.ToString());
            // Writes the preferences out before joining.
            PlayerPrefs.Save();
            PlayerService.JoinAsPlayerId(message.PlayerId);
            ChatModel.AuthToken = message.AuthToken;
        }

        protected override void HandleError(RegisterResponse message, StatusCode statusType) { }

        public override void HandleLostRequest() { }

        public static void Send(string clientId, int platformId, string trackingId, string deviceId,
                                Action sucessCallback,
                                Action<StatusCode> failureCallback)
        {
            NetworkService.Request(
                new RegisterServerAction(clientId, platformId, trackingId, deviceId, sucessCallback, failureCallback),
                true);
        }
    }
}
