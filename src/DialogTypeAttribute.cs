/*
 * Empty marker attribute for fields, built on PropertyAttribute for inspectors.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class DialogTypeAttribute : PropertyAttribute
    {
    }
}
