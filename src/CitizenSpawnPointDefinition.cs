/*
 * Stores per-building spawn point offsets in two serialized tables, one for residential buildings
 * and one for all others, each keyed by building id times 100000 plus stage. CitizenController
 * calls IsResidential to pick a table and TryGetValue for the local offset, while Set and Remove
 * edit the tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public sealed class SpawnPointDictionary : ASerializableDictionary<int, Vector2> {}

    [CreateAssetMenu(fileName = "CitizenSpawnPointDefinition", menuName = "Configurations/CitizenSpawnPointDefinition")]
    public sealed class CitizenSpawnPointDefinition : ScriptableObject
    {
        [SerializeField]
        private SpawnPointDictionary residentalSpawnPoints;
        [SerializeField]
        private SpawnPointDictionary nonResidentalSpawnPoints;
        /// <summary>
        /// Packs id and stage into one key: id 42 at stage 3 gives 4200003. Keys stay distinct only
        /// while stage is below 100000, and the product fits an int only for ids up to 21474.
        /// </summary>
        private const int fixedFactor = 100000;

        /// <summary>
        /// Membership in the residential table alone decides the category, so a building listed in
        /// neither table counts as non-residential.
        /// </summary>
        public bool IsResidential(int buildingXmlId, int stage)
        {
            int key = buildingXmlId * fixedFactor + stage;
            return residentalSpawnPoints.ContainsKey(key);
        }

        /// <summary>
        /// Keys by VisualLevel; on a miss the offset is IntVector2.zero and false is returned, so
        /// callers can use the offset either way.
        /// </summary>
        public bool TryGetValue(BuildingData buildingData, out IntVector2 gridPosition, bool isResidential)
        {
            SpawnPointDictionary dictionary = isResidential ? residentalSpawnPoints : nonResidentalSpawnPoints;
            int key = buildingData.XmlId * fixedFactor + buildingData.VisualLevel;
            bool hasKey = dictionary.TryGetValue(key, out Vector2 spawnPoint);
            gridPosition = hasKey ? new IntVector2(spawnPoint.x, spawnPoint.y) : IntVector2.zero;
            return hasKey;
        }

        // Add or update the entry keyed by the building catalogue ID and stage
        public void Set(int buildingXmlId, int stage, Vector2 gridPosition, bool isResidential)
        {
            SpawnPointDictionary dictionary = isResidential ? residentalSpawnPoints : nonResidentalSpawnPoints;
            int key = buildingXmlId * fixedFactor + stage;
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = gridPosition;
            }
            else
            {
                dictionary.Add(key, gridPosition);
            }
        }

        // Remove an entry from the dictionary
        public void Remove(int buildingXmlId, int stage, bool isResidential)
        {
            // Missing keys are ignored, so removing the same entry twice changes nothing.
            SpawnPointDictionary dictionary = isResidential ? residentalSpawnPoints : nonResidentalSpawnPoints;
            int key = buildingXmlId * fixedFactor + stage;
            if (dictionary.ContainsKey(key))
            {
                dictionary.Remove(key);
            }
        }
    }
}
