/*
 * Drives the quest dialog: for the chosen tab it builds view entries from QuestService, either
 * main quests or the quests of the tab's events, pulls out one recommended quest as the
 * highlighted item, and shows the rest in a scroller. Built lists are cached per tab index in
 * overviewData and highlightedQuestData until a quest is added, quests are initialized, collecting
 * finds nothing selected, or the dialog is hidden. Selection is requested through
 * QuestService.SetSelectedQuest, and the detail panels change only in the QuestSelected and
 * QuestUpdated handlers, which show either the pending or the complete panel. Load must run before
 * PropertiesUpdated, since it creates the caches, and Show and Hide pair the QuestService
 * subscriptions.
 */
using Core.Localization;
using DG.Tweening;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ResourcesType = PELSALIA.AoK.Generated.Balancing.ResourcesType;

namespace PELSALIA.AoK
{
    public class QuestDialogContent : ADialogContent<QuestDialogProperties>
    {
        [Header("QuestDialog")]
        [SerializeField] private QuestOverViewScroller overviewScroller;
        [SerializeField] private QuestOverViewComponent highlightedQuestItem;
        [SerializeField] private Button highlightedQuestItemButton;
        [SerializeField] private PendingQuestComponent pendingDisplay;
        [SerializeField] private CompleteQuestComponent completeDisplay;
        [SerializeField] private GameObject noQuestsGameObject;
        [SerializeField] private GameObject[] questsGameObjectContainer;

        private const string finishHeaderTextId = "questFinished_title";

        /// <summary>
        /// Overview entries per tab index, cached so switching back to a tab reuses them; each list
        /// excludes that tab's highlighted quest.
        /// </summary>
        private Dictionary<int, List<QuestViewDataVO>> overviewData;
        /// <summary>
        /// Highlighted quest per tab index; the stored value is null for a tab whose quest source
        /// was empty.
        /// </summary>
        private Dictionary<int, QuestViewDataVO> highlightedQuestData;

        /// <summary>
        /// Applied once per generated list in PropertiesUpdated; later removals in OnCollectClicked
        /// don't re-sort.
        /// </summary>
        private readonly QuestStateComparer questStateComparer = new QuestStateComparer(SortOrderType.Descending);
        /// <summary>
        /// Category of the current tab from the QuestMenu balancing entry; its eventItem array
        /// decides whether the tab lists event or main quests, both in GenerateQuestData and in
        /// OnQuestAdded.
        /// </summary>
        private categoryType currentCategoryType;
        /// <summary>
        /// The same list object held in overviewData, so removals made through this field also
        /// change the cached list.
        /// </summary>
        private List<QuestViewDataVO> currentOverViewData;
        /// <summary>
        /// The active tab's highlighted entry; UpdateQuestSelection replaces it with a fresh object
        /// without writing it back to highlightedQuestData.
        /// </summary>
        private QuestViewDataVO CurrentHighlightedQuestData;

        /// <summary>
        /// Runs before the dialog is used: wires the scroller's icon click and the complete panel's
        /// collect button, and creates the per-tab caches that PropertiesUpdated reads.
        /// </summary>
        public override void Load()
        {
            overviewScroller.Init(OnQuestIconClicked);
            completeDisplay.CollectClicked += OnCollectClicked;
            overviewData = new Dictionary<int, List<QuestViewDataVO>>(1);
            highlightedQuestData = new Dictionary<int, QuestViewDataVO>(1);
        }

        /// <summary>
        /// Subscribes to QuestService for the visible period; each subscription has its counterpart
        /// in Hide, so a handler added here needs a matching removal there.
        /// </summary>
        public override void Show()
        {
            QuestService.QuestAdded += OnQuestAdded;
            QuestService.QuestUpdated += OnQuestUpdated;
            QuestService.QuestIntialized += OnQuestIntialized;
            QuestService.QuestSelected += OnQuestSelected;
            highlightedQuestItemButton.onClick.AddListener(OnHightlightQuestClicked);
            overviewScroller.Activate(true);
        }

        /// <summary>
        /// Clears the caches and current references, so the first PropertiesUpdated after showing
        /// again rebuilds the tab from QuestService.
        /// </summary>
        public override void Hide()
        {
            QuestService.QuestAdded -= OnQuestAdded;
            QuestService.QuestUpdated -= OnQuestUpdated;
            QuestService.QuestIntialized -= OnQuestIntialized;
            QuestService.QuestSelected -= OnQuestSelected;
            highlightedQuestItemButton.onClick.RemoveListener(OnHightlightQuestClicked);
            overviewScroller.Reset();
            overviewScroller.Activate(false);
            overviewData.Clear();
            highlightedQuestData.Clear();
            CurrentHighlightedQuestData = null;
            currentOverViewData = null;
        }

