/*
 * Show-me action that only supports coins. Init stores the resource and CanShowMe is true only for
 * Coins. RunShowMe then opens the contracts dialog on the main market tab, and Reset clears the
 * resource to None.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK {
public class ShowMeEarnResources : IShowMeAction {
	private ResourcesType ResourceId { set; get; }

	public ShowMeEarnResources() {
	}

	public void Init(ResourcesType resourceId)
	{
		ResourceId = resourceId;
	}
	
	public bool CanShowMe()
	{
		return ResourceId == ResourcesType.Coins;
	}

	public void RunShowMe()
	{
		if (ResourceId == ResourcesType.Coins)
		{
			OnGoToMarket();
		}
		
	}
	public void Reset()
	{
		ResourceId = ResourcesType.None;
	}
	private static void OnGoToMarket()
	{
		UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ContractsDialogIdentifier, new ContractDialogProperties(){PreselectionTab = MarketMenuCategoryType.MainMarket}));
	}
}
}
