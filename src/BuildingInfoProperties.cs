/*
 * Tells the building info dialog which building to show and which stage levels to highlight.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class BuildingInfoProperties : IUIProperties
    {
        public int BuildingId { get; set; }
        
        public List<int> HighlightStages { get; set; }
    }
}
