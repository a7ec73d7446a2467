/*
 * Drives a tabbed coop menu dialog. Properties arriving through PropertiesUpdated decide which
 * tabs are hidden or inactive and which content opens. Content that needs server data goes through
 * chained Check helpers. Each helper either invokes its follow-up action at once when cached data
 * is current, or sends a server action that carries the follow-up as its callback. The properties
 * stored in oldProperties are shared state: tab handlers change DetailViewCoopId and
 * PreselectedTab before UpdateTabs and the Show methods read them. Event subscriptions exist only
 * between DialogShow and DialogHide.
 */
using UnityEngine;

namespace PELSALIA.AoK {
    public class CoopMenuDialog : ADialogView<CoopMenuDialogProperties> {
        /// <summary>
        /// Filled by GetTabSetup and later read by UpdateTabs, so GetTabSetup has to run before any
        /// properties are applied.
        /// </summary>
        private TabSetupVO[] tabSetup;

        /// <summary>
        /// Positions shared by tabSetup, frame.Tabs and contents, so they must match the order of
        /// the base tab setup.
        /// </summary>
        private const int kTabIndexFound = 0;
        private const int kTabIndexEdit = 1;
        private const int kTabIndexMyCoop = 2;
        private const int kTabIndexOtherCoop = 3;
        private const int kTabIndexSearch = 4;
        private const int kTabIndexHelp = 5;
        private const int kTabIndexChat = 6;
        private const int kTabIndexProjects = 7;
        private const int kTabIndexNoticeBoard = 8;
        private const int kTabIndexVillage = 9;

        [SerializeField]
        private TMPro.TMP_Text loadingTextField;
        [SerializeField, LocalizedString]
        private string tabBlockedNoCoopTextId;
        [SerializeField]
        private string runningProjectIndicatorSpriteName;

        /// <summary>
        /// Starts at 0, which equals kTabIndexFound, so selecting the found tab before any Show
        /// method has set this field is ignored by OnTabSelected.
        /// </summary>
        private int currentTabIndex;
        /// <summary>
        /// Resolved once in DialogLoad and reused as the inactive text of every tab blocked without
        /// a coop.
        /// </summary>
        private string tabBlockedNoCoopText;

        protected override void DialogLoad() {
            LoadPreselectedTab = -1;
            tabBlockedNoCoopText = Core.Localization.Localize.Text(tabBlockedNoCoopTextId);
        }

        protected override void DialogUnload() {}

        protected override void DialogShow() {
            // Removed in DialogHide with the same handlers, so a hidden dialog reacts to neither
            // event.
            CoopService.MyCoopUpdated += OnMyCoopUpdated;
            CoopProjectsService.RunningProjectStatusChanged += RunningProjectChanged;
        }

        protected override void DialogHide() {
            CoopService.MyCoopUpdated -= OnMyCoopUpdated;
            CoopProjectsService.RunningProjectStatusChanged -= RunningProjectChanged;
        }

        protected override TabSetupVO[] GetTabSetup() {
            // The stored array is the one UpdateTabs changes later. The projects tab gets the
            // configured indicator sprite name, and UpdateTabs toggles its ShowIndicator.
            tabSetup = base.GetTabSetup();

            tabSetup[kTabIndexProjects].IndicatorSpriteName = runningProjectIndicatorSpriteName;

            return tabSetup;
        }

