/*
 * Builds the nursery dialog's tabs from balancing data: one tab per recipe category, followed by
 * one upgrade tab. Selecting a category tab shows the recipe content with that category id, while
 * the upgrade tab shows the upgrade content with fixed properties.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;

namespace PELSALIA.AoK
{
	public class NurseryDialog : ADialogView<NurseryDialogProperties>
	{
		private uiElementType balancingData;
		private TabSetupVO[] tabSetup;

		/// <summary>
		/// Id of the trailing upgrade tab; category ids must differ from it, or a category tab
		/// would open the upgrade content.
		/// </summary>
		private const int kUniqueIdUpgradeTab = 1000;

		private readonly UpgradeOutskirtBuildingDialogProperties upgradeProperties = new UpgradeOutskirtBuildingDialogProperties
		{
			OutskirtType = OutskirtsType.Nursery,
			CloseOnUpgradeScreenIdentifier = ScreenIdentifierType.NurseryDialogIdentifier
		};

		protected override void DialogLoad()
		{
			base.DialogLoad();
			balancingData = BalancingDataService.GetBalancingData<uiElementType>(7);
		}

		protected override TabSetupVO[] GetTabSetup()
		{
			// Example: three categories give four tabs, with the upgrade tab at index 3.
			tabSetup = new TabSetupVO[balancingData.category.Length + 1];

			for (int i = 0; i < balancingData.category.Length; i++)
			{
				categoryType category = balancingData.category[i];
				tabSetup[i] = new TabSetupVO
				{
					IconName = category.icon,
					UniqueId = category.id,
					Index = i,
					TitleText = Localize.Text(category.locaKey),
				};
			}

			tabSetup[tabSetup.Length - 1] = new TabSetupVO
			{
				IconName = contents[1].TitleIconName,
				UniqueId = kUniqueIdUpgradeTab,
				Index = tabSetup.Length - 1,
				TitleText = Localize.Text(contents[1].TitleText)
			};

			return tabSetup;
		}

		protected override void OnTabSelected(int tabId)
		{
			if (tabId == kUniqueIdUpgradeTab)
			{
				contentWidget.DisplayContent(new ScreenIdentifier(contents[1].ContentPrefabName, "Default"));
				contentWidget.UpdateProperties(upgradeProperties);
			}
			else
			{
				contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName, "Default"));
				contentWidget.UpdateProperties(new NurseryDialogProperties {PreselectedCategory = tabId});
			}
		}

		protected override void PropertiesUpdated(NurseryDialogProperties newProperties)
		{
			// Reads tabSetup as built by GetTabSetup; a PreselectedCategory of -1 starts on the
			// first category tab.
			int startTab = tabSetup[0].UniqueId;

			if (newProperties.PreselectedCategory != -1)
			{
				startTab = newProperties.PreselectedCategory;
			}

			// When the switch succeeds, the content is loaded explicitly; otherwise the content
			// already shown is displayed again.
			if (frame.Tabs.SwitchToTab(startTab))
			{
				OnTabSelected(startTab);
			}
			else
			{
				contentWidget.ShowCurrentContent();
			}
		}
	}
}
