/*
 * Dialog view for farm management. It builds one tab per balancing category, hides event-bound
 * categories, and keeps the tab frame in step with the content's properties. When the properties
 * name a preselected resource, the tab is taken from the category that lists that resource and
 * written back into the properties before they are passed to the base class. Picking a tab sends
 * the content new properties that set only that tab.
 */
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;

namespace PELSALIA.AoK
{
    public sealed class FarmManagementDialog : ADialogView<FarmManagementDialogProperties>
    {
        uiElementType _balancingData;
        TabSetupVO[] _tabSetup;

        protected override void DialogLoad()
        {
            _balancingData = BalancingDataService.GetBalancingData<uiElementType>(1);
        }

        protected override void DialogShow()
        {
        }

        protected override void DialogHide()
        {
        }

        protected override void PropertiesUpdated(FarmManagementDialogProperties newProperties)
        {
            FarmManagementTabType tab;
            if ((int)newProperties.PreselectedResourceType != 0)
            {
                // A resource that appears in no category yields Current.
                tab = FindTabForResourceType(newProperties.PreselectedResourceType);
                newProperties.Tab = tab;
            }
            else
            {
                tab = newProperties.Tab;
            }
            
            frame.Tabs.SwitchToTab((int)tab);
            contentWidget.ShowCurrentContent();
            base.PropertiesUpdated(newProperties);
        }

        private FarmManagementTabType FindTabForResourceType(ResourcesType resource)
        {
            var id = (int)resource;
            foreach (var c in _balancingData.category)
            {
                foreach (var r in c.resourceItem)
                {
                    if (r.resourceId == id)
                    {
                        return (FarmManagementTabType)c.id;
                    }
                }
            }

            return FarmManagementTabType.Current;
        }

        /// <summary>
        /// Tab descriptors are built once from the categories and cached, but visibility is
        /// recomputed on every call. Each tab's UniqueId is the category id, which OnTabSelected
        /// casts back to a tab type.
        /// </summary>
        protected override TabSetupVO[] GetTabSetup()
        {
            if (_tabSetup == null)
            {
                _tabSetup = new TabSetupVO[_balancingData.category.Length];
                for (int i = 0; i < _balancingData.category.Length; i++)
                {
                    var category = _balancingData.category[i];
                    _tabSetup[i] = new TabSetupVO()
                    {
                        IconName = category.icon,
                        UniqueId = category.id,
                        Index = i,
                        TitleText = category.locaKey.Localize()
                    };
                }
            }

            UpdateTabVisibility();

            return _tabSetup;
        }

        private void UpdateTabVisibility()
        {
            for (int i = 0; i < _balancingData.category.Length; i++)
            {
                var category = _balancingData.category[i];
                // A category with a specified, nonzero eventId is hidden.
                _tabSetup[i].IsHidden = category.eventIdSpecified && category.eventId != 0;
                frame.Tabs.UpdateTab(_tabSetup[i]);
            }
        }

        protected override void OnTabSelected(int tabId)
        {
            var tab = (FarmManagementTabType) tabId;
            contentWidget.ShowCurrentContent();
            // Only Tab is set, so PreselectedResourceType is 0 and the content selects the first
            // good of the tab.
            contentWidget.UpdateProperties(new FarmManagementDialogProperties() {Tab = tab});
        }
    }
}
