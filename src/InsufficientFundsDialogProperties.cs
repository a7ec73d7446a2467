/*
 * Carries the checker result that InsufficientFundsDialog displays and the action it runs after a
 * gold purchase.
 */
namespace PELSALIA.AoK
{
    public class InsufficientFundsDialogProperties : IUIProperties
    {
        public ResourceCheckerResult CheckerResult;
        public System.Action SuccessBuyAction;
    }
}
