/*
 * Holds every active buff by id and keeps three views of them in step: a flat dictionary, a grid
 * of per-context, per-target buckets, and a list of time-limited buffs. SetNewBuff,
 * UpdateBuffValues and RemoveBuff are the mutation paths. Each can bump Version and raise
 * BuffChanged with the buff's TypeId. ClearExceptList and RemoveBuffsByHierarchy route through
 * RemoveBuff so that all views stay consistent. A separate per-context cache of combined GameBuff
 * results is filled and read through CacheGameBuff and GetCachedGameBuff under a packed long key,
 * and is pruned by building or by age against Version. The Print methods turn this state into
 * debug text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PELSALIA.AoK.Generated.Protobuf;
 
 namespace PELSALIA.AoK
{
    public static class BuffModel
    {
        /// <summary>
        /// Starts at 1 and grows by one on each notifying add, update or removal. Cached GameBuff
        /// entries are aged against it in ClearCacheFromOldVersion.
        /// </summary>
        public static int Version { get; private set; } = 1;

        /// <summary>
        /// Receives the TypeId of the changed buff. Buffs with TypeId 0 or below still bump Version
        /// but raise no event.
        /// </summary>
        public static event Action<int> BuffChanged;

        /// <summary>
        /// Primary store keyed by BuffData.Id. A buff enters the buckets and timedBuffs only in the
        /// same SetNewBuff call that adds it here, and leaves them in the same RemoveBuff call that
        /// removes it.
        /// </summary>
        private static readonly Dictionary<int, BuffData> allBuffs = new Dictionary<int, BuffData>(20);
        /// <summary>
        /// Flat grid with one bucket per concrete context and target pair, laid out row by row as
        /// (context - 1) * targetEffectsAmount + (target - 1). Each bucket stays null until a buff
        /// first lands in it. Buffs with AnyContext or AnyTarget are copied into every matching row
        /// or column, so a lookup never has to merge wildcard lists.
        /// </summary>
        private static readonly List<BuffData>[] filteredBuffs;
        /// <summary>
        /// Member counts of the two enums minus one. These are the concrete values once the
        /// wildcard member is left out, and the index math treats them as 1..amount.
        /// </summary>
        private static readonly int contextAmount;
        private static readonly int targetEffectsAmount;
        
        /// <summary>
        /// One dictionary per concrete context at index context - 1, created lazily by
        /// CacheGameBuff. Its keys come from CalculateCacheKey.
        /// </summary>
        private static readonly Dictionary<long, GameBuff>[] calculationCache;
        
        /// <summary>
        /// Buffs whose IsTimeLimitedBuff was true when they were added or last updated. Scanned by
        /// GetShortestTimedBuff.
        /// </summary>
        private static readonly List<BuffData> timedBuffs = new List<BuffData>();

        /// <summary>
        /// Both arrays are sized from the enum lengths, so a member added to either enum resizes
        /// the grid and the cache with no other change here.
        /// </summary>
        static BuffModel()
        {
            contextAmount = Enum.GetValues(typeof(BuffContextType)).Length - 1;
            targetEffectsAmount = Enum.GetValues(typeof(BuffTargetType)).Length - 1;
            filteredBuffs = new List<BuffData>[contextAmount * targetEffectsAmount];
            calculationCache = new Dictionary<long, GameBuff>[contextAmount];
        }

        /// <summary>
        /// Removes every buff except three kinds: those with a negative id, those listed in
        /// idsToKeep and, when keepCoopHierarchy is set, those of the Alliance hierarchy. Ids are
        /// gathered first because removing from allBuffs while enumerating its values would throw.
        /// </summary>
        public static void ClearExceptList(HashSet<int> idsToKeep, bool keepCoopHierarchy)
        {
            List<int> buffsToRemove = new List<int>();
            
            foreach (BuffData data in allBuffs.Values)
            {
                if (data.Id < 0)
                {
                    continue;
                }

                if (idsToKeep.Contains(data.Id))
                {
                    continue;
                }

                if (data.Hierarchy == BuffHierarchyType.Alliance && keepCoopHierarchy)
                {
                    continue;
                }
                
                buffsToRemove.Add(data.Id);
            }

            for (int i = 0; i < buffsToRemove.Count; i++)
            {
                // Only the final removal notifies. A bulk clear therefore raises Version once and
                // dispatches at most one BuffChanged, for the last removed buff. If nothing
                // matches, neither happens.
                RemoveBuff(buffsToRemove[i], i == buffsToRemove.Count - 1);
            }
        }

        /// <summary>
        /// This clears the buckets, caches and timedBuffs, and it does not bump Version or raise
        /// BuffChanged.
        /// </summary>
        public static void Clear()
        {
            allBuffs.Clear();
            timedBuffs.Clear();
            // Buckets and cache dictionaries are emptied but kept allocated, so later adds and
            // cache writes reuse them.
            for (int i = 0; i < filteredBuffs.Length; i++)
            {
                if (filteredBuffs[i] != null)
                {
                    filteredBuffs[i].Clear();
                }
            }
            for (int i = 0; i < calculationCache.Length; i++)
            {
                if (calculationCache[i] != null)
                {
                    calculationCache[i].Clear();
                }
            }
        }
        
        /// <summary>
        /// If the id is already present, the old entry is first removed without notifying. The old
        /// instance thus leaves every bucket and the timed list before the new one is indexed under
        /// its own context and target.
        /// </summary>
        public static void SetNewBuff(BuffData buff, bool notifyAboutChange = true)
        {
            if (allBuffs.ContainsKey(buff.Id))
            {
                RemoveBuff(buff.Id, false);
            }
            
            allBuffs.Add(buff.Id,buff);

            if (buff.IsTimeLimitedBuff)
            {
                timedBuffs.Add(buff);
            }
            
            // Four placements follow. A concrete context and target fill one bucket. A concrete
            // context with AnyTarget fills that context's whole row. AnyContext with a concrete
            // target fills that target's column in every row. AnyContext with AnyTarget fills
            // every bucket.
            if (buff.Context > BuffContextType.AnyContext)
            {
                if (buff.TargetEffect > BuffTargetType.AnyTarget)
                {
                    // Example: if targetEffectsAmount were 4, context 2 and target 3 would give (2
                    // - 1) * 4 + (3 - 1) = 6.
                    int cacheId = (int)(buff.Context - 1) * targetEffectsAmount + (int)(buff.TargetEffect - 1);
                    List<BuffData> list = filteredBuffs[cacheId];
                    if (list == null)
                    {
                        list = new List<BuffData>(1);
                        filteredBuffs[cacheId] = list;
                    }
                    list.Add(buff);
                }
                else
                {
                    for (int i = 0; i < targetEffectsAmount; i++)
                    {
                        int cacheId = (int)(buff.Context - 1) * targetEffectsAmount + i;
                        List<BuffData> list = filteredBuffs[cacheId];
                        if (list == null)
                        {
                            list = new List<BuffData>(1);
                            filteredBuffs[cacheId] = list;
                        }
                        list.Add(buff);
                    }
                }
            }
            else
            {
                for (int c = 0; c < contextAmount; c++)
                {
                    if (buff.TargetEffect > BuffTargetType.AnyTarget)
                    {
                        int cacheId = c * targetEffectsAmount + (int)(buff.TargetEffect - 1);
                        List<BuffData> list = filteredBuffs[cacheId];
                        if (list == null)
                        {
                            list = new List<BuffData>(1);
                            filteredBuffs[cacheId] = list;
                        }
                        list.Add(buff);
                    }
                    else
                    {
                        for (int i = 0; i < targetEffectsAmount; i++)
                        {
                            int cacheId = c * targetEffectsAmount + i;
                            List<BuffData> list = filteredBuffs[cacheId];
                            if (list == null)
                            {
                                list = new List<BuffData>(1);
                                filteredBuffs[cacheId] = list;
                            }
                            list.Add(buff);
                        }
                    }
                }

            }

            // With false, Version stays the same and no listener hears of the add.
            if (notifyAboutChange)
            {
                Version++;
                if (buff.TypeId > 0)
                {
                    BuffChanged.Dispatch(buff.TypeId);
                }
            }
        }

        /// <summary>
        /// Unlike ClearExceptList, every removal here notifies, so Version rises once per removed
        /// buff and BuffChanged can fire several times. Matches are copied out first so that the
        /// dictionary is not modified during enumeration.
        /// </summary>
        public static void RemoveBuffsByHierarchy(BuffHierarchyType buffHierarchy)
        {
            List<BuffData> buffsToRemove = new List<BuffData>();
            foreach (BuffData b in allBuffs.Values)
            {
                if (b.Hierarchy == buffHierarchy)
                {
                    buffsToRemove.Add(b);
                }
            }

            for (int i = 0; i < buffsToRemove.Count; i++)
            {
                BuffData buff = buffsToRemove[i];
                RemoveBuff(buff.Id, true);
            }
        }

        /// <summary>
        /// Changes the values in place, so bucket membership stays as it was. Context and target
        /// are not re-indexed; the timed list follows the new time limit.
        /// </summary>
        public static void UpdateBuffValues(int buffId, int typeId, double factorMultiplication = 1, double factorAddition = 0, double addition = 0, double onTop = 0, bool notifyAboutChange = true, int remainingTime = 0, double factorAdditionMultiplication = 0, double factorAdditionMultiplicationTarget = 0)
        {
            if (allBuffs.TryGetValue(buffId,out BuffData buff))
            {
                buff.SetValues(factorMultiplication, factorAddition, addition, onTop, remainingTime, factorAdditionMultiplication, factorAdditionMultiplicationTarget);
                // The buff is always removed and re-added only while it is still time-limited.
                // This keeps timedBuffs free of duplicates and drops buffs whose time limit was
                // cleared.
                timedBuffs.Remove(buff);
                if (buff.IsTimeLimitedBuff)
                {
                    timedBuffs.Add(buff);
                }
                buff.SetTypeId(typeId);
                if (notifyAboutChange)
                {
                    Version++;
                    if (buff.TypeId > 0)
                    {
                        BuffChanged.Dispatch(buff.TypeId);
                    }
                }
            }
            else
            {
                // An unknown id only logs a warning. No buff is created and Version is unchanged.
                GGLog.LogWarning($"Could not update buff with id: {buffId}, because buff does not exists. Make sure to check if a buff exists before or add a new one", LogMessageType.BuffSystem);
            }
        }
        
        /// <summary>
        /// An id that is not present returns quietly. Otherwise the buff leaves the buckets through
        /// the same four-way placement that SetNewBuff used, and then leaves allBuffs and, if
        /// time-limited, timedBuffs.
        /// </summary>
        public static void RemoveBuff(int buffId, bool notifyAboutChange = true)
        {
            allBuffs.TryGetValue(buffId, out BuffData buff);
            if (buff == null)
            {
                return;
            }

            if (buff.Context > BuffContextType.AnyContext)
            {
                if (buff.TargetEffect > BuffTargetType.AnyTarget)
                {
                    int cacheId = (int) (buff.Context - 1) * targetEffectsAmount + (int) (buff.TargetEffect - 1);
                    List<BuffData> list = filteredBuffs[cacheId];
                    if (list != null)
                    {
                        list.Remove(buff);
                    }
                }
                else
                {
                    for (int i = 0; i < targetEffectsAmount; i++)
                    {
                        int cacheId = (int) (buff.Context - 1) * targetEffectsAmount + i;
                        List<BuffData> list = filteredBuffs[cacheId];
                        if (list == null)
                        {
                            continue;
                        }

                        list.Remove(buff);
                    }
                }
            }
            else
            {
                for (int c = 0; c < contextAmount; c++)
                {
                    if (buff.TargetEffect > BuffTargetType.AnyTarget)
                    {
                        int cacheId = c * targetEffectsAmount + (int) (buff.TargetEffect - 1);
                        List<BuffData> list = filteredBuffs[cacheId];
                        if (list == null)
                        {
                            continue;
                        }

                        list.Remove(buff);
                    }
                    else
                    {
                        for (int i = 0; i < targetEffectsAmount; i++)
                        {
                            int cacheId = c * targetEffectsAmount + i;
                            List<BuffData> list = filteredBuffs[cacheId];
                            if (list == null)
                            {
                                continue;
                            }

                            list.Remove(buff);
                        }
                    }
                }

            }

            allBuffs.Remove(buffId);

            if (buff.IsTimeLimitedBuff)
            {
                timedBuffs.Remove(buff);
            }

            if (notifyAboutChange)
            {
                Version++;
                if (buff.TypeId > 0)
                {
                    BuffChanged.Dispatch(buff.TypeId);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public static BuffData GetBuff(int id)
        {
            BuffData buff = null;
            allBuffs.TryGetValue(id,out buff);
            return buff;
        }
        
        /// <summary>
        /// Linear scan that returns null when nothing matches. When several buffs share a TypeId,
        /// the one returned depends on dictionary enumeration order.
        /// </summary>
        public static BuffData GetBuffDataByTypeId(int typeId)
        {
            foreach (BuffData buff in allBuffs.Values)
            {
                if (buff.TypeId == typeId)
                {
                    return buff;
                }
            }
            return null;
        }

        /// <summary>
        /// Wildcards are rejected because SetNewBuff has already copied wildcard buffs into every
        /// concrete bucket, so the result holds both specific and wildcard buffs for the pair. The
        /// list returned is the live bucket itself, and it is null if no buff ever landed in it.
        /// </summary>
        public static List<BuffData> GetBuffs(BuffContextType context, BuffTargetType buffTargetEffect)
        {
            if (context == BuffContextType.AnyContext || buffTargetEffect == BuffTargetType.AnyTarget)
            {
                throw new ArgumentException("Do not use any context or any target for requesting a buff list. The system is taking care of that any buff is added to every list.");
            }
            
            int cacheId = (int)(context - 1) * targetEffectsAmount + (int)(buffTargetEffect - 1);
            return filteredBuffs[cacheId];

        }

        /// <summary>
        /// Stores gameBuff in the context's dictionary under the packed key, creating the
        /// dictionary on first use. An existing entry with the same key is replaced. The context
        /// must be concrete, because the slot is context - 1.
        /// </summary>
        public static void CacheGameBuff(BuffContextType context, BuffHierarchyType hierarchy, int hierarchyId, BuffTargetType targetEffectType, int targetEffectId, 
            GameBuff gameBuff)
        {
            
            Dictionary<long, GameBuff> list = calculationCache[(int)context - 1];
            if (list == null)
            {
                list = new Dictionary<long, GameBuff>(10);
                calculationCache[(int)context - 1] = list;
            }
            
            long id = CalculateCacheKey((int)hierarchy, hierarchyId, (int)targetEffectType, targetEffectId);
            list[id] = gameBuff;
        }


        /// <summary>
        /// Returns null when the context has no dictionary yet or the key is absent. Otherwise it
        /// returns the stored instance itself, shared by every caller that reads this key.
        /// </summary>
        public static GameBuff GetCachedGameBuff(BuffContextType context, BuffHierarchyType hierarchy, int hierarchyId, BuffTargetType targetEffectType, int targetEffectId)
        {
            Dictionary<long, GameBuff> list = calculationCache[(int)context - 1];
            if (list == null)
            {
                return null;
            }

            long id = CalculateCacheKey((int)hierarchy, hierarchyId, (int)targetEffectType, targetEffectId);
            list.TryGetValue(id, out GameBuff buff);
            return buff;
        }

        /// <summary>
        /// Packs the four values into decimal digit fields. Example: hierarchy 2, id 7, target 3,
        /// target id 42 gives 200000000000000 + 700000000 + 3000000 + 42 = 200000703000042. The
        /// fields decode back only while the target id stays below 1,000,000, the target type below
        /// 100 and the hierarchy id below 1,000,000. Larger values spill into the next field.
        /// </summary>
        private static long CalculateCacheKey(int hierarchyType, int hierarchyid, int targetEffectType, int targetEffectId)
        {
            return (hierarchyType * 100000000000000L) +
                   (hierarchyid    * 100000000L) +
                   (targetEffectType * 1000000L) +
                   targetEffectId;
        }

        /// <summary>
        /// Removes all cached game buffs of the building hierarchy for the given building id.
        /// </summary>
        public static void ClearCacheFromBuilding(int buildingId)
        {
            int removed = 0;
            List<long> keysToRemove = new List<long>();
            for (int i = 0; i < calculationCache.Length; i++)
            {
                Dictionary<long, GameBuff> list = calculationCache[i];
                if (list != null)
                {
                    keysToRemove.Clear();
                    foreach (KeyValuePair<long, GameBuff> keyValuePair in list)
                    {
                        // Unpacks the key by dividing off the hierarchy part (key / 10^14) and
                        // then the hierarchy id ((key - type * 10^14) / 10^8). Entries whose
                        // hierarchy part is 5 and whose id equals buildingId are dropped in every
                        // context.
                        long hierarchyType = (keyValuePair.Key / 100000000000000L);
                        long hiearchy = ((keyValuePair.Key - hierarchyType * 100000000000000L) / 100000000L);
                        
                        if (hierarchyType == 5 && hiearchy == buildingId)
                        {
                            keysToRemove.Add(keyValuePair.Key);
                        }
                    }
                    
                    // Keys are removed only after the foreach ends, since a Dictionary throws if
                    // it changes during enumeration.
                    for (int j = 0; j < keysToRemove.Count; j++)
                    {
                        list.Remove(keysToRemove[j]);
                    }
                    removed += keysToRemove.Count;
                }
            }
        }
        
        /// <summary>
        /// Drops cached entries whose GameBuff.Version is at most Version - keepGenerations.
        /// Example: Version 10 with the default 3 gives 7, so entries stamped 7 or lower go and
        /// those stamped 8 to 10 stay.
        /// </summary>
        public static void ClearCacheFromOldVersion(int keepGenerations = 3)
        {
            int removed = 0;
            int oldestValidVersion = Version - keepGenerations;
            List<long> keysToRemove = new List<long>();
            for (int i = 0; i < calculationCache.Length; i++)
            {
                Dictionary<long, GameBuff> list = calculationCache[i];
                if (list != null)
                {
                    keysToRemove.Clear();
                    foreach (KeyValuePair<long, GameBuff> keyValuePair in list)
                    {
                        if (keyValuePair.Value.Version <= oldestValidVersion)
                        {
                            keysToRemove.Add(keyValuePair.Key);
                        }
                    }
                    
                    for (int j = 0; j < keysToRemove.Count; j++)
                    {
                        list.Remove(keysToRemove[j]);
                    }
                    removed += keysToRemove.Count;
                }
            }
        }

        /// <summary>
        /// Returns the timed buff with the smallest EndTimestamp, or null when timedBuffs is empty.
        /// The strict comparison keeps the earliest-listed buff on ties.
        /// </summary>
        public static BuffData GetShortestTimedBuff()
        {
            float time = float.MaxValue;
            BuffData shortestBuff = null;

            for (int i = 0; i < timedBuffs.Count; i++)
            {
                if (timedBuffs[i].EndTimestamp < time)
                {
                    shortestBuff = timedBuffs[i];
                    time = timedBuffs[i].EndTimestamp;
                }
            }

            return shortestBuff;
        }

        /// <summary>
        /// Writes one line per context slot with its entry count, or null for a dictionary never
        /// created. Slot i is printed as context i + 1.
        /// </summary>
        public static string PrintCacheAmount()
        {
            StringBuilder builder = new StringBuilder();
            
            builder.AppendLine("--- Buff Cache ---");
            for (int i = 0; i < calculationCache.Length; i++)
            {
                builder.AppendLine((BuffContextType)(i+1) + "[" + (calculationCache[i] != null? calculationCache[i].Count.ToString() : "null") + "]");
            }

            return builder.ToString();
        }
        
        public static string PrintCache()
        {
            StringBuilder builder = new StringBuilder();
            
            builder.AppendLine("--- Buff Cache ---");
            for (int i = 0; i < calculationCache.Length; i++)
            {
                builder.AppendLine("-------- " + (BuffContextType)(i + 1) + " --------");
                if (calculationCache[i] == null || calculationCache[i].Count == 0)
                {
                    builder.AppendLine("Empty");
                    builder.AppendLine();
                    continue;
                }
                foreach (KeyValuePair<long, GameBuff> keyValuePair in calculationCache[i])
                {
                    // Undoes CalculateCacheKey one field at a time. The third field is printed as
                    // TargetType and the fourth as TargetId.
                    long hierarchyType = (keyValuePair.Key / 100000000000000L);
                    long hiearchy = ((keyValuePair.Key - hierarchyType * 100000000000000L) / 100000000L);
                    long targetEffectBalancing = ((keyValuePair.Key - hierarchyType * 100000000000000L - hiearchy * 100000000L) / 1000000L);
                    long targetEffectType = (keyValuePair.Key - hierarchyType * 100000000000000L - hiearchy * 100000000L - targetEffectBalancing * 1000000L);

                    builder.Append("Key(");
                    builder.Append(keyValuePair.Key);
                    builder.Append(") --> ");
                    builder.Append("Hierarchy = ");
                    builder.Append((BuffHierarchyType) (int)hierarchyType);
                    builder.Append(", HierarcyhId = ");
                    builder.Append(hiearchy);
                    builder.Append(", TargetType = ");
                    builder.Append((BuffTargetType) (int) targetEffectBalancing);
                    builder.Append(", TargetId = ");
                    builder.Append(targetEffectType);
                    builder.Append(", BuffValues: ");
                    builder.Append(keyValuePair.Value);
                    builder.AppendLine();
                }
                builder.AppendLine();
            }

            return builder.ToString();
        }

        public static string PrintAllBuffs()
        {
            StringBuilder builder = new StringBuilder();
            
            builder.AppendLine("--- AllBuffs [Version: " + Version + "]---");
            foreach (KeyValuePair<int, BuffData> keyValuePair in allBuffs)
            {
                builder.AppendLine(keyValuePair.Value.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Sums the entries across every context dictionary and formats the total through
        /// Localize.Number.
        /// </summary>
        public static string PrintTotalCacheAmount()
        {
            int amount = 0;
            for (int i = 0; i < calculationCache.Length; i++)
            {
                if (calculationCache[i] != null)
                {
                    amount += calculationCache[i].Count;
                }
            }

            return Core.Localization.Localize.Number(amount, 0);
        }
        
        public static string PrintTotalBuffAmount()
        {
            return Core.Localization.Localize.Number(allBuffs.Count, 0);
        }
    }
}
