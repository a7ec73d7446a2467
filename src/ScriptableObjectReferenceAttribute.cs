/*
 * Field-only marker PropertyAttribute applied to ScriptableObjectReference's name field. It
 * carries no data.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ScriptableObjectReferenceAttribute : PropertyAttribute
    {
    }
}
