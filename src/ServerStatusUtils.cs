/*
 * Maps the status string from the remote settings response to a ServerStatusEnum, ignoring letter
 * case.
 */
namespace PELSALIA.AoK
{
    /// <summary>
    /// Remote settings server status utils.
    /// </summary>
    public static class ServerStatusUtils
    {
        /// <summary>
        /// Parses the Server status string from the settings request 
        /// </summary>
        public static ServerStatusEnum ParseFrom(string serverStatusString)
        {
            // Null is handled before lowercasing, because ToLowerInvariant would throw on it.
            if (serverStatusString == null)
            {
                return ServerStatusEnum.Unknown;
            }

            // Lowercasing lets "ProdMaintenance" match "prodmaintenance" and return
            // ShouldGoToProductionButIsUnderMaintenance.
            switch (serverStatusString.ToLowerInvariant())
            {
                case "production":
                    return ServerStatusEnum.ShouldGoToProduction;
                case "approval":
                    return ServerStatusEnum.ShouldGoToApproval;
                case "outdated":
                    return ServerStatusEnum.ClientIsOutdated;
                case "prodmaintenance":
                    return ServerStatusEnum.ShouldGoToProductionButIsUnderMaintenance;
                case "approvalmaintenance":
                    return ServerStatusEnum.ShouldGoToApprovalButIsUnderMaintenance;
                default:
                    // Any other text, including an empty string, becomes Unknown, the same as
                    // null.
                    return ServerStatusEnum.Unknown;
            }
        }
    }
}
