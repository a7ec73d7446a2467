/*
 * Keeps the scene's orc figures in step with OrcHuntService events while enabled. A spawn event
 * takes an OrcHunt from the pool for the configured skin, or creates one, and places it at the
 * expansion's position. A collect event drops a coin pellet at the figure, waits for it to hide,
 * then returns it to the pool keyed by its skin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class OrcHuntController : MonoBehaviour
    {
        [SerializeField]
        private string OrcIsoMapObject;
        
        /// <summary>
        /// Pools are keyed by skin name, so a reused figure already carries a matching loaded
        /// asset.
        /// </summary>
        private readonly Dictionary<string, Stack<OrcHunt>> Pools = new Dictionary<string, Stack<OrcHunt>>(1);
        /// <summary>
        /// Active figures, searched by expansion id when a collection arrives.
        /// </summary>
        private readonly List<OrcHunt> Instances = new List<OrcHunt>();

        private void OnEnable()
        { 
            SceneInfoService.Register<OrcHuntController>(this);
            OrcHuntService.OrcHuntSpawned += OnOrcHuntSpawned;
            OrcHuntService.OrcHuntCollected += OnOrcHuntCollected;
        }

        private void OnDisable()
        { 
            SceneInfoService.Remove<OrcHuntController>();
            OrcHuntService.OrcHuntSpawned -= OnOrcHuntSpawned;
            OrcHuntService.OrcHuntCollected -= OnOrcHuntCollected;
        }

        private void OnOrcHuntSpawned(int expansionId)
        {
            Spawn(expansionId);
        }

        /// <summary>
        /// As an async void event handler it returns at the await, leaving the figure in Instances
        /// until Despawn completes.
        /// </summary>
        private async void OnOrcHuntCollected(int expansionId)
        {
            var orcHunt = Instances.Find(instance => instance.ExpansionId == expansionId);
            
            RewardPelletsService.DropPellet(
                "CoinsIcn",
                OrcHuntService.GetCollectionReward,
                orcHunt.WorldPosition,
                null,
                false,
                false
            );

            await orcHunt.Despawn();

            Instances.Remove(orcHunt);

            if (!Pools.TryGetValue(orcHunt.UsedSkin, out var pool))
            {
                pool = new Stack<OrcHunt>(1);
                
                Pools.Add(orcHunt.UsedSkin, pool);
            }

            pool.Push(orcHunt);
        }

        /// <summary>
        /// Destroys the active figures only; pooled ones are kept.
        /// </summary>
        public void ClearAll()
        {
            for (var i = 0; i < Instances.Count; i++)
            {
                Instances[i].Destroy();
            }
            
            Instances.Clear();
        }

        private void Spawn(int expansionId)
        {
            OrcHunt orcHunt;

            // Try grab from pool
            if (Pools.TryGetValue(OrcIsoMapObject, out var pool) && pool.Count > 0)
            {
                orcHunt = pool.Pop();
            }
            else
            {
                orcHunt = new OrcHunt();
            }
            
            orcHunt.ExpansionId = expansionId;
            Instances.Add(orcHunt);
            
            var expansionPosition = ExpansionService.GetExpansionPosition(expansionId);
            orcHunt.Spawn(expansionPosition, OrcIsoMapObject);
        }
    }
}
