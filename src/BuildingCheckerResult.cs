/*
 * Carries the localized help title and text for a failed building check, plus an advisor show-me
 * target that defaults to None. The constructor always leaves resourceCheckerResult null.
 */
namespace PELSALIA.AoK {
    public class BuildingCheckerResult {
        public readonly string HelpTitle;
        public readonly string HelpText;
        public readonly ResourceCheckerResult resourceCheckerResult;
        public readonly AdvisorShowMeType ShowMeType;

        public BuildingCheckerResult(string HelpTitle, string HelpText, AdvisorShowMeType showMeType = AdvisorShowMeType.None) {
            this.HelpTitle = HelpTitle;
            this.HelpText = HelpText;
            this.resourceCheckerResult = null;
            this.ShowMeType = showMeType;
        }
    }
}
