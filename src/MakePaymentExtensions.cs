/*
 * For a non-null payment task, opens the payment dialog tagged with the quest show-me click
 * source.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {

    public static class MakePaymentExtensions {

        public static void ShowMe(this MakePaymentTask task) {
            if (task != null) {
                FarmPaymentService.OpenPaymentDialog(ShopClickSource.QuestShowMe);
            }
        }

    }

}
