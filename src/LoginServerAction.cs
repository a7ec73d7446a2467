/*
 * Builds and sends the login request from device, platform, version and player data. When the live
 * asset version is newer than the forced local version, it blocks further network requests and
 * shows a restart dialog instead of completing the login. Otherwise it joins as the returned
 * player and stores the chat auth token.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LoginServerAction : AServerAction<LoginRequest, LoginResponse>
    {
        private readonly string deviceId;
        private readonly int platformId;
        private readonly int deviceType;
        private readonly int clientVersion;
        private readonly long playerId;
        private readonly string trackingId;
        private readonly bool acceptTerms;

        private LoginServerAction(string deviceId, int platformId, string trackingId, long playerId, bool acceptTerms,
                                  System.Action sucessCallback, System.Action<StatusCode> failureCallback)
            : base(sucessCallback, failureCallback)
        {
            this.deviceId = deviceId;
            this.platformId = platformId;
            this.trackingId = trackingId;
            // Device category and build number are captured at construction, not when the message
            // is built.
            deviceType = (int) DeviceInfoModel.DeviceCategory;
            clientVersion = EnvironmentModel.GameVersion.Build;
            this.playerId = playerId;
            this.acceptTerms = acceptTerms;
            // Turns off the general error dialog for this request.
            ShowGeneralErrorDialog = false;
        }

        public override int CommandId => (int) ClientRequestType.Login;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override IMessage CreateRequestMessage()
        {
            return new LoginRequest
            {
                ClientVersion = clientVersion,
                DeviceId = deviceId,
                DeviceType = deviceType,
                PlatformType = platformId,
                PlayerId = playerId,
                TrackingId = trackingId,
                AcceptBusinessTerms = acceptTerms
            };
        }


        protected override void HandleResponse(LoginResponse message)
        {
            // A strict comparison: with a forced version of 12 and a live version of 13 the update
            // path runs, while with 13 and 13 login proceeds normally.
            if (Configurations.GameRuntimeConfiguration.AssetBundleForcedVersion < message.AssetVersion)
            {
                Debug.Log(
                    $"Current AB Version: {Configurations.GameRuntimeConfiguration.AssetBundleForcedVersion} | Live version: {message.AssetVersion}");
                OpenUpdateDialog();
                //Don't call the succeessCallback in case of code desync
                SuccessCallback = null;
            }
            else
            {
                // Joining happens before the success callback that the base class may invoke, so
                // callers see the joined player.
                PlayerService.JoinAsPlayerId(message.PlayerId);
                ChatModel.AuthToken = message.AuthToken;
            }
        }

        protected override void HandleError(LoginResponse message, StatusCode statusType) { }

        /// <summary>
        /// A lost login is reported to the failure callback as InvalidAction.
        /// </summary>
        public override void HandleLostRequest()
        {
            FailureCallback.Dispatch(StatusCode.InvalidAction);
        }

        public static void Send(string deviceId, int platformId, long playerId, string trackingId, bool acceptTerms,
                                System.Action sucessCallback,
                                System.Action<StatusCode> failureCallback)
        {
            NetworkService.Request(
                new LoginServerAction(deviceId, platformId, trackingId, playerId, acceptTerms, sucessCallback,
                    failureCallback), true);
        }

        private static void OpenUpdateDialog()
        {
            // Set before the dialog opens, so no further requests go out.
            NetworkService.ShouldBlockRequests = true;

            // There is no close button, and confirm quits the application without closing the
            // dialog, so quitting is the only way out.
            var confirmationData = new ConfirmationDialogProperties
            {
                BodyText = Localize.Text("restartConfDialog_desc"),
                HeaderText = Localize.Text("restartConfDialog_title"),
                IsCloseButtonVisible = false,
                IsConfirmButtonVisible = true,
                ConfirmButtonTextId = "confirm",
                ConfirmAction = Application.Quit,
                IsConfirmButtonClosingDialog = false
            };

            var dialogData = new OpenDialogVO(Generated.ScreenIdentifierType.ConfirmationDialogIdentifier, confirmationData, DialogPriority.Foreground);
            UIService.OpenDialog(dialogData);
        }
    }
}