        protected override void PropertiesUpdated(CoopMenuDialogProperties newProperties) {
            // The incoming properties become the working copy that tab handlers change afterwards.
            oldProperties = newProperties;
            DisplayLoadingText(true);

            // Search is preselected, or the player has no coop and no coop was requested (id 0),
            // so search opens without a server request. With no coop and DetailViewCoopId 42, coop
            // 42 is loaded through CheckCoopInfo instead.
            if (oldProperties.PreselectedTab == CoopMenuDialogProperties.CoopMenuTab.Search || (!CoopService.PlayerHasCoop() && oldProperties.DetailViewCoopId == 0)) {
                UpdateTabs();
                ShowSearchContent();

            } else {
                // need to request coop info in order to show appropriate info content and tabs
                CheckCoopInfo(InitialCoopInfoReceived);
            }

            // Runs after either branch for members. These requests carry no follow-up action.
            if (CoopService.PlayerHasCoop()) {
                CoopInventoryInfoServerAction.Send(CoopService.MyCoopId, PlayerService.MyPlayerId);
                CoopImprovementInfoServerAction.Send(PlayerService.MyPlayerId,CoopService.MyCoopId);
                CoopBuffInfoServerAction.Send(CoopService.MyCoopId, PlayerService.MyPlayerId);
            }
        }

        /// <summary>
        /// Runs once coop info is current. Tabs are refreshed before the content is chosen.
        /// </summary>
        private void InitialCoopInfoReceived() {
            UpdateTabs();

            if (CoopService.PlayerHasCoop()) {
                // Buff info is requested again only for the player's own coop, where the id is 0
                // or below or equals the own coop id.
                if (oldProperties.DetailViewCoopId <= 0 || oldProperties.DetailViewCoopId == CoopService.MyCoopId) {
                    CoopBuffInfoServerAction.Send(CoopService.MyCoopId, PlayerService.MyPlayerId);
                }
            }

            switch (oldProperties.PreselectedTab) {
                case CoopMenuDialogProperties.CoopMenuTab.Help:
                    ShowHelpContent();
                    break;
                case CoopMenuDialogProperties.CoopMenuTab.Chat:
                    ShowChatContent();
                    break;
                case CoopMenuDialogProperties.CoopMenuTab.Projects:
                    ShowProjectsContent();
                    break;
                default://info or edit
                    // A positive id that is not the player's coop shows that coop's info.
                    if (oldProperties.DetailViewCoopId > 0 && oldProperties.DetailViewCoopId != PlayerService.MyPlayer.CoopId) {
                        ShowInfoContent();
                    } else {
                        if (oldProperties.DetailViewCoopId <= 0 || oldProperties.DetailViewCoopId == PlayerService.MyPlayer.CoopId) {
                            // For the own coop, Edit opens ShowEditContent, which picks edit or
                            // found content by membership. Anything else opens the own info.
                            if (oldProperties.PreselectedTab == CoopMenuDialogProperties.CoopMenuTab.Edit) {
                                ShowEditContent();
                            } else { 
                                ShowInfoContent();
                            }
                        } else {
                            ShowSearchContent();
                        }
                    }
                    break;
            }
        }

