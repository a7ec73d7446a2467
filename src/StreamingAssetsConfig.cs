/*
 * Stores a list of streaming-asset bundle names as a ScriptableObject and, when asked to prepare
 * the asset, always reports that nothing needs adjusting.
 */
using System.Collections.Generic;
using QuabetoStudios.Moonshots.Shared;
using JetBrains.Annotations;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu( fileName = "StreamingAssetsConfiguration", menuName = "Configurations/Streaming Assets" )]
    public sealed class StreamingAssetsConfig : ScriptableObject, IPrepareAssetCallbackReceiver
    {
        public List<string> StreamingAssetBundleNames = new List<string>();


        public PrepareAssetResult OnPrepareAsset() => PrepareAssetResult.NoAdjustmentsNecessary;
    }
}
