/*
 * Searches the server for a coop by name under command 159 and reports the found coop id through a
 * callback. The player id is read at construction. The success callback is kept here rather than
 * passed to the base class, because it takes the coop id. A found coop is merged into CoopService
 * before the callback runs.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class SearchCoopServerAction : AServerAction<SearchCoopRequest, SearchCoopResponse>
    {
        private readonly long playerId;
        private readonly string name;
        /// <summary>
        /// Receives the found coop's id, or 0 when the response has no coop.
        /// </summary>
        private readonly System.Action<long> successCallback;
        public override int CommandId => 159;

        /// <summary>
        /// Passes null as the base success callback, so success is reported only through the field
        /// above.
        /// </summary>
        private SearchCoopServerAction(string name, System.Action<long> successCallback, System.Action<StatusCode> failureCallack) : base(null, failureCallack)
        {
            this.playerId = PlayerService.MyPlayerId;
            this.successCallback = successCallback;
            this.name = name;
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new SearchCoopRequest
            {
                PlayerId = this.playerId,
                Name = this.name
            };
        }

        /// <summary>
        /// Any cached CoopData for the id is given to CoopFactory.Build along with the response,
        /// and the result is stored with SetCoop. Callers therefore see the updated coop by the
        /// time the callback fires.
        /// </summary>
        protected override void HandleResponse(SearchCoopResponse message)
        {
            if (message.Coop != null)
            {
                CoopData coopData = CoopService.GetCoop(message.Coop.Id);
                coopData = CoopFactory.Build(message.Coop, coopData);
                CoopService.SetCoop(coopData);

                this.successCallback?.Dispatch(coopData.Id);
            }
            else
            {
                this.successCallback?.Dispatch(0);
            }
        }

        protected override void HandleError(SearchCoopResponse message, StatusCode statusType)
        {
        }

        public static void Send(string name, System.Action<long> successCallback, System.Action<StatusCode> failureCallack)
        {
            var action = new SearchCoopServerAction(name, successCallback, failureCallack);
            NetworkService.Request(action);
        }
    }
}
