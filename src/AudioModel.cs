/*
 * Static, process-wide holder for audio settings: the collection names, music and interaction
 * on/off flags, and the loaded collections. It contains no logic, and values default to null or
 * false until set.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class AudioModel
    {
        public static string MusicCollectionName
        {
            get;
            set;
        }

        public static string InteractionCollectionName
        {
            get;
            set;
        }

        public static bool IsMusicActive
        {
            get;
            set;
        }

        public static bool IsInteractionActive
        {
            get;
            set;
        }

        public static AudioCollection MusicCollection
        {
            get;
            set;
        }

        public static InteractionSoundsConfiguration InteractionCollection
        {
            get;
            set;
        }
    }
}
