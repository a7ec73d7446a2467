/*
 * Keeps a static map of open panels keyed by ScreenIdentifier. Adding an id that is already
 * present keeps the stored PanelData, copies only the new Properties onto it and raises
 * PropertiesUpdated. A new id is stored without any event, and Remove and Clear raise none either.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class PanelData
    {
        public ScreenIdentifier     ScreenId;
        public PanelLayerType       PanelType;
        public IUIProperties        Properties;
        public string               DefinitionOverwrite;
    }
	
    public static class PanelModel
    {
        public static event Action<PanelData> PropertiesUpdated;
        private static readonly Dictionary<ScreenIdentifier, PanelData> openPanels = new Dictionary<ScreenIdentifier, PanelData>();

        /// <summary>
        /// Returns a copied list, so callers can add or remove panels while iterating it.
        /// </summary>
        public static IEnumerable<PanelData> GetOpenPanels() {
            return new List<PanelData>(openPanels.Values);
        }

        public static void Add(PanelData data)
        {
            PanelData older;
            if(openPanels.TryGetValue(data.ScreenId, out older))
            {
                older.Properties = data.Properties;
                // The event carries the incoming object, not the stored one; only Properties was
                // copied into the stored entry.
                PropertiesUpdated.Dispatch(data);
            }
            else
            {
                openPanels.Add(data.ScreenId, data);
            }
        }

        public static void Remove(ScreenIdentifier screenId)
        {
            // Dictionary.Remove ignores ids that are not present.
            openPanels.Remove(screenId);
        }

        public static bool TryGet(ScreenIdentifier screenId, out PanelData data)
        {
            return openPanels.TryGetValue(screenId, out data);
        }

        /// <summary>
        /// Scans every open panel and returns a new list, which is empty when none match.
        /// </summary>
        public static List<PanelData> GetPanelsOfType(PanelLayerType type)
        {
            List<PanelData> result = new List<PanelData>();
            foreach (PanelData data in openPanels.Values)
            {
                if (data.PanelType == type)
                    result.Add(data);
            }
            return result;
        }

        public static void Clear()
        {
            openPanels.Clear();
        }
    }
}
