/*
 * Debug console commands for co-op features. Register passes the whole class to CommandHandlers,
 * so every method marked with CommandHandler becomes a command. Most commands forward their
 * arguments to a single cheat or regular server action. Commands that need several requests
 * (kicking members, paying a project's resources, repeated donations) build a list of actions
 * whose callbacks remove the head and request the next, so the requests go out one at a time in
 * list order. Coop, project and player state is read from the services at the moment a command
 * runs.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Opencoding.CommandHandlerSystem;
namespace PELSALIA.AoK
{
    public class CoopCheats
    {
        /// <summary>
        /// Passes the type so the command system can pick up the attributed private static methods
        /// below.
        /// </summary>
        public static void Register()
        {
            CommandHandlers.RegisterCommandHandlers(typeof(CoopCheats));
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Kick All Members")]
        private static void KickAllMembers()
        {
            // Exits silently without a coop, or when the player's role id is anything but 0.
            if (!CoopService.PlayerHasCoop())
            {
                return;
            }

            if (CoopService.MyCoopRole.roleId != 0)
            {
                return;
            }

            // When the member list is not loaded yet, the coop info request runs first with
            // ContinueToKickAllMembers as its callback; otherwise the kick chain starts at once.
            if (CoopService.MyCoop.Members == null || CoopService.MyCoop.Members.Count == 0)
            {
                CoopInfoServerAction.Send(CoopService.MyCoopId, ContinueToKickAllMembers);
            }
            else
            {
                ContinueToKickAllMembers();
            }
        }

        private static void ContinueToKickAllMembers()
        {
            // The list doubles as a queue: index 0 is the request in flight, and each kick's
            // callback removes it and requests the next. Example: members A (self), B and C, with
            // B and C kickable, give [kick B, kick C]; B's callback leaves [kick C] and sends it,
            // and C's callback empties the list, which ends the chain. If a callback never runs,
            // later kicks are never sent.
            List<KickCoopMemberServerAction> commandList = new List<KickCoopMemberServerAction>();
            foreach (var member in CoopService.MyCoop.Members)
            {
                // The player never kicks themselves, and members marked as not kickable are left
                // out before any request is built.
                if (member.PlayerId == PlayerService.MyPlayerId)
                {
                    continue;
                }

                if (!member.IsKickable)
                {
                    continue;
                }

                commandList.Add(new KickCoopMemberServerAction(member.PlayerId, () =>
                {
                    commandList.RemoveAt(0);

                    if (commandList.Count > 0)
                    {
                        NetworkService.Request(commandList[0]);
                    }
                }));
            }

            // Only the head is requested here; the remaining requests are sent from the callbacks.
            if (commandList.Count > 0)
            {
                NetworkService.Request(commandList[0]);
            }
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Leave coop")]
        private static void LeaveCoop()
        {
            LeaveCoopServerAction.Send();
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Add coop XP")]
        private static void AddCoopXp(int xp)
        {
            // Sends 0 levels and the given XP; AddCoopLevel uses the same action with the two
            // arguments swapped.
            AddCoopXpCheatServerAction.Send(0, xp);
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Add coop Level")]
        private static void AddCoopLevel(int level)
        {
            AddCoopXpCheatServerAction.Send(level, 0);
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Add completions to a certain difficulty level")]
        private static void AddProjectCompletions(int typeId, int difficulty, int amount)
        {
            AddCoopProjectCompletionsCheatServerAction.Send(typeId, difficulty, amount);
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Sets the remaining time for the running project")]
        private static void SetRemainingProjectTime(int secondsLeft)
        {
            // Without a running project the command does nothing.
            if (CoopProjectsService.HasRunningProject)
            {
                AdjustCoopProjectTimeCheatServerAction.Send(secondsLeft);
            }
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Completes the currently running project")]
        private static void CompleteRunningProject()
        {
            if (CoopService.PlayerHasCoop())
            {
                int typeId = CoopProjectsService.RunningProjectTypeId;

                // A type id of 0 is treated as no running project and ends the command.
                if (typeId == 0)
                {
                    return;
                }

                coopProjectType[] coopProjects = BalancingDataService.GetBalancingData<coopProjectType>();

                if (coopProjects != null && coopProjects.Length > 0)
                {
                    // The matching project's required resources for the running difficulty are
                    // paid with one chained collect request per entry.
                    foreach (var p in coopProjects)
                    {
                        if (p.id == typeId)
                        {
                            List<CollectProductCheatServerAction> commandList =
                                new List<CollectProductCheatServerAction>();
                            // Difficulty is 1-based here: RunningDifficulty 1 reads
                            // difficultyLevel[0], and 3 reads difficultyLevel[2].
                            foreach (var entry in p.difficultyLevel[CoopProjectsService.RunningDifficulty - 1]
                                .requiredRes)
                            {
                                commandList.Add(new CollectProductCheatServerAction(entry.resourceId, entry.amount,
                                    () =>
                                    {
                                        commandList.RemoveAt(0);

                                        if (commandList.Count > 0)
                                        {
                                            NetworkService.Request(commandList[0]);
                                        }
                                    }));
                            }

                            if (commandList.Count > 0)
                            {
                                NetworkService.Request(commandList[0]);
                            }
                        }
                    }
                }
            }
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description =
            "Donates the maximum amount of coop funds x times. You need to be above level 30 for this.")]
        private static void DonateCoopFunds(int amountOfRepetitions)
        {
            // The repetition count is capped at the number of ResourcesType enum values, with a
            // warning. For example, 50 requested against an enum of 12 values runs 12 times.
            Array tmpResources = Enum.GetValues(typeof(ResourcesType));
            int maxRepetitionsAllowed = tmpResources.Length;
            if (amountOfRepetitions > maxRepetitionsAllowed)
            {
                amountOfRepetitions = maxRepetitionsAllowed;
                GGLog.LogWarning($"Don't go crazy with the server spam. Will only execute {maxRepetitionsAllowed} times", LogMessageType.Cheat);
            }

            if (CoopService.PlayerHasCoop())
            {
                var maxStackSize = BalancingDataService.Constants.coopFundMaxStackSize;
                List<DonateToCoopServerAction> commandList = new List<DonateToCoopServerAction>();
                // Each shortfall is the full cost of every donation minus what the player holds.
                // Example: 2 per stack, 3 repetitions, stack size 10 and 40 coins give 2*3*10-40 =
                // 20, so a grant is requested. Dollars are checked against Coins and gold against
                // Rubies.
                int dollarsNeededForDonations = BalancingDataService.Constants.coopFundsDollarPerStack * amountOfRepetitions * maxStackSize -
                                                (int) PlayerInventoryService.GetValue(ResourcesType.Coins);
                int goldNeededForDonations = BalancingDataService.Constants.coopFundsGoldPerStack * amountOfRepetitions * maxStackSize -
                                             (int) PlayerInventoryService.GetValue(ResourcesType.Rubies);
                if (dollarsNeededForDonations > 0)
                {
                    // Each positive shortfall triggers one fixed-size grant request. It is sent
                    // immediately and is not part of the donation chain below, so nothing in this
                    // method waits for it.
                    AddResourceCheatServerAction.Send(PlayerService.MyPlayerId, 1, 1125000000);
                }

                if (goldNeededForDonations > 0)
                {
                    AddResourceCheatServerAction.Send(PlayerService.MyPlayerId, 2, 1125000000);
                }

                for (int i = 0; i < amountOfRepetitions; i++)
                {
                    // Every donation passes the max stack size as both of its last two arguments
                    // and chains to the next through its callback, the same queue pattern as the
                    // kick command.
                    commandList.Add(new DonateToCoopServerAction(() =>
                    {
                        commandList.RemoveAt(0);

                        if (commandList.Count > 0)
                        {
                            NetworkService.Request(commandList[0]);
                        }
                    }, null, PlayerService.MyPlayerId, CoopService.MyCoopId, maxStackSize, maxStackSize));
                }

                if (commandList.Count > 0)
                {
                    NetworkService.Request(commandList[0]);
                }
            }
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Reduces probation period by x seconds")]
        private static void UpdateCoopMemberJoinTime(int secondsToBeDeducted)
        {
            // The seconds are forwarded unchanged, together with the player and coop ids.
            UpdateCoopMemberJoinTimeCheatServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId,
                secondsToBeDeducted);
        }

        [CheatCategory(CheatCategory.Coop)]
        [CommandHandler(Description = "Ends probation period for current player")]
        private static void EndProbationPeriod()
        {
            // Ends probation by deducting coopContributionBlockTime seconds: the same action as
            // above, with the full block time as the amount.
            UpdateCoopMemberJoinTimeCheatServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId,
                BalancingDataService.Constants.coopContributionBlockTime);
        }
    }
}
