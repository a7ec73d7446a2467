/*
 * Tabbed dialog whose visible tabs and content depend on whether the Watchtower feature is
 * restricted. While it is restricted, only the first tab shows and the teaser tab is forced;
 * otherwise the first tab is hidden and the rest are shown. GetTabSetup caches the tab setup,
 * PropertiesUpdated refreshes visibility and preselects a tab, and OnTabSelected pushes
 * tab-specific properties to the content widget. The info button opens a text-only confirmation
 * dialog for the current tab. The content's visit button enters the exploration map and closes
 * this dialog.
 */
namespace PELSALIA.AoK
{
    using JetBrains.Annotations;
    using PELSALIA.AoK.Generated;
    using PELSALIA.AoK.Generated.Balancing;

    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;

    public class WatchtowerDialog : ADialogView<WatchtowerDialogProperties>
    {
        /// <summary>
        /// A template whose title, body and unlock texts are localization ids;
        /// GetTeaserDialogProperties builds a copy with those texts localized.
        /// </summary>
        [SerializeField] private GenericTeaserDialogProperties TeaserProperties;
        [SerializeField] [NotNull] private Button InfoButton;


        [Header("Localization Strings")]
        [SerializeField] [LocalizedString] private string TeaserInfoTitleId;
        [SerializeField] [LocalizedString] private string TeaserInfoDescriptionId;

        [SerializeField] [LocalizedString] private string WatchtowerInfoTitleId;
        [SerializeField] [LocalizedString] private string WatchtowerInfoDescriptionId;

        [SerializeField] [LocalizedString] private string UpgradeInfoTitleId;
        [SerializeField] [LocalizedString] private string UpgradeInfoDescriptionId;

        /// <summary>
        /// Cached by GetTabSetup and read by UpdateTabVisibility, so it must be set before
        /// PropertiesUpdated runs.
        /// </summary>
        private TabSetupVO[] TabSetup;


        /// <summary>
        /// The listener is added on show and removed on hide, so paired show/hide cycles never
        /// stack duplicate click handlers.
        /// </summary>
        protected override void DialogShow()
        {
            SubscribeEvents();
        }

        protected override void DialogHide()
        {
            UnsubscribeEvents();
        }

        private void SubscribeEvents()
        {
            InfoButton.onClick.AddListener(OnInfoButtonClicked);
        }

        private void UnsubscribeEvents()
        {
            InfoButton.onClick.RemoveListener(OnInfoButtonClicked);
        }

        protected override void PropertiesUpdated(WatchtowerDialogProperties newProperties)
        {
            UpdateTabVisibility();
            PreselectTab(newProperties.PreselectedTab, newProperties);
        }

        private GenericTeaserDialogProperties GetTeaserDialogProperties()
        {
            // A level of 9999 keeps the coming-soon text. Any other level is passed as a localized
            // number argument into the template's unlock text.
            int level = FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.Watchtower);
            string unlockText = Core.Localization.Localize.Text("floatingText_comingSoon");

            if (level != 9999)
            {
                unlockText = Core.Localization.Localize.Text(TeaserProperties.UnlockText, 
                    Core.Localization.Localize.Number(level));
            }

            return new GenericTeaserDialogProperties(TeaserProperties)
            {
                TitleText = Core.Localization.Localize.Text(TeaserProperties.TitleText),
                BodyText = Core.Localization.Localize.Text(TeaserProperties.BodyText),
                UnlockText = unlockText
            };
        }

        /// <summary>
        /// The outskirt type is Watchtower, and the screen identifier given for closing on upgrade
        /// is this dialog's own.
        /// </summary>
        private static UpgradeOutskirtBuildingDialogProperties GetUpgradeDialogProperties()
        {
            return new UpgradeOutskirtBuildingDialogProperties
            {
                OutskirtType = OutskirtsType.Watchtower,
                CloseOnUpgradeScreenIdentifier = ScreenIdentifierType.WatchtowerDialogIdentifier,
            };
        }

        private void UpdateTabVisibility()
        {
            bool hasRestriction = FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Watchtower);