        /// <summary>
        /// Undoes only the collect subscription made in Load; the QuestService handlers are removed
        /// in Hide.
        /// </summary>
        public override void Unload()
        {
            completeDisplay.CollectClicked -= OnCollectClicked;
        }

        /// <summary>
        /// Takes the tab's list and highlight from the cache, or builds, sorts and caches them,
        /// then toggles the empty-state objects, fills the scroller and highlight button, and
        /// requests a selection. Example: TabIndex 1 seen for the first time is generated and
        /// stored under key 1; a later call with TabIndex 1 reads both values back.
        /// </summary>
        protected override void PropertiesUpdated(QuestDialogProperties newProperties)
        {
            uiElementType questsUi = BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.QuestMenu);
            // TabIndex indexes the category array directly, so it must be a valid index into
            // questsUi.category.
            currentCategoryType = questsUi.category[newProperties.TabIndex];
            currentOverViewData = null;
            CurrentHighlightedQuestData = null;

            if (!overviewData.TryGetValue(newProperties.TabIndex, out currentOverViewData))
            {
                GenerateQuestData(newProperties.TabIndex, out currentOverViewData, out CurrentHighlightedQuestData);
                currentOverViewData.Sort(questStateComparer);
                overviewData.Add(newProperties.TabIndex, currentOverViewData);
                highlightedQuestData.Add(newProperties.TabIndex, CurrentHighlightedQuestData);
            }
            else
            {
                highlightedQuestData.TryGetValue(newProperties.TabIndex, out CurrentHighlightedQuestData);
            }

            // The empty state is shown only when there is neither a list entry nor a highlight; a
            // tab with a single quest has an empty list but a highlight, so it still shows the
            // quest view.
            if (currentOverViewData == null || currentOverViewData.Count == 0)
            {
                if (CurrentHighlightedQuestData == null)
                {
                    if (noQuestsGameObject != null)
                    {
                        noQuestsGameObject.SetActive(true);
                    }
                    for (int i = 0; i < questsGameObjectContainer.Length; i++)
                    {
                        questsGameObjectContainer[i].SetActive(false);
                    }
                    return;
                }
            }

            if (noQuestsGameObject != null)
            {
                noQuestsGameObject.SetActive(false);
            }
            for (int i = 0; i < questsGameObjectContainer.Length; i++)
            {
                questsGameObjectContainer[i].SetActive(true);
            }

            overviewScroller.SetData(currentOverViewData, -1);

            if (CurrentHighlightedQuestData != null)
            {
                highlightedQuestItemButton.gameObject.SetActive(true);
                highlightedQuestItem.SetViewData(CurrentHighlightedQuestData);
            }
            else
            {
                highlightedQuestItemButton.gameObject.SetActive(false);
            }

            // A preselected quest wins over the automatic choice; if it is neither the highlight
            // nor in the list, AutoSelectQuest runs instead. Without a preselection the list is
            // also scrolled to its top.
            if (newProperties.PreselectedQuest != QuestsType.None)
            {
                int preselectedQuestId = (int)newProperties.PreselectedQuest;
                if (CurrentHighlightedQuestData != null && CurrentHighlightedQuestData.QuestId == preselectedQuestId)
                {
                    QuestService.SetSelectedQuest(CurrentHighlightedQuestData.QuestData, true);
                    return;
                }
                if (currentOverViewData != null)
                {
                    bool found = false;
                    for (int i = 0; i < currentOverViewData.Count; i++)
                    {
                        QuestViewDataVO entry = currentOverViewData[i];
                        if (entry.QuestId == preselectedQuestId)
                        {
                            found = true;
                            QuestService.SetSelectedQuest(entry.QuestData, true);
                            break;
                        }
                    }
                    if (!found)
                    {
                        AutoSelectQuest();
                    }
                }
            }
            else
            {
                AutoSelectQuest();
                overviewScroller.JumpToIndex(0);
            }
        }

