/*
 * Field-only marker attribute deriving from Unity's PropertyAttribute, so an editor property
 * drawer can target it. It carries no data.
 */
using System;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DialogContentReferenceAttribute : UnityEngine.PropertyAttribute
    {
    }
}
