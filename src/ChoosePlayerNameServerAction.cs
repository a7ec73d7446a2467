/*
 * Name change request under command 2, sending the player id and the wanted name. Nothing is
 * predicted: the local name is set only from a successful reply. Errors and lost requests end up
 * at the failure callback given to Send.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Sets the player's name. A refused name goes to the failure callback, not to the general
    /// error dialog.
    /// </summary>
    public class ChoosePlayerNameServerAction : AServerAction<ChoosePlayerNameRequest, ChoosePlayerNameResponse>
    {
        private readonly long playerId;
        private readonly string name;

        /// <summary>
        /// This constructor leaves playerId at zero and name null; Send uses the private
        /// constructor that fills them.
        /// </summary>
        public ChoosePlayerNameServerAction() { }

        private ChoosePlayerNameServerAction(long playerId, string name, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.name = name;
            // Set in the constructor, so it holds for every request built through Send.
            ShowGeneralErrorDialog = false;
        }

        public override int CommandId => 3;

        public override IMessage CreateRequestMessage()
        {
            return new ChoosePlayerNameRequest { PlayerId = playerId, Name = name };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        /// <summary>
        /// Refusals need no handling here; the status reaches the caller through the failure
        /// callback passed to the base constructor.
        /// </summary>
        protected override void HandleError(ChoosePlayerNameResponse message, StatusCode statusType) { }

        protected override void HandleResponse(ChoosePlayerNameResponse message)
        {
            // The name stored is the one in the reply, not the requested one, so the client shows
            // what the server accepted.
            PlayerService.SetPlayerName(message.Name);
        }

        public override void HandleLostRequest()
        {
            // A lost request is reported to the caller as InvalidAction, so the name screen gets
            // an answer even though the server never replied.
            FailureCallback.Dispatch(StatusCode.InvalidAction);
        }

        public static void Send(long playerId, string name, Action successCallback, Action<StatusCode> failureCallback)
        {
            NetworkService.Request(new ChoosePlayerNameServerAction(playerId, name, successCallback, failureCallback), false);
        }
    }
}
