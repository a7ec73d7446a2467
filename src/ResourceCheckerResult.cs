/*
 * Holds what a resource check found missing: shortfalls of special currencies, plus paired lists
 * for other resources in which each value matches the type at its index.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public class ResourceCheckerResult {
        public long missingGold = 0;
        public long missingLp = 0;
        public long missingTournamentCoints = 0;
        public long missingPawPrints = 0;
        public long missingCoopFunds = 0;
        public List<ResourcesType> missingResources = null;
        public List<long> missingResourcesValues = null;
        public List<ResourcesType> missingOfferOnly = null;
        public List<long> missingOfferOnlyValues = null;
    }
}
