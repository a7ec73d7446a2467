using System;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
public class QuickSellDialogProperties : IUIProperties
{
    public ResourcesType Resource;
    /// <summary>
    /// Amount about to be collected; the surplus over free storage is the minimum to sell.
    /// </summary>
    public int CollectableAmount;
    public Action SuccessSellAction;
}
}
