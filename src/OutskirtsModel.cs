/*
 * Holds outskirt state for two players, the own player and another player being viewed, each in a
 * dictionary keyed by outskirt type, along with the discount event store and the chosen recipe per
 * outskirt type. Level, experience and production recipe can each be set independently, and each
 * setter creates a missing entry on first use. Only SetOutskirt raises OutskirtAdded or
 * OutskirtUpdated, and only for the own player; entries for the other player change silently. Buff
 * types are resolved from the outskirt's balancing stages by matching the level.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class OutskirtsModel
    {
        public static event Action<OutskirtData> OutskirtAdded;
        public static event Action<OutskirtData> OutskirtUpdated;

        /// <summary>
        /// Both dictionaries use OutskirtTypeComparer, which compares types with == and hashes them
        /// by their integer value.
        /// </summary>
        private readonly static Dictionary<OutskirtsType, OutskirtData> ownPlayerOutskirts = new Dictionary<OutskirtsType, OutskirtData>(new OutskirtTypeComparer());
        private readonly static Dictionary<OutskirtsType, OutskirtData> otherPlayerOutskirtData = new Dictionary<OutskirtsType, OutskirtData>(new OutskirtTypeComparer());

        /// <summary>
        /// Shared discount event store that OutskirtDiscountService fills and reads.
        /// </summary>
        public static readonly FarmEvents<OutskirtDiscountEventData> EventData = new FarmEvents<OutskirtDiscountEventData>("Outskirt Discount");
        public static readonly Dictionary<OutskirtsType, ResourcesType> ChosenRecipes = new Dictionary<OutskirtsType, ResourcesType>();

        public static void SetOutskirt(bool isMyPlayer, OutskirtsType typeId, int level)
        {
            if (isMyPlayer)
            {
                OutskirtData ownPlayerOutskirt;
                if (ownPlayerOutskirts.TryGetValue(typeId, out ownPlayerOutskirt))
                {
                    // An unchanged level neither recomputes the buff nor raises OutskirtUpdated,
                    // so repeated updates with the same level stay quiet.
                    if (level != ownPlayerOutskirt.OutskirtsLevel)
                    {
                        ownPlayerOutskirt.OutskirtsLevel = level;
                        ownPlayerOutskirt.BuffType = GetBuffType(typeId, level);
                        OutskirtUpdated.Dispatch(ownPlayerOutskirt);
                    }
                }
                else
                {
                    // OutskirtAdded is raised only when SetOutskirt itself creates the entry; if
                    // SetOutskirtsXp or SetOutskirtsProduction created it first, this branch is
                    // skipped and only a level change raises OutskirtUpdated.
                    var outskirtData = new OutskirtData(true)
                    {
                        OutskirtsType = typeId,
                        OutskirtsLevel = level,
                        BuffType = GetBuffType(typeId, level)
                    };
                    ownPlayerOutskirts.Add(typeId, outskirtData);
                    OutskirtAdded.Dispatch(outskirtData);
                }
            }
            else
            {
                OutskirtData outskirtData;
                if (otherPlayerOutskirtData.TryGetValue(typeId, out outskirtData))
                {
                    // The other player's level and buff are overwritten every time, with no event
                    // raised.
                    outskirtData.OutskirtsLevel = level;
                    outskirtData.BuffType = GetBuffType(typeId, level);
                }
                else
                {
                    outskirtData = new OutskirtData(false)
                    {
                        OutskirtsType = typeId,
                        OutskirtsLevel = level,
                        BuffType = GetBuffType(typeId, level)
                    };
                    otherPlayerOutskirtData.Add(typeId, outskirtData);
                }
            }
        }

        public static OutskirtData GetOutskirt(bool isMyPlayer, OutskirtsType outskirtsType)
        {
            OutskirtData data;
            if (isMyPlayer)
            {
                if (ownPlayerOutskirts.TryGetValue(outskirtsType, out data))
                {
                    return data;
                }
            }
            else
            {
                if (otherPlayerOutskirtData.TryGetValue(outskirtsType, out data))
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Clearing drops level, experience and recipe entries for that player together;
        /// ChosenRecipes is left as it is.
        /// </summary>
        public static void RemovePlayerOutskirtData(bool isMyPlayer)
        {
            if (isMyPlayer)
            {
                ownPlayerOutskirts.Clear();
            }
            else
            {
                otherPlayerOutskirtData.Clear();
            }
        }

        public static int GetLevel(bool isMyPlayer, OutskirtsType typeId)
        {
            if (isMyPlayer)
            {
                OutskirtData ownPlayerOutskirt;
                if (ownPlayerOutskirts.TryGetValue(typeId, out ownPlayerOutskirt))
                {
                    return ownPlayerOutskirt.OutskirtsLevel;
                }
            }
            else
            {
                OutskirtData otherPlayerOutskirt;
                if (otherPlayerOutskirtData.TryGetValue(typeId, out otherPlayerOutskirt))
                {
                    return otherPlayerOutskirt.OutskirtsLevel;
                }
            }

            // An outskirt with no entry is reported as level 1.
            return 1;
        }

        private static BuffsType GetBuffType(OutskirtsType type, int level)
        {
            var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)type);
            var stages = balancingData.outsideBuildingStage;
            // Linear search for the stage whose level matches exactly; a level missing from the
            // stages gives BuffsType.None. The stage's buffId is cast straight to BuffsType.
            for (int i = 0; i < stages.Length; i++)
            {
                outsideBuildingStageType stageData = stages[i];
                if (level == stageData.level)
                {
                    return (BuffsType)stageData.buffId;
                }
            }

            return BuffsType.None;
        }

        public static BuffsType GetBuffType(OutskirtsType type, bool isMyPlayer)
        {
            if (isMyPlayer)
            {
                OutskirtData ownPlayerOutskirt;
                // A stored entry wins even when it was created by SetOutskirtsXp or
                // SetOutskirtsProduction and never had its buff type set.
                if (ownPlayerOutskirts.TryGetValue(type, out ownPlayerOutskirt))
                {
                    return ownPlayerOutskirt.BuffType;
                }
            }
            else
            {
                OutskirtData otherPlayerOutskirt;
                if (otherPlayerOutskirtData.TryGetValue(type, out otherPlayerOutskirt))
                {
                    return otherPlayerOutskirt.BuffType;
                }
            }

            // With no entry, GetLevel returns 1, so this falls back to the buff of the level 1
            // stage, or None if no stage has level 1.
            return GetBuffType(type, GetLevel(isMyPlayer, type));
        }

        public static void SetOutskirtsXp(bool isMyPlayer, OutskirtsType type, long xp)
        {
            if (isMyPlayer)
            {
                OutskirtData outskirtData;
                // Creating the entry here sets only its type; level and buff stay at whatever a
                // new OutskirtData holds, and no OutskirtAdded is raised.
                if (!ownPlayerOutskirts.TryGetValue(type, out outskirtData))
                {
                    outskirtData = new OutskirtData(true) {OutskirtsType = type};
                    ownPlayerOutskirts.Add(type, outskirtData);
                }

                outskirtData.OutskirtsXp = xp;
            }
            else
            {
                OutskirtData outskirtData;
                if (!otherPlayerOutskirtData.TryGetValue(type, out outskirtData))
                {
                    outskirtData = new OutskirtData(false) {OutskirtsType = type};
                    otherPlayerOutskirtData.Add(type, outskirtData);
                }

                outskirtData.OutskirtsXp = xp;
            }
        }

        public static long GetOutskirtsXp(bool isMyPlayer, OutskirtsType type)
        {
            if (isMyPlayer)
            {
                OutskirtData ownPlayerOutskirt;
                if (ownPlayerOutskirts.TryGetValue(type, out ownPlayerOutskirt))
                {
                    return ownPlayerOutskirt.OutskirtsXp;
                }
            }
            else
            {
                OutskirtData otherPlayerOutskirt;
                if (otherPlayerOutskirtData.TryGetValue(type, out otherPlayerOutskirt))
                {
                    return otherPlayerOutskirt.OutskirtsXp;
                }
            }

            return 0;
        }

        public static void SetOutskirtsProduction(bool isMyPlayer, OutskirtsType typeId, int recipeId)
        {
            if (isMyPlayer)
            {
                InternalSetOutskirtProduction(ownPlayerOutskirts, true, typeId, recipeId);
            }
            else
            {
                InternalSetOutskirtProduction(otherPlayerOutskirtData, false, typeId, recipeId);
            }
        }

        private static void InternalSetOutskirtProduction(IDictionary<OutskirtsType, OutskirtData> dataDict, bool isMyPlayer, OutskirtsType typeId, int recipeId)
        {
            OutskirtData outskirt;
            // The entry is added first if missing so the indexer below cannot throw
            // KeyNotFoundException.
            if (!dataDict.TryGetValue(typeId, out outskirt))
            {
                dataDict.Add(typeId, new OutskirtData(isMyPlayer) {OutskirtsType = typeId});
            }

            dataDict[typeId].OutskirtRecipe = recipeId;
        }

        public static int GetOutskirtsProductionRecipe(bool isMyPlayer, OutskirtsType type)
        {
            if (isMyPlayer)
            {
                OutskirtData ownPlayerOutskirt;
                if (ownPlayerOutskirts.TryGetValue(type, out ownPlayerOutskirt))
                {
                    return ownPlayerOutskirt.OutskirtRecipe;
                }
            }
            else
            {
                OutskirtData otherPlayerOutskirt;
                if (otherPlayerOutskirtData.TryGetValue(type, out otherPlayerOutskirt))
                {
                    return otherPlayerOutskirt.OutskirtRecipe;
                }
            }

            // Callers see 0 for outskirts without an entry.
            return 0;
        }

        public static event Action<OutskirtsType, ResourcesType> ChosenRecipeChanged;
        
        public static void SetChosenRecipe(OutskirtsType outskirtsType, ResourcesType resourcesType)
        {
            // The indexer overwrites any earlier choice, and the event is raised even when the
            // value is unchanged.
            ChosenRecipes[outskirtsType] = resourcesType;
            ChosenRecipeChanged.Dispatch(outskirtsType, resourcesType);
        }

        public static bool TryGetChosenRecipe(OutskirtsType outskirtsType, out ResourcesType resourcesType)
        {
            return ChosenRecipes.TryGetValue(outskirtsType, out resourcesType);
        }

        /// <summary>
        /// Value-type comparer for the outskirt dictionaries: two types are equal when their values
        /// match, and the hash is the type's integer value.
        /// </summary>
        private struct OutskirtTypeComparer : IEqualityComparer<OutskirtsType>
        {
            public bool Equals(OutskirtsType x, OutskirtsType y)
            {
                return x == y;
            }

            public int GetHashCode(OutskirtsType obj)
            {
                return (int)obj;
            }
        }
    }
}
