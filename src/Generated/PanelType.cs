/*
 * Ten string constants, each with a value equal to its own name, plus AllTypes, an array holding
 * all ten in declaration order for code that must go through every entry.
 */
using UnityEngine;
namespace PELSALIA.AoK.Generated
{
    public class PanelType
    {
        public const string TutorialArrowPanel = @"TutorialArrowPanel";
        public const string LoadingPanel = @"LoadingPanel";
        public const string HudBottomMenu = @"HudBottomMenu";
        public const string ContextMenuMainPanel = @"ContextMenuMainPanel";
        public const string PlacementPanel = @"PlacementPanel";
        public const string HudTopPanel = @"HudTopPanel";
        public const string AdvisorPanel = @"AdvisorPanel";
        public const string ConsolePanel = @"ConsolePanel";
        public const string ProfilePanel = @"ProfilePanel";
        public const string HudOtherPlayerFarmTopPanel = @"HudOtherPlayerFarmTopPanel";
        
        /// <summary>
        /// AllTypes is a separate literal list, so a constant added above is missing from it until
        /// it is appended here by hand. Its Length is currently 10.
        /// </summary>
        public static string[] AllTypes = { TutorialArrowPanel, LoadingPanel, HudBottomMenu, ContextMenuMainPanel, PlacementPanel, HudTopPanel, AdvisorPanel, ConsolePanel, ProfilePanel, HudOtherPlayerFarmTopPanel };
    }
}
