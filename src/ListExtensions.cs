using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Stack and queue use of a list: Push puts an item at index 0 (the top), Enqueue appends it,
    /// Dequeue takes index 0.
    /// </summary>
    public static class ListExtensions
    {
        public static void Push<T>(this List<T> list, T item)
        {
            list.Insert(0, item);
        }

        public static void Enqueue<T>(this List<T> list, T item)
        {
            list.Add(item);
        }

        /// <summary>
        /// Throws on an empty list, like Queue.Dequeue.
        /// </summary>
        public static T Dequeue<T>(this List<T> list)
        {
            T item = list[0];
            list.RemoveAt(0);
            return item;
        }
    }
}