        /// <summary>
        /// Collects the raw quests for the tab, turns each into a view entry, and picks the
        /// recommended one with CheckPriority; that quest is removed from the list and returned as
        /// the highlight. Example with (priority, xp) of (2, 50), (5, 10), (5, 30): index goes 0,
        /// then 1 for the higher priority, then 2 for the larger xp at equal priority, so the third
        /// quest is highlighted and the list keeps the first two.
        /// </summary>
        private void GenerateQuestData(int tabIndex, out List<QuestViewDataVO> resultOverview, out QuestViewDataVO resultHighlightedQuest)
        {
            resultOverview = new List<QuestViewDataVO>();
            resultHighlightedQuest = null;
            List<QuestData> allQuestData = new List<QuestData>();
            // Tabs other than the Quests tab whose category has event items list the quests of
            // every event; any other case, including an event tab without event items, lists the
            // main quests.
            if (tabIndex != (int)QuestDialogTabType.Quests && currentCategoryType.eventItem != null && currentCategoryType.eventItem.Length > 0)
            {
                foreach (eventItemType eventItemType in currentCategoryType.eventItem)
                {
                    List<QuestData> eventQuestData = QuestService.GetAllQuests(eventItemType.eventId);
                    if (eventQuestData != null && eventQuestData.Count > 0)
                    {
                        allQuestData.AddRange(eventQuestData);
                    }
                }
            }
            else
            {
                IEnumerable<QuestData> mainQuestData = QuestService.GetAllMainQuests();
                allQuestData.AddRange(mainQuestData);
            }
            // With no quests the list stays empty and the highlight null, which PropertiesUpdated
            // shows as the empty state.
            if (allQuestData.Count == 0)
            {
                return;
            }

            int prio = -1;
            int xp = -1;
            int index = 0;

            for (int i = 0; i < allQuestData.Count; i++)
            {
                QuestData current = allQuestData[i];
                CheckPriority(current.Type, i, ref prio, ref xp, ref index);

                resultOverview.Add(GetQuestViewDataVO(current));
            }

            // index stays 0 when no quest has a usable priority, so the first quest becomes the
            // highlight then. The highlight gets a new view entry rather than the one removed from
            // the list.
            resultOverview.RemoveAt(index);
            resultHighlightedQuest = GetQuestViewDataVO(allQuestData[index]);
        }

        /// <summary>
        /// Best-so-far check called once per list position: quests with ignoreReco or no priority
        /// are skipped; a higher priority replaces the best outright, and an equal priority
        /// replaces it when its specified xp is greater or equal, so among full ties the later
        /// quest wins. Callers start with prio and xp at -1 and index 0.
        /// </summary>
        static void CheckPriority(questType questType, int currentIndex, ref int prio, ref int xp, ref int index)
        {
            if (questType.ignoreReco || !questType.prioritySpecified)
            {
                return;
            }
            if (questType.priority == prio)
            {
                if (questType.xp.amountSpecified && questType.xp.amount == xp)
                {
                    index = currentIndex;
                    xp = questType.xp.amount;
                    prio = questType.priority;
                }
                else if (questType.xp.amountSpecified && questType.xp.amount > xp)
                {
                    index = currentIndex;
                    xp = questType.xp.amount;
                    prio = questType.priority;
                }
            }
            else if (questType.priority > prio)
            {
                // On a higher priority the xp is taken even when amountSpecified is false, and it
                // becomes the value the next equal-priority quest must reach.
                index = currentIndex;
                xp = questType.xp.amount;
                prio = questType.priority;
            }
        }

        /// <summary>
        /// Complete quests get the collect panel; every other state gets the pending panel with
        /// tasks and end time.
        /// </summary>
        private void ShowQuestInfo(QuestData data)
        {
            if (data.State == QuestStateType.Complete)
            {
                ShowCompleteQuest(data);
            }
            else
            {
                ShowPendigQuest(data);
            }
        }

        private void ShowPendigQuest(QuestData data)
        {
            // Hiding the other panel first keeps at most one detail panel visible;
            // ShowCompleteQuest does the mirror.
            completeDisplay.gameObject.SetActive(false);
            IAdvisorTeachingVO advisor = GetAdvisorVOForQuest(data);
            IList<IRewardVO> rewardVOs = GetRewardsForQuest(data);
            pendingDisplay.Setup(advisor, rewardVOs, data.Tasks, data.EndTimestamp);
            pendingDisplay.gameObject.SetActive(true);
        }

