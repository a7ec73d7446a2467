/*
 * Static event hub that asks a listening controller to show or hide particles. Showing at a
 * building converts its grid position and footprint to screen space and centres the effect on the
 * footprint, then raises ParticleAdded with the building id. Particles show only when the
 * animations setting is on, except the boost-acre type, which always shows. Hiding raises events
 * either by id and type or for all particles at once.
 */
using System;
using Core;
using Core.Localization;
using IsoTools;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class ParticleService
    {
        public static event Action<int, ParticleType, Vector3> ParticleAdded;
        public static event Action<int, ParticleType> ParticleRemoved;
        public static event Action ParticleAllRemoved;

        public static void ShowParticle(BuildingData building, ParticleType particleType)
        {
            if (building != null && IsoWorld.Instance != null)
            {
                Vector3 position = IsoWorld.Instance.IsoToScreen(new Vector3(building.GridPosition.x, building.GridPosition.y));
                // A rotated building swaps its X and Y extents, so the footprint matches the
                // rotation.
                var extends = building.IsRotated
                                          ? new Vector3(building.YExtent, building.XExtent)
                                          : new Vector3(building.XExtent, building.YExtent);

                var extendPos = IsoWorld.Instance.IsoToScreen(extends);

                // Adding half the screen-space extent places the effect at the middle of the
                // footprint rather than at the grid position.
                position.x = position.x + (extendPos.x * 0.5f);
                position.y = position.y + (extendPos.y * 0.5f);

                ShowParticle(building.BuildingId, particleType, position);
            }
        }

        public static void ShowParticle(int id, ParticleType particleType, Vector3 position)
        {
            if (SettingsModel.GetSetting(GameSettings.SettingsAnimations) || particleType==ParticleType.BoostAcre)
            {
                ParticleAdded.Dispatch(id, particleType, position);
            }
        }

        public static void HideParticle(int id, ParticleType particleType)
        {
            ParticleRemoved.Dispatch(id, particleType);
        }

        public static void HideAllParticles()
        {
            ParticleAllRemoved.Dispatch();
        }
    }
}
