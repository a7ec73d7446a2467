/*
 * A ScriptableObject asset, created from the Configurations menu, that stores a serialized
 * string-to-string mapping and exposes it as a Dictionary through Dict. The nested non-generic
 * subclass gives the serialized field a concrete type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
  [System.Serializable]
  [CreateAssetMenu(fileName = "AssetBundleMapping", menuName = "Configurations/AssetBundleMapping")]
  public sealed class AssetBundleMapping : ScriptableObject
  {
    public Dictionary<string, string> Dict => mapping.Dictionary;
    
    [SerializeField]
    private Asset2Bundle mapping = new Asset2Bundle ();
    
    [System.Serializable]
    private class Asset2Bundle : ASerializableDictionary<string, string> {}                
  }
}
