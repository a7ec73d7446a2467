/*
 * Serializable per-pedestrian configuration edited in the inspector: the waypoint path, its wrap
 * mode, spawn delay, fade duration, group and the Transform to parent under, exposed read-only to
 * the code that animates it.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [System.Serializable]
    public class Pedestrian
    {
        [SerializeField] private float fadeDuration;
        [SerializeField] private PedestrianGroupType group;
        [SerializeField] private Transform parent;
        [SerializeField] private float spawnDelay;
        [SerializeField] private PedestrianWaypoint[] waypoints;
        [SerializeField] private PedestrianWrapMode wrapMode;

        public PedestrianWaypoint[] Waypoints => waypoints;
        public Transform Parent => parent;
        public float FadeDuration => fadeDuration;
        public PedestrianWrapMode Mode => wrapMode;
        /// <summary>
        /// Type is the only property settable from code; the controller uses it to pick the pool a
        /// pedestrian is drawn from.
        /// </summary>
        public PedestrianType Type { get; set; }
        public PedestrianGroupType Group => group;
        public float SpawnDelay => spawnDelay;
    }
}
