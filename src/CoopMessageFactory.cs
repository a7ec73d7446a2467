/*
 * Turns a server coop message, made of a type and a list of string variables, into localized
 * display text. CreateCoopMessageText first looks up the type's localization key in a static map.
 * It then dispatches on the type to a private builder, which picks variables by position, resolves
 * project or improvement ids through balancing data and swaps in a localized unknown-name text for
 * empty player names before formatting the key. Unmapped types and unknown project ids are logged
 * and yield an empty string.
 */
namespace PELSALIA.AoK
{
    using System.Collections.Generic;
    using PELSALIA.AoK.Generated.Balancing;
    using PELSALIA.AoK.Generated.Protobuf;

    public static class CoopMessageFactory
    {
        /// <summary>
        /// Maps each supported message type to its localization key. A type missing here is
        /// rejected before the switch below, so a new type needs both an entry here and a case in
        /// the switch.
        /// </summary>
        private static readonly Dictionary<CoopMessageType, string> messageTypeToLocaKeyMap = new Dictionary<CoopMessageType, string>()
        {
            { CoopMessageType.CoopInvitedPlayerJoined, "coopSystemMessage_invitedPlayerJoined" },
            { CoopMessageType.CoopLeveledUp, "coopSystemMessage_coopLevelUp" },
            { CoopMessageType.CoopPlayerJoined, "coopSystemMessage_playerJoined" },
            { CoopMessageType.CoopPlayerKicked, "coopSystemMessage_playerKicked" },
            { CoopMessageType.CoopPlayerLeadership, "coopSystemMessage_newLeader" },
            { CoopMessageType.CoopPlayerLeft, "coopSystemMessage_playerLeft" },
            { CoopMessageType.CoopPlayerRankChanged, "coopSystemMessage_appointed" },
            { CoopMessageType.CoopProjectCompleted, "coopSystemMessage_projectSuccessful" },
            { CoopMessageType.CoopProjectFailed, "coopSystemMessage_projectFailed" },
            { CoopMessageType.CoopProjectStarted, "coopSystemMessage_projectStart" },
            { CoopMessageType.CoopProjectStopped, "coopSystemMessage_projectCancelled" },
            { CoopMessageType.CoopPlayerDonated, "coopSystemMessage_donatedFunds" },
            { CoopMessageType.CoopImprovementUpgrade, "coopSystemMessage_improvementUpgraded" },
            { CoopMessageType.CoopBuffActivated, "coopSystemMessage_improvementStarted" }
        };

        public static string CreateCoopMessageText(CoopMessageData messageData)
        {
            // Example: a CoopPlayerLeft message finds the key coopSystemMessage_playerLeft here
            // and is passed with its variables to CreatePlayerLeftText.
            if (messageTypeToLocaKeyMap.TryGetValue(messageData.MessageType, out var localizationKey))
            {
                switch (messageData.MessageType)
                {
                    case CoopMessageType.CoopProjectStarted:
                        return CreateProjectStartedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerJoined:
                        return CreatePlayerJoinedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerLeft:
                        return CreatePlayerLeftText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopInvitedPlayerJoined:
                        return CreateInvitedPlayerJoinedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopLeveledUp:
                        return CreateCoopLeveledUpText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerKicked:
                        return CreatePlayerKickedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerLeadership:
                        return CreateLeadershipChangedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopProjectFailed:
                        return CreateProjectFailedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopProjectStopped:
                        return CreateProjectCancelledText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopProjectCompleted:
                        return CreateProjectSuccessfulText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerRankChanged:
                        return CreateRankChangedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopPlayerDonated:
                        return CreatePlayerCoopDonatedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopImprovementUpgrade:
                        return CreateImprovementUpgradedText(messageData.Variables, localizationKey);
                    case CoopMessageType.CoopBuffActivated:
                        return CreateImprovementStartedText(messageData.Variables, localizationKey);
                    // Reached only for a type that has a map entry but no case above. It logs and
                    // falls through to the empty-string return, like the unmapped branch.
                    default:
                        {
                            GGLog.LogWarning($"No case defined in {nameof(CoopMessageFactory)} for message type: {messageData.MessageType}", LogMessageType.Coop);
                            break;
                        }
                }
            }
            else
            {
                GGLog.LogWarning($"No loca key defined in {nameof(CoopMessageFactory)} for message type: {messageData.MessageType}", LogMessageType.Coop);
            }

            // Every failed path ends here, so callers get an empty string rather than null for a
            // message that cannot be shown.
            return string.Empty;
        }

