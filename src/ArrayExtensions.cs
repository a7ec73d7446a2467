using System;

namespace PELSALIA.AoK
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies length items starting at startIndex into a new array.
        /// </summary>
        public static T[] CreateSubArray<T>(this T[] array, int startIndex, int length)
        {
            T[] subArray = new T[length];
            Array.Copy(array, startIndex, subArray, 0, length);
            return subArray;
        }
    }
}