        private void UpdateTabs() {
            bool hasCoop = CoopService.PlayerHasCoop();
            long myCoopId = PlayerService.MyPlayer.CoopId;

            TabSetupVO tab1TabSetup = tabSetup[kTabIndexFound];
            // The found tab is hidden once the player is in a coop.
            tab1TabSetup.IsHidden = hasCoop;
            frame.Tabs.UpdateTab(tab1TabSetup);

            TabSetupVO tab2TabSetup = tabSetup[kTabIndexEdit];
            // The edit tab is visible only while Edit is preselected. Selecting it resets that
            // flag in OnTabSelected.
            tab2TabSetup.IsHidden = oldProperties.PreselectedTab != CoopMenuDialogProperties.CoopMenuTab.Edit;
            frame.Tabs.UpdateTab(tab2TabSetup);

            TabSetupVO tab3TabSetup = tabSetup[kTabIndexMyCoop];
            // The my-coop tab is hidden while editing or when the player has no coop.
            tab3TabSetup.IsHidden = (oldProperties.PreselectedTab == CoopMenuDialogProperties.CoopMenuTab.Edit || !hasCoop);
            frame.Tabs.UpdateTab(tab3TabSetup);

            TabSetupVO tab4TabSetup = tabSetup[kTabIndexOtherCoop];
            // The other-coop tab shows only for a nonzero detail id that is not the player's coop.
            tab4TabSetup.IsHidden = (oldProperties.DetailViewCoopId == 0 || oldProperties.DetailViewCoopId == myCoopId);
            frame.Tabs.UpdateTab(tab4TabSetup);

            TabSetupVO tab5TabSetup = tabSetup[kTabIndexSearch];
            // For positive ids this is the inverse of the other-coop rule. With own id 5 and
            // detail 7, other-coop shows and search hides. With detail 0, the reverse happens.
            tab5TabSetup.IsHidden = (oldProperties.DetailViewCoopId != myCoopId && oldProperties.DetailViewCoopId > 0);
            frame.Tabs.UpdateTab(tab5TabSetup);

            TabSetupVO tabHelpTabSetup = tabSetup[kTabIndexHelp];
            // Help, chat, projects, notice board and village stay listed but inactive without a
            // coop, each showing the localized blocked text.
            tabHelpTabSetup.IsInactive = !hasCoop;
            tabHelpTabSetup.IsInactiveText = tabBlockedNoCoopText;
            frame.Tabs.UpdateTab(tabHelpTabSetup);

            TabSetupVO tabChatTabSetup = tabSetup[kTabIndexChat];
            tabChatTabSetup.IsInactive = !hasCoop;
            tabChatTabSetup.IsInactiveText = tabBlockedNoCoopText;
            // Chat is removed entirely while ChatUnderMaintenance is set.
            tabChatTabSetup.IsHidden = Configurations.GameRuntimeConfiguration.ChatUnderMaintenance;
            frame.Tabs.UpdateTab(tabChatTabSetup);

            TabSetupVO projectsTabSetup = tabSetup[kTabIndexProjects];
            projectsTabSetup.IsInactive = !hasCoop;
            projectsTabSetup.IsInactiveText = tabBlockedNoCoopText;
            // RunningProjectChanged reruns UpdateTabs so that this indicator follows
            // HasRunningProject.
            projectsTabSetup.ShowIndicator = CoopProjectsService.HasRunningProject;
            frame.Tabs.UpdateTab(projectsTabSetup);

            TabSetupVO noticeBoardTabSetup = tabSetup[kTabIndexNoticeBoard];
            noticeBoardTabSetup.IsInactive = !hasCoop;
            noticeBoardTabSetup.IsInactiveText = tabBlockedNoCoopText;
            frame.Tabs.UpdateTab(noticeBoardTabSetup);

            TabSetupVO villageTabSetup = tabSetup[kTabIndexVillage];
            villageTabSetup.IsInactive = !hasCoop;
            villageTabSetup.IsInactiveText = tabBlockedNoCoopText;
            // The village tab is hidden when the restriction level equals 9999.
            villageTabSetup.IsHidden = FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.CoopVillage) == 9999;
            frame.Tabs.UpdateTab(villageTabSetup);
        }

        protected override void OnTabSelected(int tabIndex) {
            // Clicking the tab that is already shown does nothing.
            if (currentTabIndex == tabIndex) {
                return;
            }

            switch (tabIndex) {
                case kTabIndexFound: //found coop
                    // ShowEditContent decides by membership whether edit or found content appears.
                    ShowEditContent();
                    break;
                case kTabIndexEdit: //edit my coop
                    // Clearing PreselectedTab hides the edit tab and restores the my-coop tab
                    // before the own info loads.
                    oldProperties.PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.None;
                    UpdateTabs();
                    ShowInfoContent();
                    break;
                case kTabIndexMyCoop: //my coop
                    // With the id cleared, CheckCoopInfo and OnMemberInfoReceived target the
                    // player's own coop.
                    oldProperties.DetailViewCoopId = 0;
                    ShowInfoContent();
                    break;
                case kTabIndexOtherCoop: //another coop than your own
                    // Clearing the id hides the other-coop tab on UpdateTabs, and search is shown
                    // instead.
                    oldProperties.DetailViewCoopId = 0;
                    UpdateTabs();
                    ShowSearchContent();
                    break;
                case kTabIndexSearch: //search coop
                    ShowSearchContent();
                    break;
                case kTabIndexHelp: //help
                    ShowHelpContent();
                    break;
                case kTabIndexChat: //chat
                    ShowChatContent();
                    break;
                case kTabIndexProjects:
                    ShowProjectsContent();
                    break;
                case kTabIndexNoticeBoard:
                    ShowInternalNoticeContent();
                    break;
                case kTabIndexVillage:
                    ShowVillageContent();
                    break;
                default:
                    break;
            }
        }

