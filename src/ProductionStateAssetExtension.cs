/*
 * Maps a production state to a name suffix, for example Half gives "_Middle"; any state without a
 * case gives an empty string.
 */
using UnityEngine;

namespace PELSALIA.AoK
{

    public static class ProductionStateAssetExtension
    {
        public static string GetAssetSuffix(this ProductionState state)
        {
            switch (state)
            {
                case ProductionState.Started:
                    return "_Start";
                case ProductionState.Half:
                    return "_Middle";
                case ProductionState.Done:
                    return "_End";
                default:
                    return string.Empty;
            }
        }
    }
}
