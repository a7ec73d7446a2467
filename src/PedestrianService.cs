/*
 * Hands out random pedestrian looks and directions and broadcasts each pedestrian's lifecycle
 * through static events. The static constructor builds the look pools and caches every direction
 * value once. AddPedestrian assigns a look from the pool that matches the pedestrian's group.
 * PedestrianCompleteMovement chooses by wrap mode whether a pedestrian is removed, updated, left
 * in place or re-added with a new look.
 */
using System;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace PELSALIA.AoK
{
    public static class PedestrianService
    {
        public static event Action<Pedestrian> PedestrianAdded;
        public static event Action<Pedestrian> PedestrianUpdated;
        public static event Action<Pedestrian> PedestrianRemoved;

        private static PedestrianDirectionType[] directions;

        private static readonly PedestrianType[] normalPedestrians;
        private static readonly PedestrianType[] workerPedestrians;

        static PedestrianService()
        {
            normalPedestrians = new[]
            {
                PedestrianType.FatMan,
                PedestrianType.ManCane,
                PedestrianType.WomanPink,
                PedestrianType.WomanRed,
                PedestrianType.ManThin
            };

            workerPedestrians = new[]
            {
                PedestrianType.WorkerManFat,
                PedestrianType.WorkerManThin,
                PedestrianType.WorkerWomanFat,
                PedestrianType.WorkerWomanThin
            };

            SetDirections();

        }

        private static void SetDirections()
        {
            // Enum.GetValues is cached here once so that GetRandomDirection does not call it every
            // time.
            var data = Enum.GetValues(typeof(PedestrianDirectionType));
            directions = new PedestrianDirectionType[data.Length];

            var pos = 0;
            foreach (var dir in data)
            {
                directions[pos] = (PedestrianDirectionType) dir;
                pos++;
            }
        }

        public static void AddPedestrian(Pedestrian pedestrian)
        {
            // A look is chosen on every add, so a pedestrian that is re-added can come back with a
            // different look.
            pedestrian.Type = GetRandomPedestrian(pedestrian.Group);

            PedestrianAdded?.Dispatch(pedestrian);
        }

        public static void RemovePedestrian(Pedestrian pedestrian)
        {
            PedestrianRemoved?.Dispatch(pedestrian);
        }

        public static void PedestrianCompleteMovement(Pedestrian pedestrian)
        {
            switch (pedestrian.Mode)
            {
                // Once removes the pedestrian, Clamp leaves it where it stopped, and Loop and
                // PingPong only raise an update. Default removes the pedestrian and adds it again,
                // which also rerolls its look.
                case PedestrianWrapMode.Once:
                    RemovePedestrian(pedestrian);
                    break;
                case PedestrianWrapMode.Clamp:
                    break;
                case PedestrianWrapMode.Loop:
                    PedestrianUpdated?.Dispatch(pedestrian);
                    break;
                case PedestrianWrapMode.Default:
                    RemovePedestrian(pedestrian);
                    AddPedestrian(pedestrian);
                    break;
                case PedestrianWrapMode.PingPong:
                    PedestrianUpdated?.Dispatch(pedestrian);
                    break;
                default:
                    break;
            }
        }

        public static PedestrianDirectionType GetRandomDirection()
        {
            // The integer overload of Random.Range excludes the maximum, so the index always falls
            // within the array.
            var index = UnityEngine.Random.Range(0, directions.Length);
            return directions[index];
        }

        private static PedestrianType GetRandomPedestrian(PedestrianGroupType group)
        {
            // Any group other than Worker draws from the normal pool.
            if (group != PedestrianGroupType.Worker)
            {
                var index = UnityEngine.Random.Range(0, normalPedestrians.Length);
                return normalPedestrians[index];
            }

            {
                var index = UnityEngine.Random.Range(0, workerPedestrians.Length);
                return workerPedestrians[index];
            }
        }
    }
}