        private void ShowInternalNoticeContent()
        {
            currentTabIndex = kTabIndexNoticeBoard;
            frame.Tabs.SwitchToTab(kTabIndexNoticeBoard);
            // Shown with no server request, and the loading text is left as it is.
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexNoticeBoard].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(oldProperties);
        }

        private void ShowVillageContent()
        {
            currentTabIndex = kTabIndexVillage;
            frame.Tabs.SwitchToTab(kTabIndexVillage);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexVillage].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(oldProperties);
            // The village content is displayed at once, then displayed again with properties after
            // the coop and member checks finish.
            CheckCoopInfo(VillageContentAskForMemberList);
        }

        private void ShowEditContent() {
            // Membership picks between the edit and found tabs, so both tabs can use this one
            // method.
            if (CoopService.PlayerHasCoop()) {
                currentTabIndex = kTabIndexEdit;
                frame.Tabs.SwitchToTab(kTabIndexEdit);
                contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexEdit].ContentPrefabName, "Default"));
                contentWidget.UpdateProperties(oldProperties);
            } else {
                currentTabIndex = kTabIndexFound;
                frame.Tabs.SwitchToTab(kTabIndexFound);
                contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexFound].ContentPrefabName, "Default"));
                contentWidget.UpdateProperties(oldProperties);
            }
            DisplayLoadingText(false);
        }

        private void ShowSearchContent() {
            currentTabIndex = kTabIndexSearch;
            frame.Tabs.SwitchToTab(kTabIndexSearch);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexSearch].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(oldProperties);
            DisplayLoadingText(false);
        }

        private void ShowHelpContent() {
            currentTabIndex = kTabIndexHelp;
            frame.Tabs.SwitchToTab(kTabIndexHelp);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexHelp].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(oldProperties);
            DisplayLoadingText(false);
        }

        /// <summary>
        /// The current content is hidden and the tab switched at once. currentTabIndex is set only
        /// in OnMemberInfoReceived, after the coop info and member list are both current.
        /// </summary>
        private void ShowInfoContent() {
            DisplayLoadingText(true);
            contentWidget.HideCurrentContent();
            // A positive id other than the own coop selects the other-coop tab; otherwise the
            // my-coop tab is selected.
            frame.Tabs.SwitchToTab(oldProperties.DetailViewCoopId > 0 && oldProperties.DetailViewCoopId != CoopService.MyCoopId ? kTabIndexOtherCoop : kTabIndexMyCoop);
            CheckCoopInfo(AskForMemeberList);
        }

        private void AskForMemeberList() {
            CheckCoopMemberInfo(OnMemberInfoReceived);
        }

        private void VillageContentAskForMemberList()
        {
            CheckCoopMemberInfo(OnMemberInfoReceivedForVillage);
        }

        private void OnMemberInfoReceived() {
            DisplayLoadingText(false);
            if (oldProperties.DetailViewCoopId > 0 && oldProperties.DetailViewCoopId != CoopService.MyCoopId) {
                currentTabIndex = kTabIndexOtherCoop;
                contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexOtherCoop].ContentPrefabName, "Default"));
                contentWidget.UpdateProperties(oldProperties);
            } else {
                currentTabIndex = kTabIndexMyCoop;
                contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexMyCoop].ContentPrefabName, "Default"));
                contentWidget.UpdateProperties(oldProperties);
            }
        }

        private void OnMemberInfoReceivedForVillage()
        {
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexVillage].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(oldProperties);
        }

        private void ShowChatContent() {
            currentTabIndex = kTabIndexChat;
            frame.Tabs.SwitchToTab(kTabIndexChat);
            // Chat content is displayed without passing properties.
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexChat].ContentPrefabName, "Default"));
            DisplayLoadingText(false);
        }

        /// <summary>
        /// The chain runs coop info, then project types, then member info, then optional project
        /// info, and finally the content.
        /// </summary>
        private void ShowProjectsContent() {
            currentTabIndex = kTabIndexProjects;
            frame.Tabs.SwitchToTab(kTabIndexProjects);
            contentWidget.HideCurrentContent();
            CheckCoopInfo(AskForProjectTypes);
        }

        private void AskForProjectTypes() {
            CheckCoopProjectTypes(OnProjectTypesReceived);
        }

        private void OnProjectTypesReceived() {
            CheckCoopMemberInfo(OnCoopRoleCleared);
        }

        private void OnCoopRoleCleared() {
            // Project info is requested only for a running project whose contribution is not
            // current; otherwise the chain continues directly.
            if (CoopProjectsService.HasRunningProject && !CoopProjectsService.ContributionUpToDate) {
                CoopProjectInfoServerAction.Send(CoopProjectsService.RunningProjectDataId, OnProjectInfoSuccess);

            } else {
                OnProjectInfoSuccess();
            }
        }

        private void OnProjectInfoSuccess() {
            // Ends the projects chain: the loading text hides and the content appears.
            DisplayLoadingText(false);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[kTabIndexProjects].ContentPrefabName, "Default"));
        }

        private void OnMyCoopUpdated(CoopData coopData) {
            // Null means the player no longer has a coop, so search opens and tabs refresh.
            // Otherwise content refreshes only while the my-coop tab is current.
            if (null == coopData) {
                ShowSearchContent();
                UpdateTabs();
            } else if (currentTabIndex == kTabIndexMyCoop) {
                contentWidget.UpdateProperties(oldProperties);
            }
        }

        private void RunningProjectChanged(CoopProjectData coopProjectData) {
            UpdateTabs();
        }

        private void CheckCoopInfo(System.Action followAction) {
            // A positive detail id wins; otherwise the player's own coop is used.
            long wantedCoopId = (oldProperties.DetailViewCoopId > 0 ? oldProperties.DetailViewCoopId : PlayerService.MyPlayer.CoopId);
            CoopData coopData = CoopService.GetCoop(wantedCoopId);

            // Fetches when nothing is cached, or when the own coop's info is stale. Cached data
            // for other coops is reused as it is.
            if ( (null == coopData) || (wantedCoopId == CoopService.MyCoopId && !CoopService.CoopInfoUpToDate) ) {
                CoopInfoServerAction.Send(oldProperties.DetailViewCoopId > 0 ? oldProperties.DetailViewCoopId : PlayerService.MyPlayer.CoopId, followAction);

            } else {
                followAction.Invoke();
            }
        }

        private void CheckCoopMemberInfo(System.Action followAction) {
            long wantedCoopId = (oldProperties.DetailViewCoopId > 0 ? oldProperties.DetailViewCoopId : PlayerService.MyPlayer.CoopId);

            // The member-list cache counts only for the own coop, so any other coop always
            // triggers a request.
            if (CoopService.MemberListUpToDate && wantedCoopId == CoopService.MyCoopId) {
                followAction.Invoke();
            } else {
                CoopMemberInfoServerAction.Send(wantedCoopId, followAction);
            }
        }

        /// <summary>
        /// Static because it reads only service state, not dialog fields.
        /// </summary>
        private static void CheckCoopProjectTypes(System.Action followAction) {
            if (CoopProjectsService.ProjectTypesUpToDate) {
                followAction.Invoke();
            } else {
                CoopProjectTypeInfoServerAction.Send(followAction);
            }
        }

        private void DisplayLoadingText(bool shouldDisplay) {
            loadingTextField.Enable(shouldDisplay);
        }
    }
}
