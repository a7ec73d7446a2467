/*
 * Runs the shop menu dialog. Its tabs come from a balancing entry, each tab picks the footer
 * resources and package content to show, and footer widgets show live resource counts. DialogLoad
 * subscribes to level changes and four resource-change events and attaches every footer widget to
 * OnAdditionalResourceClicked, and DialogUnload removes exactly those subscriptions. GetTabSetup
 * builds and keeps the tab array, which UpdateTournamentShopTab later edits when the player level
 * changes. Tab switches arrive through PropertiesUpdated or OnTabSelected; both set the footer and
 * content area and then push new properties into contentWidget.
 */
namespace PELSALIA.AoK {
using System;
using Core.Localization;
using Generated;
using Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopMenuDialog : ADialogView<ShopMenuDialogProperties>
{
    private uiElementType balancingData;
    [SerializeField] GameObject AddFarmDollarsObject;
    [SerializeField] GameObject AddGoldObject;
    [SerializeField] ShopMenuAditionalContentWidget[] aditionalContent;

    string tournamentBlockText;
    /// <summary>
    /// Kept from GetTabSetup so the tournament tab can be updated in place. It is null until then.
    /// </summary>
    TabSetupVO[] tabSetup;

    /// <summary>
    /// Position in tabSetup of the category with id 20, recorded in GetTabSetup.
    /// </summary>
    int tournamentPointShopTabIndex;

    protected override void DialogLoad()
    {
        // Tab categories come from uiElementType entry 9. GetTabSetup reads
        // balancingData.category, so it depends on this load.
        balancingData = BalancingDataService.GetBalancingData<uiElementType>(9);
        // The block message shows the lower of the two league unlock levels, so levels 12 and 8
        // give a text with 8. The tab is blocked only while both leagues are restricted.
        tournamentBlockText = Localize.Text("floatingText_levelCap", Mathf.Min(FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.PlayerLeague), FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.CoopLeague)));
        PlayerService.MyPlayerLevelChanged += OnMyLevelChanged;
        PlayerInventoryService.AddResourceChangeListener(ResourcesType.LoyaltyPoints, OnPlayerLoyalityPointsChanged);
        PlayerInventoryService.AddResourceChangeListener(ResourcesType.TournamentCoins, OnPlayerTournamentPointsChanged);
        PlayerInventoryService.AddResourceChangeListener(ResourcesType.Keys, OnChestKeysChanged);
        PlayerInventoryService.AddResourceChangeListener(ResourcesType.Snippets, OnSnippetsChanged);

