namespace PELSALIA.AoK
{
    /// <summary>
    /// Decides A/B test membership from Configurations.AbTestConfiguration.
    /// </summary>
    public static class AbTestService
    {
        /// <summary>
        /// A player is in the test group of an active test when its id is at least
        /// StartingPlayerId and divisible by TestGroupFactor. No entry or an inactive one: false.
        /// </summary>
        public static bool IsPlayerInAbTestGroup(ABTestType type, long playerId)
        {
            var config = Configurations.AbTestConfiguration;
            if (config == null || config.AbTests == null)
            {
                return false;
            }

            foreach (ABTestParameters test in config.AbTests)
            {
                if (test.AbTestType != type)
                {
                    continue;
                }

                return test.IsActive
                       && playerId >= test.StartingPlayerId
                       && test.TestGroupFactor > 0
                       && playerId % test.TestGroupFactor == 0;
            }

            return false;
        }
    }
}
