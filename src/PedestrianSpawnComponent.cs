/*
 * Registers this object's serialized pedestrians with PedestrianService when it starts and removes
 * them when it is destroyed. In the editor, when the object is selected, it draws each
 * pedestrian's route as spheres at the waypoints, joined by lines, in a color seeded from the
 * instance id. PedestrianWaypoint holds each stop's offset, sorting order, timing and scale.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PedestrianSpawnComponent : MonoBehaviour
    {
        [SerializeField] private Pedestrian[] pedestrians;

        public void Start()
        {
            for (var i = 0; i < pedestrians.Length; i++)
            {
                var pedestrian = pedestrians[i];
                PedestrianService.AddPedestrian(pedestrian);
            }
        }

        public void OnDestroy()
        {
            for (var i = 0; i < pedestrians.Length; i++)
            {
                var pedestrian = pedestrians[i];
                PedestrianService.RemovePedestrian(pedestrian);
            }
        }

        public void OnDrawGizmosSelected()
        {
            if (pedestrians == null || pedestrians.Length == 0)
            {
                return;
            }
            // The seed grows by i on each pass, so pedestrians 0, 1 and 2 get seeds id, id+1 and
            // id+3, which gives each route a distinct color.
            var seed = GetInstanceID();
            for (var i = 0; i < pedestrians.Length; i++)
            {
                var pedestrian = pedestrians[i];
                var position = pedestrian.Parent.position;
                seed += i;
                Gizmos.color =
                    new Color(
                        0.75f + Mathf.Sin(seed * 30) * 0.25f,
                        0.75f + Mathf.Cos(seed * 60) * 0.25f,
                        0.75f + Mathf.Tan(seed * 90) * 0.25f);
                for (var k = 0; k < pedestrian.Waypoints.Length; k++)
                {
                    // The last waypoint pairs with itself. Its distance is zero, so only its
                    // sphere is drawn.
                    var nextIndex = Mathf.Min(pedestrian.Waypoints.Length - 1, k + 1);
                    var waypoint = pedestrian.Waypoints[k];
                    var nextWaypoint = pedestrian.Waypoints[nextIndex];
                    // Waypoint positions are offsets from the pedestrian's parent transform.
                    var pos = waypoint.Position + position;
                    var nextPos = nextWaypoint.Position + position;
                    var deltaPos = nextPos - pos;
                    var distance = deltaPos.magnitude;
                    deltaPos.Normalize();
                    Gizmos.DrawSphere(pos, 0.08f);
                    if (distance > 0)
                    {
                        Gizmos.DrawLine(pos, nextPos);
                    }
                }
            }
        }
    }

    [Serializable]
    public class PedestrianWaypoint
    {
        [SerializeField] private Vector3 position;
        [SerializeField] private int sortingOrder;
        /// <summary>
        /// The defaults are a duration of 2, a delay of 0.25 and a scale of 1. They apply until
        /// they are changed in the inspector.
        /// </summary>
        [SerializeField] private float duration = 2f;
        [SerializeField] private float delay = 0.25f;
        [SerializeField] private float scale = 1f;

        public Vector3 Position => position;
        public float Duration => duration;
        public float Delay => delay;
        public int SortingOrder => sortingOrder;
        public float Scale => scale;
    }
}
