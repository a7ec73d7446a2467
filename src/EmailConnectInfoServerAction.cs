/*
 * Server action for command 30: it sends the player id and passes the e-mail address from the
 * reply to the caller's callback. Send builds the action with the private constructor and hands it
 * to NetworkService.Request. The action makes no client prediction, and errors and lost requests
 * invoke nothing, so the callback runs only when a response arrives.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Asks which e-mail address the player's account is connected with (empty: none).
    /// </summary>
    public class EmailConnectInfoServerAction : AServerAction<EmailConnectInfoRequest, EmailConnectInfoResponse>
    {
        private readonly long playerId;
        private readonly Action<string> onEmailReceived;

        /// <summary>
        /// This constructor leaves playerId at 0 and the callback null. Send never uses it.
        /// </summary>
        public EmailConnectInfoServerAction() { }

        private EmailConnectInfoServerAction(long playerId, Action<string> onEmailReceived)
        {
            this.playerId = playerId;
            this.onEmailReceived = onEmailReceived;
            // These flags are set only in this constructor, so an instance made without arguments
            // keeps the base defaults.
            ShowGeneralErrorDialog = false;
            RetryOnReconnect = true;
        }

        public override int CommandId => 30;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override IMessage CreateRequestMessage()
        {
            return new EmailConnectInfoRequest { PlayerId = playerId };
        }

        protected override void HandleResponse(EmailConnectInfoResponse message)
        {
            onEmailReceived.Dispatch(message.Email);
        }

        protected override void HandleError(EmailConnectInfoResponse message, StatusCode statusType) { }

        public override void HandleLostRequest() { }

        public static void Send(long playerId, Action<string> onEmailReceived)
        {
            NetworkService.Request(new EmailConnectInfoServerAction(playerId, onEmailReceived), false);
        }
    }
}
