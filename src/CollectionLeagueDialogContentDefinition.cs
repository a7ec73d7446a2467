/*
 * An editor-created asset that maps each league event type to its character image and to its
 * localized title, description, progress-instruction and finished-description ids.
 * CollectionLeagueDialogContent looks up entries by type when it displays an event. IsAssetValid
 * lets asset validation reject a list that repeats an event type.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using ElroRia.Moonshots.Shared;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(menuName = "UI Definitions/Collection League Dialog")]
    public class CollectionLeagueDialogContentDefinition : ScriptableObject, IValidateAssetCallbackReceiver
    {
        [Serializable]
        public class CollectionLeagueInfo
        {
            public FarmEventsType EventType;

            [SerializeField]
            public Sprite CharacterImage;

            [SerializeField]
            [LocalizedString]
            public string LeagueTitleId;

            [SerializeField]
            [LocalizedString]
            public string LeagueDescriptionId;

            [SerializeField]
            [LocalizedString]
            public string LeagueProgressInstructionsId;

            [SerializeField]
            [LocalizedString]
            public string LeagueDescriptionFinishedId;
        }

        [SerializeField]
        private CollectionLeagueInfo[] leagueInfoList;

        /// <summary>
        /// A linear scan that returns the first entry whose EventType matches, or null when none
        /// does; callers must handle null.
        /// </summary>
        public CollectionLeagueInfo GetLeagueForEventType(FarmEventsType eventType)
        {
            for (int i = 0; i < leagueInfoList.Length; i++)
            {
                CollectionLeagueInfo info = leagueInfoList[i];

                if (info.EventType == eventType)
                {
                    return info;
                }
            }

            return null;
        }

        public bool IsAssetValid(out string errorEncountered)
        {
            // HashSet.Add returns false for a type already seen, so the first repeated type is
            // reported and the check stops there.
            HashSet<FarmEventsType> hashSet = new HashSet<FarmEventsType>();
            foreach (CollectionLeagueInfo info in leagueInfoList)
            {
                if (!hashSet.Add(info.EventType))
                {
                    errorEncountered = "Elements are duplicated for event types, first duplicate is " + info.EventType;
                    return false;
                }
            }

            errorEncountered = null;
            return true;
        }
    }
}
