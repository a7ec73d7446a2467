/*
 * Manages one orc figure on the iso map whose prefab loads asynchronously. Spawn records the plot
 * position and skin, then either starts loading or, if the asset is already loaded, places the
 * figure at once. When loading finishes, the figure is placed only if it is still spawned. Despawn
 * hides a loaded figure. Destroy removes its game object and clears the flags, so a later Spawn
 * loads the asset again.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class OrcHunt
    {
        private static readonly Vector3 DefaultIsoSize = new Vector3(2.0f, 2.0f, 2.0f);

        private IsoCharacterComponent IsoCharacterComponent;
        
        private bool IsAssetLoaded;
        private bool IsSpawned;

        private IntVector2 Position;

        /// <summary>
        /// With integer bounds Unity's Random.Range excludes the maximum, so each read yields -2,
        /// -1, 0 or 1, drawn fresh on every access.
        /// </summary>
        private float SpawnPositionVariation => UnityEngine.Random.Range(-2, 2);

        public string UsedSkin { get; private set; }

        public int ExpansionId { get; set; }
        
        /// <summary>
        /// Reads the component's transform; before the asset has loaded, the plot's centre.
        /// </summary>
        public Vector3 WorldPosition => IsoCharacterComponent != null ? IsoCharacterComponent.transform.position : IsoTools.IsoWorld.Instance.IsoToScreen(new Vector3(Position.x + 4.5f, Position.y + 4.5f));

        public void Spawn(IntVector2 position, string skin)
        {
            Position = position;
            UsedSkin = skin;
            IsSpawned = true;
            
            if (!IsAssetLoaded)
            {
                LoadAsset();
            }
            else
            {
                SetupIsoObject();
            }
        }

        /// <summary>
        /// Clearing IsSpawned first stops a still-pending load from placing the figure when it
        /// arrives.
        /// </summary>
        public async Task Despawn()
        {
            IsSpawned = false;
            
            if (IsAssetLoaded)
            {
                await IsoCharacterComponent.Hide(0.5f);
            }
        }

        public void Destroy()
        {
            if (IsoCharacterComponent != null)
            {
                if (IsoCharacterComponent.gameObject != null) 
                    UnityEngine.Object.Destroy(IsoCharacterComponent.gameObject);
                else
                    UnityEngine.Object.Destroy(IsoCharacterComponent);
            }
            
            IsoCharacterComponent = null;
            IsSpawned = false;
            IsAssetLoaded = false;
        }
        
        private void LoadAsset()
        {
            // On failure only a warning is logged, leaving IsAssetLoaded false so the figure does
            // not appear.
            AssetBundleService.Get<GameObject>(UsedSkin).Then(
                InstantiateIsoOrc,
                (ex) => 
                {
                    GGLog.LogWarning("Could not load orc asset!", LogMessageType.Assets);
                    return;
                });
        }
        
        private void InstantiateIsoOrc(GameObject prefab)
        {
            var gameObject = UnityEngine.Object.Instantiate(prefab);
            
            IsoCharacterComponent = gameObject.GetComponent<IsoCharacterComponent>();
            IsAssetLoaded = true;
            
            if (IsSpawned)
            {
                SetupIsoObject();
            }
        }
        
        private void SetupIsoObject()
        {
            IsoCharacterComponent.size = DefaultIsoSize;
            // Centres on the plot with an offset of 4.5 and jitters each axis separately; for a
            // plot at (10, 20), x falls in 12.5 to 15.5 and y in 22.5 to 25.5.
            IsoCharacterComponent.tilePosition = new Vector3(Position.x + 4.5f + SpawnPositionVariation, Position.y + 4.5f + SpawnPositionVariation, IsoCharacterComponent.tilePositionZ);
            
            // Faces back right when the placed figure's world x is positive, otherwise back left.
            var direction = (CitizenDirectionType) (WorldPosition.x > 0 ? CitizenDirectionType.BackRight : CitizenDirectionType.BackLeft);
            
            IsoCharacterComponent.SetDirection(direction);
            IsoCharacterComponent.Show();
        }
    }
}