        private void ShowCompleteQuest(QuestData data)
        {
            pendingDisplay.gameObject.SetActive(false);
            IAdvisorTeachingVO advisor = GetAdvisorVOForQuest(data);
            IList<IRewardVO> rewardVOs = GetRewardsForQuest(data);
            completeDisplay.Setup(advisor, rewardVOs);
            completeDisplay.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each call makes a new, unselected entry; callers compare entries by QuestId or
        /// IsSameDataSet, not by reference.
        /// </summary>
        private static QuestViewDataVO GetQuestViewDataVO(QuestData data)
        {
            return new QuestViewDataVO(data)
            {
                LeftSpriteName = data.Type.buttonIconLeft,
                RightSpriteName = data.Type.buttonIconRight,
                Selected = false
            };
        }

        /// <summary>
        /// The npc field holds comma-separated character ids: the first is used while the quest is
        /// pending, the second once it is complete. Example: "12,34" gives 12 pending and 34
        /// complete; "12" gives 12 in both cases, since a complete quest with one id keeps the
        /// whole string.
        /// </summary>
        private IAdvisorTeachingVO GetAdvisorVOForQuest(QuestData data)
        {
            string npcID = data.Type.npc;
            string[] npcArray = npcID.Split(',');
            string titleLocaKey;
            string subTextLocaKey;
            if (data.State == QuestStateType.Complete)
            {
                titleLocaKey = finishHeaderTextId;
                subTextLocaKey = data.Type.locaKeyEnd;
                if (npcArray.Length > 1)
                {
                    npcID = npcArray[1];
                }
            }
            else
            {
                titleLocaKey = data.Type.locaKeyTitle;
                subTextLocaKey = data.Type.locaKeyIdle;
                npcID = npcArray[0];
            }

            // The chosen id must parse as an integer, since Convert.ToInt32 throws a
            // FormatException otherwise.
            characterType character = BalancingDataService.GetBalancingData<characterType>(Convert.ToInt32(npcID));
            // Episode quests append the localized value_proportional_value text, filled with the
            // episode number and episode count, after the title.
            string headerText = data.IsEpisodeQuest ? string.Format("{0} {1}", Localize.Text(titleLocaKey), Localize.Text("value_proportional_value", data.Type.episode, data.Type.numberOfEpisodes)) : Localize.Text(titleLocaKey);

            var vo = new AdvisorTechingVO
            {
                AdvisorPicName = character.profilePictureAsset,
                HeaderText = headerText,
                CharacterName = Localize.Text(character.locakey)
            };

            vo.ContentText = Localize.Text(subTextLocaKey);

            return vo;
        }

        /// <summary>
        /// The list starts with an XP entry when the xp amount is non-zero, followed by one entry
        /// per resource reward in balancing order. Example: xp 0 with two resource rewards yields
        /// two entries; xp 100 with the same rewards yields three.
        /// </summary>
        private static IList<IRewardVO> GetRewardsForQuest(QuestData data)
        {
            questRewardType[] rewards = data.Type.reward;
            var result = new List<IRewardVO>();
            if (data.Type.xp.amount != 0)
            {
                result.Add(new RewardVO()
                {
                    PicName = "XpIcn",
                    Description = Localize.Number(data.Type.xp.amount, 0),
                    TooltipText = Localize.Text(BalancingDataService.Constants.xpDescLocakey)
                });
            }

            for (int i = 0; i < rewards.Length; i++)
            {
                // resourceId is cast to the enum for the sprite name and back to int to read the
                // resource's balancing entry for the tooltip.
                ResourcesType resourceType = (ResourcesType)rewards[i].resourceId;
                result.Add(new RewardVO()
                {
                    PicName = resourceType.GetSpriteName(),
                    Description = Localize.Number(rewards[i].amount, 0),
                    TooltipText = Localize.Text(BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.resourceType>((int)resourceType).descLocakey)
                });
            }
            return result;
        }

        /// <summary>
        /// Fallback order: a completed quest, preferring the highlight; then the highlight; then
        /// the first list entry; otherwise null, which makes OnQuestSelected hide both detail
        /// panels. currentOverViewData must be set, as its Count is read.
        /// </summary>
        private void AutoSelectQuest()
        {
            if (SelectCompletedQuest())
            {
                return;
            }
            if (SelectHighlightedQuest())
            {
                return;
            }
            if (currentOverViewData.Count > 0)
            {
                QuestService.SetSelectedQuest(currentOverViewData[0].QuestData, true);
            }
            else
            {
                QuestService.SetSelectedQuest(null, true);
            }
        }

        /// <summary>
        /// The highlight is checked before the list, and the list is scanned in its sorted order,
        /// so the first complete entry found is selected.
        /// </summary>
        private bool SelectCompletedQuest()
        {
            if (CurrentHighlightedQuestData != null && CurrentHighlightedQuestData.State == QuestStateType.Complete)
            {
                QuestService.SetSelectedQuest(CurrentHighlightedQuestData.QuestData, true);
                return true;
            }
            foreach (QuestViewDataVO entry in currentOverViewData)
            {
                if (entry.State == QuestStateType.Complete)
                {
                    QuestService.SetSelectedQuest(entry.QuestData, true);
                    return true;
                }
            }
            return false;
        }

        private bool SelectHighlightedQuest()
        {
            if (CurrentHighlightedQuestData != null)
            {
                QuestService.SetSelectedQuest(CurrentHighlightedQuestData.QuestData, true);
                return true;
            }
            return false;
        }

        private void OnHightlightQuestClicked()
        {
            SelectHighlightedQuest();
        }

        /// <summary>
        /// Passes false where the automatic selections pass true; OnQuestSelected uses its flag as
        /// doFocus for scrolling the list.
        /// </summary>
        private static void OnQuestIconClicked(QuestViewDataVO quest)
        {
            QuestService.SetSelectedQuest(quest.QuestData, false);
        }

        /// <summary>
        /// Finishes the quest behind the collect button: the scroller's selected entry, or the
        /// highlight if no entry is selected; if neither exists the caches are dropped and the tab
        /// rebuilt. While visible, a collected highlight is replaced by the best remaining list
        /// entry or cleared when the list is empty, a collected list entry is removed, and
        /// AutoSelectQuest picks the next quest.
        /// </summary>
        private void OnCollectClicked()
        {
            completeDisplay.gameObject.SetActive(false);
            QuestViewDataVO selectedOverviewItem = overviewScroller.SelectedQuest;
            if (selectedOverviewItem == null)
            {
                if (CurrentHighlightedQuestData == null)
                {
                    overviewData.Clear();
                    highlightedQuestData.Clear();
                    PropertiesUpdated(oldProperties);
                    return;
                }
                else
                {
                    selectedOverviewItem = CurrentHighlightedQuestData;
                }
            }
            QuestService.FinishQuest(selectedOverviewItem.QuestId);
            if (IsVisible)
            {
                QuestViewDataVO highlightedItem;
                if (highlightedQuestData.TryGetValue(oldProperties.TabIndex, out highlightedItem))
                {
                    // Only a collected highlight needs a successor; the promoted entry is moved
                    // out of the list so it isn't shown twice.
                    if (highlightedItem.IsSameDataSet(selectedOverviewItem))
                    {
                        if (currentOverViewData.Count > 0)
                        {
                            int prio = -1;
                            int xp = -1;
                            int index = 0;
                            for (int i = 0; i < currentOverViewData.Count; i++)
                            {
                                QuestData entry = currentOverViewData[i].QuestData;
                                CheckPriority(entry.Type, i, ref prio, ref xp, ref index);
                            }
                            CurrentHighlightedQuestData = currentOverViewData[index];
                            currentOverViewData.RemoveAt(index);
                            highlightedQuestData[oldProperties.TabIndex] = CurrentHighlightedQuestData;
                            overviewScroller.SetData(currentOverViewData, -1);
                            highlightedQuestItem.SetViewData(CurrentHighlightedQuestData);
                        }
                        else
                        {
                            highlightedQuestData.Remove(oldProperties.TabIndex);
                            CurrentHighlightedQuestData = null;
                        }
                    }
                }
                // A collected list item is removed here, whether or not the tab has a
                // highlighted quest.
                for (int i = 0; i < currentOverViewData.Count; i++)
                {
                    if (currentOverViewData[i].IsSameDataSet(selectedOverviewItem))
                    {
                        currentOverViewData.RemoveAt(i);
                        overviewScroller.SetData(currentOverViewData, -1);
                        break;
                    }
                }

                AutoSelectQuest();
            }
        }

        /// <summary>
        /// The selected list entry also redraws the detail panel, the highlight redraws it only
        /// while selected, and any other list entry is just marked updated and redrawn in the
        /// scroller.
        /// </summary>
        private void OnQuestUpdated(QuestData data)
        {
            if (overviewScroller.SelectedQuest != null && overviewScroller.SelectedQuest.QuestId == data.Id)
            {
                overviewScroller.SelectedQuest.WasUpdated = true;
                overviewScroller.UpdateEntry(overviewScroller.SelectedQuest);
                overviewScroller.RefreshActiveCellViews();
                ShowQuestInfo(data);
            }
            else if (CurrentHighlightedQuestData != null && CurrentHighlightedQuestData.QuestId == data.Id)
            {
                CurrentHighlightedQuestData.WasUpdated = true;
                highlightedQuestItem.SetViewData(CurrentHighlightedQuestData);
                if (CurrentHighlightedQuestData.Selected)
                {
                    ShowQuestInfo(data);
                }
            }
            else
            {
                foreach (QuestViewDataVO entry in currentOverViewData)
                {
                    if (entry.QuestId == data.Id)
                    {
                        entry.WasUpdated = true;
                        overviewScroller.UpdateEntry(entry);
                        overviewScroller.RefreshActiveCellViews();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A quest that isn't complete and belongs to the other kind of tab is ignored: an event
        /// quest while the tab has no event items, or a main quest while it has some. Complete
        /// quests and matching ones clear every tab's cache and rebuild the current tab with the
        /// last properties.
        /// </summary>
        private void OnQuestAdded(QuestData questData)
        {
            if (questData.State != QuestStateType.Complete)
            {
                if (questData.IsEventQuest && (currentCategoryType.eventItem == null || currentCategoryType.eventItem.Length == 0) ||
                    !questData.IsEventQuest && currentCategoryType.eventItem != null && currentCategoryType.eventItem.Length > 0)
                {
                    return;
                }
            }
            overviewData.Clear();
            highlightedQuestData.Clear();
            PropertiesUpdated(oldProperties);
        }

        /// <summary>
        /// Drops every tab cache so the current tab is rebuilt from QuestService's quests.
        /// </summary>
        private void OnQuestIntialized()
        {
            overviewData.Clear();
            highlightedQuestData.Clear();
            PropertiesUpdated(oldProperties);
        }

        private void OnQuestSelected(QuestData quest, bool wasAutoSelected)
        {
            // A null quest means nothing is selected, so both detail panels are hidden.
            if (quest == null)
            {
                pendingDisplay.gameObject.SetActive(false);
                completeDisplay.gameObject.SetActive(false);
                return;
            }
            UpdateQuestSelection(quest, wasAutoSelected);
            ShowQuestInfo(quest);
        }

        /// <summary>
        /// Keeps list and highlight selection exclusive: a list entry is selected in the scroller,
        /// optionally jumped to, and the highlight's Selected flag cleared; selecting the highlight
        /// deselects the list, jumps to the top when focusing, and rebuilds the highlight entry
        /// with Selected set. CurrentHighlightedQuestData must be non-null here, as its QuestId is
        /// read first.
        /// </summary>
        private void UpdateQuestSelection(QuestData data, bool doFocus)
        {
            if (CurrentHighlightedQuestData.QuestId != data.Id)
            {
                for (int i = 0; i < currentOverViewData.Count; i++)
                {
                    QuestViewDataVO entry = currentOverViewData[i];
                    if (entry.QuestId == data.Id)
                    {
                        overviewScroller.SelectItem(entry);
                        if (doFocus)
                        {
                            overviewScroller.JumpToIndex(i);
                        }
                        break;
                    }
                }
                if (CurrentHighlightedQuestData.Selected)
                {
                    CurrentHighlightedQuestData.Selected = false;
                    CurrentHighlightedQuestData.WasUpdated = true;
                    highlightedQuestItem.SetViewData(CurrentHighlightedQuestData);
                    highlightedQuestItem.RefreshCellView();
                }
            }
            else
            {
                if (overviewScroller.SelectedQuest != null)
                {
                    overviewScroller.DeSelect();
                    if (doFocus && currentOverViewData.Count > 0)
                    {
                        overviewScroller.JumpToIndex(0);
                    }
                }
                if (CurrentHighlightedQuestData.QuestId == data.Id)
                {
                    // A new entry built from the incoming data carries the quest's current state
                    // into the highlight item.
                    CurrentHighlightedQuestData = GetQuestViewDataVO(data);
                    CurrentHighlightedQuestData.Selected = true;
                    CurrentHighlightedQuestData.WasUpdated = true;
                    highlightedQuestItem.SetViewData(CurrentHighlightedQuestData);
                    highlightedQuestItem.RefreshCellView();
                }
            }
        }
    }
}
