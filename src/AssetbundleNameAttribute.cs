/*
 * Field-only Unity property attribute without members, serving only as a marker.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
  [AttributeUsage(AttributeTargets.Field)]
  public class AssetbundleNameAttribute : PropertyAttribute
  {
    public AssetbundleNameAttribute()
    {

    }
  }
}
