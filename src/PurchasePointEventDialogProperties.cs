/*
 * Carries the event data that PurchasePointEventDialog shows; it is set once in the constructor
 * and cannot be replaced.
 */
namespace PELSALIA.AoK
{
    /// <summary>
    /// Properties for a <see cref="PurchasePointEventDialog"/> 
    /// </summary>
    public class PurchasePointEventDialogProperties : IUIProperties
    {
        public readonly PurchasePointEventData PurchasePointEventData;
        
        public PurchasePointEventDialogProperties(PurchasePointEventData purchasePointEventData)
        {
            PurchasePointEventData = purchasePointEventData;
        }
    }
}
