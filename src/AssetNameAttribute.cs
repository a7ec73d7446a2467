/*
 * Field-only Unity property attribute with no members, used purely as a marker.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
  [AttributeUsage(AttributeTargets.Field)]
  public class AssetNameAttribute : PropertyAttribute
  {
    public AssetNameAttribute()
    {
      
    }
  }
}