        /// <summary>
        /// Expects at least two variables. variables[0] is passed through as the first argument,
        /// and variables[1] is a numeric improvement type id whose localized title becomes the
        /// second argument.
        /// </summary>
        private static string CreateImprovementStartedText(IReadOnlyList<string> variables, string locaKey)
        {
            var improvementType = BalancingDataService.GetBalancingData<coopImprovementType>(System.Convert.ToInt32(variables[1]));

            return Core.Localization.Localize.Text(locaKey, variables[0], Core.Localization.Localize.Text(improvementType.locaKeyTitle));
        }

        /// <summary>
        /// Same layout as the started text plus a third argument from variables[2], so at least
        /// three variables are needed.
        /// </summary>
        private static string CreateImprovementUpgradedText(IReadOnlyList<string> variables, string locaKey)
        {
            var improvementType = BalancingDataService.GetBalancingData<coopImprovementType>(System.Convert.ToInt32(variables[1]));

            return Core.Localization.Localize.Text(locaKey, variables[0], Core.Localization.Localize.Text(improvementType.locaKeyTitle), variables[2]);
        }

        /// <summary>
        /// Passes variables[0] and variables[1] through unchanged as the two format arguments.
        /// </summary>
        private static string CreatePlayerCoopDonatedText(IReadOnlyList<string> variables, string locaKey)
        {
            return Core.Localization.Localize.Text(locaKey, variables[0], variables[1]);
        }

        /// <summary>
        /// variables[1] holds the numeric role, and its enum name is appended to the key, so one
        /// base key selects a per-role text; for example, a role named X gives
        /// coopSystemMessage_appointedX, while a number with no enum member appends its digits. The
        /// arguments are variables[2] then variables[0], and variables[1] is not passed as an
        /// argument.
        /// </summary>
        private static string CreateRankChangedText(IReadOnlyList<string> variables, string locaKey)
        {
            var coopRole = (CoopRole)System.Convert.ToInt32(variables[1]);
            var key = locaKey + coopRole;
            return Core.Localization.Localize.Text(key, variables[2], variables[0]);
        }

        /// <summary>
        /// variables[0] is the project type id, and the project's localized name is the only format
        /// argument. An id with no balancing entry is logged together with the raw string and gives
        /// an empty string.
        /// </summary>
        private static string CreateProjectSuccessfulText(IReadOnlyList<string> variables, string locaKey)
        {
            // Convert.ToInt32 throws FormatException on non-numeric text, and that exception
            // propagates out of CreateCoopMessageText.
            var coopProjectId = System.Convert.ToInt32(variables[0]);

            var projectType = BalancingDataService.GetBalancingData<coopProjectType>(coopProjectId);
            if (projectType != null)
            {
                var projectName = Core.Localization.Localize.Text(projectType.locakey);
                return Core.Localization.Localize.Text(locaKey, projectName);
            }

            GGLog.LogWarning($"(Project Completed) No project data found for project Id: {coopProjectId}; Original value before converting to int: {variables[0]}", LogMessageType.Coop);

            return string.Empty;
        }

        /// <summary>
        /// Works like the completed text but adds variables[2] as the second argument; variables[1]
        /// is not read.
        /// </summary>
        private static string CreateProjectCancelledText(IReadOnlyList<string> variables, string locaKey)
        {
            var coopProjectId = System.Convert.ToInt32(variables[0]);

            var projectType = BalancingDataService.GetBalancingData<coopProjectType>(coopProjectId);
            if (projectType != null)
            {
                var projectName = Core.Localization.Localize.Text(projectType.locakey);
                return Core.Localization.Localize.Text(locaKey, projectName, variables[2]);
            }

            GGLog.LogWarning($"(Project Cancelled) No project data found for project Id: {coopProjectId}; Original value before converting to int: {variables[0]}", LogMessageType.Coop);

            return string.Empty;
        }

