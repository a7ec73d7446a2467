/*
 * Holds which farm machine the info dialog shows, which cycle buttons are visible and the offset
 * added to each displayed level.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class FarmMachineInfoDialogProperties : IUIProperties
    {
        public OutskirtsType OutskirtsType { get; set; }

        public bool HasPreviousButton { get; set; }

        public bool HasNextButton { get; set; }

        public int LevelOffset { get; set; }
    }
}
