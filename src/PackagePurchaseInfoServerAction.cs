/*
 * Requests purchase counts for a list of packages for the current player under command 0x3A and
 * stores the answer through PackageService. Send wraps the ids in an action and hands it to the
 * network service. The response becomes id and amount pairs, which overwrite the stored counts and
 * raise PackagesUpdated. Errors, lost requests and prediction are not handled.
 */
using System.Collections.Generic;
using Core;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class PackagePurchaseInfoServerAction : AServerAction<PackagePurchaseInfoRequest, PackagePurchaseInfoResponse>
    {
        private readonly List<int> packageIds;

        private PackagePurchaseInfoServerAction(List<int> packageIds)
        {
            this.packageIds = packageIds;
        }

        public override int CommandId => 0x3A;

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
            var message = new PackagePurchaseInfoRequest
            {
                PackageIds = {packageIds},
                PlayerId = PlayerService.MyPlayerId
            };

            return message;
        }

        protected override void HandleResponse(PackagePurchaseInfoResponse message)
        {
            var packagelist = new List<KeyValuePair<int, long>>();
            for (int i = 0; i < message.Packages.Count; i++)
            {
                var package = message.Packages[i];
                packagelist.Add(new KeyValuePair<int, long>(package.TypeId, package.Amount));                
            }
            PackageService.SetPurchasedPackages(packagelist);
        }

        protected override void HandleError(PackagePurchaseInfoResponse message, StatusCode statusType)
        {
        }

        public static void Send(List<int> packageIds)
        {
            var action = new PackagePurchaseInfoServerAction(packageIds);
            NetworkService.Request(action);
        }
    }
}