        // Each widget gets OnAdditionalResourceClicked as its ButtonClicked subscriber, and
        // DialogUnload passes the same method group to remove it.
        foreach(var content in aditionalContent)
        {
            content.OnEnable(OnAdditionalResourceClicked);
        }
    }

    protected override void DialogUnload()
    {
        PlayerService.MyPlayerLevelChanged -= OnMyLevelChanged;
        PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.LoyaltyPoints, OnPlayerLoyalityPointsChanged);
        PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.TournamentCoins, OnPlayerTournamentPointsChanged);
        PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.Keys, OnChestKeysChanged);
        PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.Snippets, OnSnippetsChanged);

        foreach(var content in aditionalContent)
        {
            content.OnDisable(OnAdditionalResourceClicked);
        }
    }

    protected override void PropertiesUpdated(ShopMenuDialogProperties newProperties)
    {
        var newTabType = newProperties.Tab;
        // ChangeContent runs only when SwitchToTab reports true, but the properties below are
        // pushed either way.
        if (frame.Tabs.SwitchToTab((int)newTabType) == true)
        {
            ChangeContent(newTabType);
        }

        contentWidget.ShowCurrentContent();

        FarmPackagesContentProperties content;
        switch (newProperties.Tab)
        {
            case FarmManagementTabType.DollarPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.FarmDolars
                };
                break;
            case FarmManagementTabType.LoyaltyPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.LoyaltyPoints
                };
                break;
            case FarmManagementTabType.TournamentPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.TournamentCoins
                };
                break;
            case FarmManagementTabType.TreatShop:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.DogTreats
                };
                break;
            // Unlike OnTabSelected, MysteryChests and any unlisted tab get no package properties
            // here and go to the base implementation instead.
            case FarmManagementTabType.MysteryChests:
            default:
                content = null;
                break;
        }

        if (content != null)
        {
            content.uiDefinitions = UiDefinitionsType.ShopMenu;
            content.Tab = (int)newProperties.Tab;
            contentWidget.UpdateProperties(content);
        }
        else
        {
            base.PropertiesUpdated(newProperties);
        }
    }

    /// <summary>
    /// Recomputes the tournament tab's inactive flag with the same rule as GetTabSetup: it is
    /// blocked only while both PlayerLeague and CoopLeague are restricted. It returns early until
    /// GetTabSetup has built the array.
    /// </summary>
    void UpdateTournamentShopTab()
    {
        if (tabSetup == null)
        {
            return;
        }

        var tabElement = tabSetup[tournamentPointShopTabIndex];
        if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PlayerLeague) && FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.CoopLeague))
        {
            tabElement.IsInactive = true;
            tabElement.IsInactiveText = tournamentBlockText;
        }
        else
        {
            tabElement.IsInactive = false;
            tabElement.IsInactiveText = null;
        }
        frame.Tabs.UpdateTab(tabElement);
    }


    void OnMyLevelChanged(int newLevel)
    {
        UpdateTournamentShopTab();
    }

    private void OnPlayerLoyalityPointsChanged(long newValue)
    {
        ResourceUpdated(newValue, ResourcesType.LoyaltyPoints);
    }
    private void OnPlayerTournamentPointsChanged(long newValue)
    {
        ResourceUpdated(newValue, ResourcesType.TournamentCoins);
    }
    private void OnChestKeysChanged(long newValue)
    {
        ResourceUpdated(newValue, ResourcesType.Keys);
    }
    private void OnSnippetsChanged(long newValue)
    {
        ResourceUpdated(newValue, ResourcesType.Snippets);
    }

    /// <summary>
    /// Updates every footer widget whose Id equals the resource type's int value. Hidden widgets
    /// carry Id 0 from ChangeFooter.
    /// </summary>
    void ResourceUpdated(long newValue, ResourcesType type)
    {
        for(int i = 0; i < aditionalContent.Length; i++)
        {
            var content = aditionalContent[i];
            
            if (content.Id == (int)type)
            {
                content.SetText(Localize.Number(newValue));
            }
        }
    }

    /// <summary>
    /// Only id 23 is handled. It closes this dialog and opens the coop menu, preselecting the Help
    /// tab when the player already has a coop. Any other id does nothing.
    /// </summary>
    private void OnAdditionalResourceClicked(int id)
    {
        switch (id)
        {
            case 23:
                {
                    CoopMenuDialogProperties props = new CoopMenuDialogProperties();
                    if (CoopService.PlayerHasCoop())
                    {
                        props.PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Help;
                    }

                    CloseDialog();
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, props));
                }
                break;
        }
    }

    /// <summary>
    /// Picks the footer resources for a tab. The loyalty and tournament tabs show one count,
    /// MysteryChests shows keys and snippets, and every other tab shows none, which brings back the
    /// farm-dollar and gold objects. The content area then always shows the first entry of contents
    /// under the Default id.
    /// </summary>
    void ChangeContent(FarmManagementTabType tabType)
    {
        switch (tabType)
        {
            case FarmManagementTabType.LoyaltyPackages:
                ChangeFooter(ResourcesType.LoyaltyPoints);
                break;
            case FarmManagementTabType.TournamentPackages:
                ChangeFooter(ResourcesType.TournamentCoins);
                break;
            case FarmManagementTabType.MysteryChests:
                ChangeFooter(ResourcesType.Keys, ResourcesType.Snippets);
                break;
            default:
                ChangeFooter();
                break;
        }

        contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName, "Default"));
    }

    protected override void OnTabSelected(int tabId)
    {
        ChangeContent((FarmManagementTabType)tabId);

        contentWidget.ShowCurrentContent();

        FarmPackagesContentProperties content;
        // Every listed tab, including MysteryChests, maps to a packages type. Any other id falls
        // back to FarmManagementDialogProperties carrying the tab.
        switch ((FarmManagementTabType)tabId)
        {
            case FarmManagementTabType.DollarPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.FarmDolars
                };
                break;
            case FarmManagementTabType.LoyaltyPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.LoyaltyPoints
                };
                break;
            case FarmManagementTabType.TournamentPackages:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.TournamentCoins
                };
                break;
            case FarmManagementTabType.MysteryChests:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.MysteryChests
                };
                break;
            case FarmManagementTabType.TreatShop:
                content = new FarmPackagesContentProperties
                {
                    packagesType = FarmPackagesTabType.DogTreats
                };
                break;
            default:
                content = null;
                break;
        }

        if (content != null)
        {
            content.uiDefinitions = UiDefinitionsType.ShopMenu;
            content.Tab = tabId;
            contentWidget.UpdateProperties(content);
        }
        else
        {
            contentWidget.UpdateProperties(new FarmManagementDialogProperties()
            {
                Tab = (FarmManagementTabType)tabId,
            });
        }
    }

    protected override TabSetupVO[] GetTabSetup()
    {
        // One tab per balancing category in the same order, so a tab's Index equals its category
        // position.
        tabSetup = new TabSetupVO[balancingData.category.Length];
        for (int i = 0; i < balancingData.category.Length; i++)
        {
            var category = balancingData.category[i];
            tabSetup[i] = new TabSetupVO
            {
                IconName = category.icon,
                UniqueId = category.id,
                Index = i,
                TitleText = Localize.Text(category.locaKey),
            };
            if (category.id == 20)
            {
                tournamentPointShopTabIndex = i;
                if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PlayerLeague) && FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.CoopLeague))
                {
                    tabSetup[i].IsInactive = true;
                    tabSetup[i].IsInactiveText = tournamentBlockText;
                }
                else
                {
                    tabSetup[i].IsInactive = false;
                    tabSetup[i].IsInactiveText = null;
                }
            }

        }
        return tabSetup;
    }

    /// <summary>
    /// Widget i shows resource i. Widgets beyond the given resources are hidden with Id 0, and
    /// resources beyond the widget count are ignored. For example, Keys and Snippets fill widgets 0
    /// and 1, hide the rest, and hide the farm-dollar and gold objects. With no arguments every
    /// widget is hidden and both objects are shown.
    /// </summary>
    void ChangeFooter(params ResourcesType[] resources)
    {
        var isAdditional = resources.Length > 0;
        AddFarmDollarsObject.SetActive(!isAdditional);
        AddGoldObject.SetActive(!isAdditional);

        for(int i = 0; i < aditionalContent.Length; i++)
        {
            var content = aditionalContent[i];

            if (resources.Length > i)
            {
                content.SetActive(true);
                content.SetText(Localize.Number(PlayerInventoryService.GetValue(resources[i])));
                content.SetSprite(FarmAssetConfiguration.GetResourceNameFromId((int)resources[i]));
                // ResourceUpdated and OnAdditionalResourceClicked both match against this Id.
                content.Id = (int)resources[i];
                // Only the loyalty points slot keeps its button visible. The others show just the
                // count and icon.
                content.SetButtonActive(resources[i] == ResourcesType.LoyaltyPoints);
            }
            else
            {
                content.SetActive(false);
                content.Id = 0;
            }

        }
    }
}
}
