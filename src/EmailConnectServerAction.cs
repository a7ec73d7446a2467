/*
 * Server action for command 29: it sends the player id, e-mail and password to link the account.
 * The success and failure callbacks go to the base constructor. This class itself reports only a
 * lost request, and it does so through the failure callback.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Connects the player's account with an e-mail address and password. Errors go to the
    /// failure callback, not to the general error dialog.
    /// </summary>
    public class EmailConnectServerAction : AServerAction<EmailConnectRequest, EmailConnectResponse>
    {
        private readonly long playerId;
        private readonly string email;
        private readonly string password;

        public EmailConnectServerAction() { }

        private EmailConnectServerAction(long playerId, string email, string password, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.email = email;
            this.password = password;
            // Unlike the info action, RetryOnReconnect is not set here, so it keeps the base
            // value.
            ShowGeneralErrorDialog = false;
        }

        public override int CommandId => 29;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override IMessage CreateRequestMessage()
        {
            return new EmailConnectRequest
            {
                PlayerId = playerId,
                Email = email,
                Password = password
            };
        }

        protected override void HandleResponse(EmailConnectResponse message) { }

        protected override void HandleError(EmailConnectResponse message, StatusCode statusType) { }

        /// <summary>
        /// A request with no answer counts as a failure with StatusCode.InvalidAction, so the
        /// caller's failure path still runs.
        /// </summary>
        public override void HandleLostRequest()
        {
            FailureCallback.Dispatch(StatusCode.InvalidAction);
        }

        public static void Send(long playerId, string email, string password, Action successCallback, Action<StatusCode> failureCallback)
        {
            NetworkService.Request(new EmailConnectServerAction(playerId, email, password, successCallback, failureCallback), false);
        }
    }
}
