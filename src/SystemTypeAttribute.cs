/*
 * Field-only Unity property attribute without members, acting as a marker.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
  [AttributeUsage(AttributeTargets.Field)]
  public class SystemTypeAttribute : PropertyAttribute
  {
    public SystemTypeAttribute()
    {
      
    }
  }
}
