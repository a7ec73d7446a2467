/*
 * Turns a QuestParam plus the quest's balancing entry into a QuestData whose task list holds one
 * concrete task per matched entry. Build looks up the balancing entry by quest id and hands it to
 * ConvertToTask. ConvertToTask walks the param's task entries and tries each balancing task
 * category in a fixed order, and the first Create method that returns a task wins. The Create
 * methods copy amounts, fill localized text, sprite, farm and skip cost, and return null when
 * given no balancing entry. Build then either refreshes an existing QuestData for the same quest
 * in place, carrying completion flags over, or creates a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    #region QuestBuilder
    /// <summary>
    /// Declares no fields, so each result depends only on the arguments and on the
    /// BalancingDataService and localization lookups made during the call.
    /// </summary>
    public static class QuestBuilder
    {
        /// <summary>
        /// When oldData is passed and has the same Id, that object is changed and returned, so
        /// anyone holding a reference to it sees the update. Otherwise a new QuestData is returned
        /// and oldData is left untouched, including when its Id differs.
        /// </summary>
        public static QuestData Build(QuestParam questParam, QuestData oldData = null)
        {
            // If this is null, ConvertToTask returns an empty list and the quest ends up with no
            // tasks.
            var balancingData = BalancingDataService.GetBalancingData<questType>(questParam.QuestId);
            // Converted before the branch because both the in-place update and the fresh object
            // need the new amounts. The list comes back sorted by task index.
            var taskList = ConvertToTask(questParam, balancingData);
            // Only a matching quest id reuses the old object. On that path Type, IsTimedQuest,
            // EndTimestamp and each old task's QuestId stay as they were, so an update does not
            // restart the end time.
            if (oldData != null && oldData.Id == questParam.QuestId)
            {
                oldData.State = questParam.State;                
                // Pairs tasks by position: task i of the fresh list is written into
                // oldData.Tasks[i]. The old list must therefore hold at least as many tasks as the
                // converted list, in the same ascending index order.
                for (int i = 0; i < taskList.Count; i++)
                {
                    var task = taskList[i];
                    var oldTask = oldData.Tasks[i];
                    // Example: old 4 of 5 with new 5 of 5 sets Active, and old 5 of 5 with new 6
                    // of 5 leaves the flag alone. A task that falls back below its target also
                    // keeps whatever flag it had.
                    if (task.CurrentAmount >= task.TargetAmount)
                    {
                        // A task that was incomplete before this update is set to Active once the
                        // current amount reaches the target. A task that was already complete keeps
                        // its state.
                        if (oldTask.CurrentAmount < oldTask.TargetAmount)
                            oldTask.UpdateIndicatorState = QuestUpdateIndicatorState.Active;
                    }
                    // Values are copied onto the existing task object instead of swapping in the
                    // new one, so the instances already in oldData.Tasks stay in place and keep
                    // their QuestId.
                    oldTask.CurrentAmount = task.CurrentAmount;
                    oldTask.TargetAmount = task.TargetAmount;
                    oldTask.SkipCost = task.SkipCost;
                }
                // The freshly built tasks are discarded here; only their amounts and skip costs
                // survive through the copies above.
                return oldData;
            }
            // For a timed quest the end time is absolute, on the same clock as
            // TimeUtil.RealTimeSinceStartup. For example, 120.5 plus a RemainingTime of 60 gives
            // 180.5. Untimed quests get 0.
            var newData = new QuestData
            {
                Id = questParam.QuestId,
                State = questParam.State,
                Type = balancingData,
                IsTimedQuest = questParam.HasRemainingTime,
                EndTimestamp = questParam.HasRemainingTime ?  TimeUtil.RealTimeSinceStartup + questParam.RemainingTime : 0f,
                Tasks = taskList
            };
            // New tasks get the quest id here because none of the Create methods set it.
            for (int i = 0; i < newData.Tasks.Count; i++)
            {
                var task = newData.Tasks[i];
                task.QuestId = newData.Id;
                // Unlike the update path, a new quest marks each already-complete task Active
                // straight away. For example, 3 of 3 becomes Active and 2 of 3 becomes Inactive.
                task.UpdateIndicatorState = task.CurrentAmount < task.TargetAmount ? QuestUpdateIndicatorState.Inactive : QuestUpdateIndicatorState.Active;
            }
            return newData;
        }

        /// <summary>
        /// Builds one task per QuestTaskParam whose Index resolves in one of the balancing task
        /// categories. Params with no match are dropped, so the result can be shorter than
        /// questParam.Task.
        /// </summary>
        static List<IQuestTask> ConvertToTask(QuestParam questParam, questType balancingData)
        {
            var tasks = new List<IQuestTask>();
            // With no balancing entry there is nothing to match against, so every param is
            // dropped.
            if (balancingData == null)
            {
                return tasks;
            }

            // Quest-wide default farm: showMeOnFarmId when it is specified, otherwise the value 1
            // cast to FarmsType. Some Create methods override it with their own farmId.
            var farmType = (FarmsType) (balancingData.showMeOnFarmIdSpecified ? balancingData.showMeOnFarmId : 1);
            
            // For each param the categories are tried in a fixed order and the first non-null
            // result wins. If the same index appears in two categories, the category that comes
            // earlier in this chain decides the task type.
            foreach (var questTask in questParam.Task)
            {
                IQuestTask newTask = null;

                // The ?.Length > 0 test is false for both a null and an empty array, because a
                // lifted comparison against null yields false. Absent categories are therefore
                // skipped without a lookup.
                if(balancingData.tasks.haveBuilding?.Length > 0)
                    newTask = CreateHaveBuildingQuests(balancingData.tasks.GetBuildingTaskType(questTask.Index), questTask, farmType); 
                
                // Each later step runs only while no task has been built. A Create method that
                // receives null returns null, which lets the chain move on to the next category.
                if (newTask == null)
                {
                    if(balancingData.tasks.collectResource?.Length > 0)
                        newTask = CreateCollectResourceQuests(balancingData.tasks.GetCollectResourceTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.sellResource?.Length > 0)
                        newTask = CreateSellResourceQuests(balancingData.tasks.GetSellResourceTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.startProduction?.Length > 0)
                        newTask = CreateStartProductionQuests(balancingData.tasks.GetStartProductionTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.spendResource?.Length > 0)
                        newTask = CreateSpendFarmDollarQuests(balancingData.tasks.GetSpendResourceTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.haveExpansion?.Length > 0)
                        newTask = CreateHaveExpansionQuests(balancingData.tasks.GetHaveExpansionTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.earnResource?.Length > 0)
                        newTask = CreateEarnResourceQuests(balancingData.tasks.GetEarnResourceTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.donateResource?.Length > 0)
                        newTask = CreateDonateResourceQuests(balancingData.tasks.GetDonateResourceTaskType(questTask.Index), questTask, farmType);
                }
                
                if (newTask == null)
                {
                    if(balancingData.tasks.haveHappiness?.Length > 0)
                        newTask = CreateHaveHappinessQuests(balancingData.tasks.GetHaveHappinessTaskType(questTask.Index), questTask, farmType);
                }
                
                if (newTask == null)
                {
                    if(balancingData.tasks.choosePlayerName?.Length > 0)
                        newTask = CreateChoosePlayerNameQuests(balancingData.tasks.GetChoosePlayerNameTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.fulfillContract?.Length > 0)
                        newTask = CreateFulfillContractsTask(balancingData.tasks.GetFulfillContractsTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.joinCoop?.Length > 0)
                        newTask = CreateJoinCoopQuestTask(balancingData.tasks.GetJoinCoopTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.useHumus?.Length > 0)
                        newTask = CreateUseHumusQuestTask(balancingData.tasks.GetUseHumusTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.makePayment?.Length > 0)
                        newTask = CreateMakePaymentQuestTask(balancingData.tasks.GetMakePaymentTaskType(questTask.Index), questTask, farmType);
                }

                if (newTask == null)
                {
                    // Improvement and outskirt tasks also receive the whole quest entry, because
                    // their sprite is the quest's buttonIconRight rather than a value from the
                    // task.
                    if(balancingData.tasks.buyImprovement?.Length > 0)
                        newTask = CreateBuyImprovementQuestTask(balancingData.tasks.GetBuyImprovementTaskType(questTask.Index), questTask, balancingData, farmType);
                }

                if (newTask == null)
                {
                    if(balancingData.tasks.useOutskirt?.Length > 0)
                        newTask = CreateUseOutskirtQuestTask(balancingData.tasks.GetUseOutskirtTaskType(questTask.Index), questTask, balancingData, farmType);
                }
                
                if (newTask == null)
                {
                    if(balancingData.tasks.inviteFriends?.Length > 0)
                        newTask = CreateInviteFriendsQuestTask(balancingData.tasks.GetInviteFriendsTaskType(questTask.Index), questTask, farmType);
                }
                
                if (newTask == null)
                {
                    if(balancingData.tasks.reachPlayerLevel?.Length > 0)
                        newTask = CreateReachLevelQuests(balancingData.tasks.GetReachPlayerLevelTaskType(questTask.Index), questTask, farmType);
                }

                // A param that no category claimed leaves newTask null and is skipped.
                if (newTask != null)
                {
                    // An amount of int.MaxValue is clamped to the target. For example, MaxValue
                    // with a target of 10 becomes 10 of 10, so the huge value never reaches
                    // Build's comparisons or copies.
                    if (newTask.CurrentAmount == int.MaxValue)
                    {
                        newTask.CurrentAmount = newTask.TargetAmount;
                    }
                    tasks.Add(newTask);
                }
            }
            // Ascending Index order through QuestTaskIndexComparer makes the result independent of
            // the order of questParam.Task. Build relies on this when it pairs old and new tasks
            // by position.
            tasks.Sort(new QuestTaskIndexComparer(SortOrderType.Ascending));
            return tasks;
        }

        /// <summary>
        /// Uses "{0}" as its placeholder instead of "{amount}" and passes the raw amount rather
        /// than Localize.Number. A specified task farmId overrides the quest default. No skip cost
        /// is set.
        /// </summary>
        static IQuestTask CreateReachLevelQuests(reachPlayerLevelTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new ReachPlayerLevelTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{0}", task.amount}}),
                    ResourceSpriteName = "XpIcn",
                    HasShowMe = !task.noShowMe,
                    FarmType = task.farmIdSpecified ? (FarmsType)task.farmId : farmType
                };
            return null;
        }
        
        /// <summary>
        /// Fills {amount} with the raw number instead of Localize.Number. A specified task farmId
        /// overrides the quest default farm. No skip cost is set.
        /// </summary>
        static IQuestTask CreateHaveExpansionQuests(haveExpansionTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new HaveExpansionTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", task.amount}}),
                    ResourceSpriteName = "ExpandFarmIcn",
                    HasShowMe = !task.noShowMe,
                    FarmType = task.farmIdSpecified ? (FarmsType)task.farmId : farmType
                };
            return null;
        }
        
        /// <summary>
        /// Always uses the quest default farm, and sets no skip cost.
        /// </summary>
        static IQuestTask CreateInviteFriendsQuestTask(inviteFriendsTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new InviteFriendTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", task.amount}}),
                    ResourceSpriteName = "InviteFriendsIcn",
                    HasShowMe = !task.noShowMe,
                    FarmType = farmType,
                };
            return null;
        }

        /// <summary>
        /// Looks up the resource entry to localize its name into {target} and to pick the sprite.
        /// ResourceId is taken from the task rather than from the looked-up entry.
        /// </summary>
        static IQuestTask CreateEarnResourceQuests(earnResourceTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new EarnResourceTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", Localize.Number(task.amount)},
                        {"{target}", Localize.Text(res.locaKey)}
                    }),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    HasShowMe = !task.noShowMe,
                    ResourceId = task.resourceId,
                    SkipCost = task.skipCost,
                    FarmType = farmType,
                };
            }
            return null;
        }

        /// <summary>
        /// Does the same lookup as earning, but the name goes into {good} and ResourceId comes from
        /// the looked-up entry. No skip cost is copied.
        /// </summary>
        static IQuestTask CreateDonateResourceQuests(donateResourceTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new DonateResourceTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", Localize.Number(task.amount)},
                        {"{good}", Localize.Text(res.locaKey)}
                    }),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    ResourceId = res.id,
                    HasShowMe = !task.noShowMe,
                    FarmType = farmType,
                };
            }
            return null;
        }

        /// <summary>
        /// Uses a fixed sprite name and the quest default farm. The amount is formatted with
        /// Localize.Number, and no skip cost is set.
        /// </summary>
        static IQuestTask CreateHaveHappinessQuests(haveHappinessTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new HaveHappinessTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = "HappinessPositiveIcn",
                    HasShowMe = !task.noShowMe,
                    FarmType = farmType
                };
            return null;
        }

        /// <summary>
        /// Chooses between naming one specific building and naming a whole shop category. The
        /// branch decides both the {target} text and the sprite.
        /// </summary>
        static IQuestTask CreateHaveBuildingQuests(haveBuildingTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                string itemName, spriteName;
                // A specific building is used only when buildingId is positive and the category is
                // not decorations. For example, buildingId 0 in any category, or any decorations
                // task, falls back to the category branch.
                if (task.buildingId > 0 && task.shopCategory != shopCategoryType.decorations)
                {
                    var building = BalancingDataService.GetBalancingData<buildingType>(task.buildingId);
                    itemName = building.locaKey;
                    // The preview sprite depends on the required stage, and the same stage fills
                    // {level} and Stage.
                    spriteName = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(building.id, task.stage);
                }
                else
                {
                    // The category's enum name serves as the localization key for {target}. The
                    // decorations sprite is used for every fallback, even for a non-decoration
                    // category whose buildingId is 0.
                    itemName = task.shopCategory.ToString();
                    spriteName = "DecorationsIcn";
                }
                return new HaveBuildingTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", task.amount},
                        {"{target}", Localize.Text(itemName)},
                        {"{level}", task.stage}
                    }),
                    ResourceSpriteName = spriteName,
                    Stage = task.stage,
                    BuildingId = task.buildingId,
                    Category = task.shopCategory,
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            }
            return null;
        }

        /// <summary>
        /// Recipe ids come from a comma-separated string on the balancing entry, and an empty or
        /// missing string gives an empty list. The resource name goes into {good}.
        /// </summary>
        static IQuestTask CreateCollectResourceQuests(collectResourceTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new CollectResourceTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    RecipesIds = ConvertRecipeIds(task.recipeIds),
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", Localize.Number(task.amount)},
                        {"{good}", Localize.Text(res.locaKey)}
                    }),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            }
            return null;
        }
        
        /// <summary>
        /// Keeps the resource id from the task and names the resource through {good}; recipe ids
        /// are not read.
        /// </summary>
        static IQuestTask CreateSellResourceQuests(sellResourceTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new SellResourceTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    ResourceId = task.resourceId,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", Localize.Number(task.amount)},
                        {"{good}", Localize.Text(res.locaKey)}
                    }),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType,
                };
            }
            return null;
        }

        /// <summary>
        /// Carries recipe ids like collection tasks, but names the resource in {target} instead of
        /// {good}.
        /// </summary>
        static IQuestTask CreateStartProductionQuests(startProductionTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new StartProductionTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    RecipesIds = ConvertRecipeIds(task.recipeIds),
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable
                    {
                        {"{amount}", Localize.Number(task.amount)},
                        {"{target}", Localize.Text(res.locaKey) }
                    }),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            }
            return null;
        }
        
        /// <summary>
        /// The named resource supplies the text, the sprite and ResourceId. Only {target} is
        /// filled, so no amount is inserted into the description.
        /// </summary>
        static IQuestTask CreateSpendFarmDollarQuests(spendResourceTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
            {
                var res = BalancingDataService.GetBalancingData<resourceType>(task.resourceId);
                return new SpendResourceTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{target}", Localize.Text(res.locaKey)}}),
                    ResourceSpriteName = FarmAssetConfiguration.GetResourceNameFromId(res.id),
                    ResourceId = res.id,
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            }
            return null;
        }

        /// <summary>
        /// The text is localized without an argument table, so no amount or name is inserted into
        /// it.
        /// </summary>
        static IQuestTask CreateChoosePlayerNameQuests(choosePlayerNameTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new ChoosePlayerNameTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey),
                    ResourceSpriteName = "PenIcn",
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// The sprite comes from the Rubies resource type through GetSpriteName rather than a fixed
        /// sprite name.
        /// </summary>
        static IQuestTask CreateMakePaymentQuestTask(makePaymentTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new MakePaymentTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = ResourcesType.Rubies.GetSpriteName(),
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// Carries recipe ids like collection and production tasks. Its sprite comes from the
        /// Blessing resource type.
        /// </summary>
        static IQuestTask CreateUseHumusQuestTask(useHumusTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new UseHumusTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName =  ResourcesType.Blessing.GetSpriteName(),
                    HasShowMe = !task.noShowMe,
                    RecipesIds = ConvertRecipeIds(task.recipeIds),
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// Uses a fixed sprite name and the quest default farm, with the amount formatted through
        /// Localize.Number.
        /// </summary>
        static IQuestTask CreateJoinCoopQuestTask(joinCoopTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new JoinCoopTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = "CooperativeIcn",
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// A specified task farmId overrides the quest default, as it does for level and expansion
        /// tasks.
        /// </summary>
        static IQuestTask CreateFulfillContractsTask(fulfillContractsTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new FulfillContractsTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = "ContractsMarketIcn",
                    HasShowMe = !task.noShowMe,
                    SkipCost = task.skipCost,
                    FarmType = task.farmIdSpecified ? (FarmsType)task.farmId : farmType
                };
            return null;
        }
        
        /// <summary>
        /// OutsideBuildingId is copied from the task. The sprite is the quest's buttonIconRight, so
        /// every improvement task in one quest shows the same icon.
        /// </summary>
        static IQuestTask CreateBuyImprovementQuestTask(buyImprovementTaskType task, QuestTaskParam param, questType balancingData, FarmsType farmType)
        {
            if (task != null)
                return new BuyImprovementTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = balancingData.buttonIconRight,
                    HasShowMe = !task.noShowMe,
                    OutsideBuildingId = task.outsideBuildingId,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// Built the same way as improvement tasks; only the created task type differs.
        /// </summary>
        static IQuestTask CreateUseOutskirtQuestTask(useOutskirtTaskType task, QuestTaskParam param, questType balancingData, FarmsType farmType)
        {
            if (task != null)
                return new UseOutskirtTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable {{"{amount}", Localize.Number(task.amount)}}),
                    ResourceSpriteName = balancingData.buttonIconRight,
                    HasShowMe = !task.noShowMe,
                    OutsideBuildingId = task.outsideBuildingId,
                    SkipCost = task.skipCost,
                    FarmType = farmType
                };
            return null;
        }
        
        /// <summary>
        /// Reads a haveExpansionTaskType entry and builds a CollectOrcHuntTask with the expansion
        /// sprite. A specified task farmId overrides the quest default.
        /// </summary>
        static IQuestTask CreateCollectOrcHuntQuests(haveExpansionTaskType task, QuestTaskParam param, FarmsType farmType)
        {
            if (task != null)
                return new CollectOrcHuntTask
                {
                    Index = task.index,
                    CurrentAmount = param.Amount,
                    TargetAmount = task.amount,
                    DescriptionText = Localize.Text(task.locaKey, new Hashtable { { "{amount}", task.amount } }),
                    ResourceSpriteName = "ExpandFarmIcn",
                    HasShowMe = !task.noShowMe,
                    FarmType =  task.farmIdSpecified ? (FarmsType) task.farmId : farmType
                };
            return null;
        }
        
        /// <summary>
        /// Parses "12,40" into [12, 40], and null or empty input gives an empty list. Each piece
        /// goes through int.Parse, which accepts surrounding spaces. It throws FormatException for
        /// an empty piece, as in "1,,2", or for a non-numeric piece, and that exception aborts the
        /// whole Build call.
        /// </summary>
        static List<int> ConvertRecipeIds(string recipe)
        {
            var ret = new List<int>();

            if (!string.IsNullOrEmpty(recipe))
            {
                var resStrings = recipe.Split(',');
                foreach (var res in resStrings)
                {
                    ret.Add(int.Parse(res));
                }
            }

            return ret;
        }
    }
    #endregion
}
