/*
 * Base for a server command with a protobuf request and response and optional client-side
 * prediction. A caller runs StartClientSidePrediction, which builds the rollback helpers from
 * SetUpRollbackActions, applies their predictions and then the subclass's own PredictClient.
 * ParseMessage later decodes the reply. On success every helper sees the message before
 * HandleResponse runs; on failure HandleError runs and a general error dialog may follow.
 * StartRollbackClientSidePrediction undoes the helpers' predictions first and the subclass's
 * prediction after them.
 */
using System.Collections.Generic;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public abstract class AServerAction<TRequest, TResponse> : IServerAction
        where TRequest : IMessage<TRequest>
        where TResponse : IMessage<TResponse>, new()
    {
        public abstract int CommandId { get; }
        public bool RetryOnReconnect { get; protected set; }
        public bool ShowGeneralErrorDialog { get; protected set; }
        
        protected abstract void PredictClient();
        protected abstract void RollbackPrediction();
        public abstract IMessage CreateRequestMessage();
        protected abstract void HandleResponse(TResponse message);
        protected abstract void HandleError(TResponse message, StatusCode statusType);
        public abstract void HandleLostRequest();

        public System.Action SuccessCallback { get; protected set; }
        public System.Action<StatusCode> FailureCallback { get; }

        /// <summary>
        /// Starts as the shared empty list, so ParseMessage and the rollback loop do nothing when
        /// no prediction was started. Each StartClientSidePrediction call replaces it, and it is
        /// kept until the next call.
        /// </summary>
        private IList<IRollbackServerAction> rollbackServerActions = ServerActionUtils.EmptyRollbackServerActions;

        /// <summary>
        /// No constructor sets RetryOnReconnect, so it stays false unless a subclass sets it. All
        /// three constructors turn the general error dialog on.
        /// </summary>
        protected AServerAction()
        {
            SuccessCallback = null;
            FailureCallback = null;
            ShowGeneralErrorDialog = true;
        }
        
        protected AServerAction(System.Action successCallback)
        {
            SuccessCallback = successCallback;
            FailureCallback = null;
            ShowGeneralErrorDialog = true;
        }

        protected AServerAction(System.Action successCallback, System.Action<StatusCode> failureCallback)
        {
            SuccessCallback = successCallback;
            FailureCallback = failureCallback;
            ShowGeneralErrorDialog = true;
        }

        public void ParseMessage(StatusCode statusCode, ByteString data)
        {
            // The payload is decoded before the status check, so HandleError also receives
            // whatever fields the server sent along with the failure.
            var message = new TResponse();
            message.MergeFrom(data);
            if (statusCode != StatusCode.Ok)
            {
                HandleError(message, statusCode);
                
                if (ShowGeneralErrorDialog)
                {
                    ErrorDialogUtils.ShowErrorDialog(CommandId, statusCode);
                }
            }
            else
            {
                for (var i = 0; i < rollbackServerActions.Count; i++)
                {
                    var rollBackAction = rollbackServerActions[i];
                    rollBackAction.OnHandleServerResponse(message);
                }
                HandleResponse(message);
            }
        }
        
        protected virtual IList<IRollbackServerAction> SetUpRollbackActions()
        {
            return ServerActionUtils.EmptyRollbackServerActions;
        }
        
        public void StartClientSidePrediction()
        {
            rollbackServerActions = SetUpRollbackActions();
            for (var i = 0; i < rollbackServerActions.Count; i++)
            {
                var rollBackAction = rollbackServerActions[i];
                rollBackAction.ApplyPrediction();
            }
            PredictClient();
        }

        public void StartRollbackClientSidePrediction()
        {
            for (var i = 0; i < rollbackServerActions.Count; i++)
            {
                var rollBackAction = rollbackServerActions[i];
                rollBackAction.RollbackPrediction();
            }
            RollbackPrediction();
        }
    }
}