        /// <summary>
        /// Same flow as the completed text; only the log label and the key passed in differ.
        /// </summary>
        private static string CreateProjectFailedText(IReadOnlyList<string> variables, string locaKey)
        {
            var coopProjectId = System.Convert.ToInt32(variables[0]);

            var projectType = BalancingDataService.GetBalancingData<coopProjectType>(coopProjectId);
            if (projectType != null)
            {
                var projectName = Core.Localization.Localize.Text(projectType.locakey);
                return Core.Localization.Localize.Text(locaKey, projectName);
            }

            GGLog.LogWarning($"(Project Failed) No project data found for project Id: {coopProjectId}; Original value before converting to int: {variables[0]}", LogMessageType.Coop);

            return string.Empty;
        }

        /// <summary>
        /// Formats the key with variables[0] as its only argument.
        /// </summary>
        private static string CreateLeadershipChangedText(IReadOnlyList<string> variables, string locaKey)
        {
            return Core.Localization.Localize.Text(locaKey, variables[0]);
        }

        /// <summary>
        /// Passes variables[0] and variables[1] in that order.
        /// </summary>
        private static string CreatePlayerKickedText(IReadOnlyList<string> variables, string locaKey)
        {
            return Core.Localization.Localize.Text(locaKey, variables[0], variables[1]);
        }

        /// <summary>
        /// Uses variables[0] as the only argument.
        /// </summary>
        private static string CreateCoopLeveledUpText(IReadOnlyList<string> variables, string locaKey)
        {
            return Core.Localization.Localize.Text(locaKey, variables[0]);
        }

        /// <summary>
        /// Needs two variables, and each empty one is replaced by the localized unknownName text
        /// before both are passed in order. Only an exact empty string triggers the fallback, so a
        /// null entry is passed on as it is.
        /// </summary>
        private static string CreateInvitedPlayerJoinedText(IReadOnlyList<string> variables, string locaKey)
        {
            string invitee;
            if (variables[0] == string.Empty)
            {
                invitee = Core.Localization.Localize.Text("unknownName");
            }
            else
            {
                invitee = variables[0];
            }

            string invited;
            if (variables[1] == string.Empty)
            {
                invited = Core.Localization.Localize.Text("unknownName");
            }
            else
            {
                invited = variables[1];
            }

            return Core.Localization.Localize.Text(locaKey, invitee, invited);
        }

        /// <summary>
        /// variables[0] is the project id and variables[2] is the player name. The name fallback
        /// runs only once the project is found, and variables[1] is not read.
        /// </summary>
        private static string CreateProjectStartedText(IReadOnlyList<string> variables, string locaKey)
        {
            var coopProjectId = System.Convert.ToInt32(variables[0]);

            var projectType = BalancingDataService.GetBalancingData<coopProjectType>(coopProjectId);
            if (projectType != null)
            {
                var projectName = Core.Localization.Localize.Text(projectType.locakey);
                string playerName;
                if (variables[2] == string.Empty)
                {
                    playerName = Core.Localization.Localize.Text("unknownName");
                }
                else
                {
                    playerName = variables[2];
                }

                return Core.Localization.Localize.Text(locaKey, projectName, playerName);
            }

            GGLog.LogWarning($"(Project Started) No project data found for project Id: {coopProjectId}; Original value before converting to int: {variables[0]}", LogMessageType.Coop);

            return string.Empty;
        }

        /// <summary>
        /// An empty variables[0] is shown as the localized unknownName text; any other name is
        /// passed unchanged.
        /// </summary>
        private static string CreatePlayerJoinedText(IReadOnlyList<string> variables, string locakey)
        {
            string playerName;
            if (variables[0] == string.Empty)
            {
                playerName = Core.Localization.Localize.Text("unknownName");
            }
            else
            {
                playerName = variables[0];
            }

            return Core.Localization.Localize.Text(locakey, playerName);
        }

        /// <summary>
        /// Applies the same fallback as the joined text to the leaving player's name in
        /// variables[0].
        /// </summary>
        private static string CreatePlayerLeftText(IReadOnlyList<string> variables, string locakey)
        {
            string playerName;
            if (variables[0] == string.Empty)
            {
                playerName = Core.Localization.Localize.Text("unknownName");
            }
            else
            {
                playerName = variables[0];
            }

            return Core.Localization.Localize.Text(locakey, playerName);
        }
    }
}