            for (int i = 0; i < TabSetup.Length; i++)
            {
                var setup = TabSetup[i];
                // When restricted, every tab except index 0 is hidden; when not, only index 0 is
                // hidden. With three tabs, a restricted feature shows [0] and an open feature
                // shows [1, 2].
                setup.IsHidden = hasRestriction ? (i != 0) : (i == 0);
                frame.Tabs.UpdateTab(setup);
            }
        }
        
        private void PreselectTab(WatchtowerDialogTabType tab, IUIProperties properties)
        {
            // The restriction overrides both the requested tab and the properties, so a locked
            // feature always opens on the teaser with freshly built teaser properties.
            if(FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Watchtower))
            {
                tab = WatchtowerDialogTabType.Teaser;
                properties = GetTeaserDialogProperties();
            }
            
            // When SwitchToTab returns false, the widget re-shows its current content; otherwise
            // it loads the tab's content prefab under the "Default" id. Properties are pushed
            // afterwards in both cases, so they reach whichever content is on screen.
            if (!frame.Tabs.SwitchToTab((int)tab))
            {
                contentWidget.ShowCurrentContent();
            }
            else
            {
                contentWidget.DisplayContent(new ScreenIdentifier(contents[(int)tab].ContentPrefabName, "Default"));
            }
            contentWidget.UpdateProperties(properties);
        }

        private void OnInfoButtonClicked()
        {
            // Each tab has its own localized title and description pair; a tab value outside these
            // three cases opens nothing.
            switch ((WatchtowerDialogTabType)frame.Tabs.CurrentTab)
            {
                case WatchtowerDialogTabType.Teaser:
                    OpenInfoDialog(Core.Localization.Localize.Text(TeaserInfoTitleId), Core.Localization.Localize.Text(TeaserInfoDescriptionId));
                    break;

                case WatchtowerDialogTabType.Watchtower:
                    OpenInfoDialog(Core.Localization.Localize.Text(WatchtowerInfoTitleId), Core.Localization.Localize.Text(WatchtowerInfoDescriptionId));
                    break;

                case WatchtowerDialogTabType.Upgrade:
                    OpenInfoDialog(Core.Localization.Localize.Text(UpgradeInfoTitleId), Core.Localization.Localize.Text(UpgradeInfoDescriptionId));
                    break;
            }
        }

        private static void OpenInfoDialog(string title, string description)
        {
            // Opened without a confirm button, with left-aligned body text, at foreground
            // priority.
            var dialogProperties = new ConfirmationDialogProperties
            {
                HeaderText = title,
                BodyText = description,
                BodyTextAlignment = TextAlignmentOptions.Left,
                IsConfirmButtonVisible = false
            };

            var openDialogVo = new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, dialogProperties, DialogPriority.Foreground);

            UIService.OpenDialog(openDialogVo);
        }

        protected override void OnTabSelected(int tabIndex)
        {
            // Base handling runs first. The teaser and upgrade tabs then get properties built on
            // the spot, and every other tab gets the inherited oldProperties.
            base.OnTabSelected(tabIndex);

            switch ((WatchtowerDialogTabType)tabIndex)
            {
                case WatchtowerDialogTabType.Teaser:
                    contentWidget.UpdateProperties(GetTeaserDialogProperties());
                    break;
                
                case WatchtowerDialogTabType.Upgrade:
                    contentWidget.UpdateProperties(GetUpgradeDialogProperties());
                    break;
                
                default:
                    contentWidget.UpdateProperties(oldProperties);
                    break;
            }
        }
        
        protected override TabSetupVO[] GetTabSetup()
        {
            // Visibility is applied before the setup is returned, so the tabs start with the
            // restriction already reflected.
            TabSetup = base.GetTabSetup();

            UpdateTabVisibility();
            return TabSetup;
        }
    }

    /// <summary>
    /// Content whose only behavior is the visit button; Load, Unload and PropertiesUpdated do
    /// nothing.
    /// </summary>
    public class WatchtowerDialogContent : ADialogContent<WatchtowerDialogProperties>
    {
        [SerializeField] [NotNull] private Button VisitButton = null;

        private readonly ScreenIdentifier MainDialogScreenIdentifier = ScreenIdentifierType.WatchtowerDialogIdentifier;

        public override void Load()
        {
        }

        public override void Unload()
        {
        }

        protected override void PropertiesUpdated(WatchtowerDialogProperties newProperties)
        {
        }

        public override void Show()
        {
            SubscribeEvents();
        }

        public override void Hide()
        {
            UnsubscribeEvents();
        }
        
        private void SubscribeEvents()
        {
            VisitButton.onClick.AddListener(OnVisitButtonClicked);
        }

        private void UnsubscribeEvents()
        {
            VisitButton.onClick.RemoveListener(OnVisitButtonClicked);
        }

        /// <summary>
        /// After entering the map, this closes the whole Watchtower dialog through its screen
        /// identifier, not just this content.
        /// </summary>
        private void OnVisitButtonClicked()
        {
            ExplorationMapService.EnterMap();
            UIService.CloseDialog(MainDialogScreenIdentifier);
        }
    }

    /// <summary>
    /// Carries only the tab to open; PropertiesUpdated ignores it while the feature is restricted.
    /// </summary>
    public class WatchtowerDialogProperties : IUIProperties
    {
        public WatchtowerDialogTabType PreselectedTab { get; set; }
    }
}
