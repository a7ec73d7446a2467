/*
 * Creates a new coop for the local player from the entered name, description, join policy,
 * language and minimum level. Send builds the action and captures the player id at that moment.
 * SetUpRollbackActions supplies a cost rollback action for the creation cost. On success the
 * player's coop id is set, and the returned coop is built and stored. On certain validation errors
 * the generic error dialog is turned off.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class CreateCoopServerAction : AServerAction<CreateCoopRequest, CreateCoopResponse> {
        private readonly long playerId;
        private readonly string name;
        private readonly string description;
        private readonly CoopJoinPolicyType joinPolicyType;
        private readonly string language;
        private readonly int minLevel;

        private ResourceChangeVO[] predictedCosts;

        private CreateCoopServerAction(string name, string description, CoopJoinPolicyType joinPolicy, string language, int minLevel, Action successCallback, Action<StatusCode> failCallback) : base(successCallback, failCallback) {
            playerId = PlayerService.MyPlayerId;
            this.name = name;
            this.description = description;
            joinPolicyType = joinPolicy;
            this.language = language;
            this.minLevel = minLevel;
        }

        public override int CommandId {
            get { return 150; }
        }

        protected override IList<IRollbackServerAction> SetUpRollbackActions() {
            // The expected cost is read from the coopSettingType balancing data fetched with key 1
            // and then converted into resource changes.
            costType costType = BalancingDataService.GetBalancingData<coopSettingType>(1).cost;
            ResourceChangeVO[] costResources = ResourceChangeVOUtils.ConvertToResources(costType);
            return new IRollbackServerAction[] {
                new CostRollbackAction(costResources, message => {
                    // The selector reads the actual cost from the reply; a message of any other
                    // type yields null instead of throwing.
                    var response = message as CreateCoopResponse;
                    return response?.Cost;
                })
            };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        /// <summary>
        /// The join policy is sent as the enum's integer value.
        /// </summary>
        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new CreateCoopRequest {
                                             PlayerId = playerId,
                                             Description = description,
                                             JoinPolicy = (int)joinPolicyType,
                                             Language = language,
                                             MinLevel = minLevel,
                                             Name = name
                                         };
        }

        protected override void HandleResponse(CreateCoopResponse message) {
            // The player's coop id is set before the returned coop is built and stored.
            PlayerService.MyPlayer.CoopId = message.Coop.Id;
            CoopData newCoop = CoopFactory.Build(message.Coop);
            CoopService.SetCoop(newCoop);
        }

        protected override void HandleError(CreateCoopResponse message, StatusCode statusType) {
            /* no more generic display for errorStates we parse here
             * errortypes being invalid length, bad word, etc.
             * we just need your name and your typed in words for stuff like this.
             */
            if(statusType == StatusCode.NameInvalid ||
               statusType == StatusCode.NameInUse ||
               statusType == StatusCode.InvalidAmount ||
               statusType == StatusCode.BadWord ||
               statusType == StatusCode.BadWordInSecondField ||
               statusType == StatusCode.InvalidDescription
            ) {
                // For these name and text validation codes the generic dialog flag is turned off.
                // Any other status code leaves the flag as it was, and this method adds no
                // handling of its own for it.
                ShowGeneralErrorDialog = false;
            }
        }

        /// <summary>
        /// All inputs are passed through unchanged, and both callbacks must be given because they
        /// have no defaults.
        /// </summary>
        public static void Send(string name, string description, CoopJoinPolicyType joinPolicy, string language, int minLevel, Action successCallback, Action<StatusCode> failCallback) {
            NetworkService.Request(new CreateCoopServerAction(name, description, joinPolicy, language, minLevel, successCallback, failCallback));
        }
    }
}
