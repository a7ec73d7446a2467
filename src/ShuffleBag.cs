using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Random draws without repetition: Next hands out every added item once, in random order,
    /// before the bag starts over. An empty bag returns the default value.
    /// </summary>
    public class ShuffleBag<T>
    {
        readonly List<T> items;
        readonly System.Random random;
        int cursor = -1;

        public ShuffleBag(int capacity, int seed)
        {
            items = new List<T>(capacity);
            random = new System.Random(seed);
        }

        public void Add(T item)
        {
            items.Add(item);
            // Adding starts a new round that includes the new item.
            cursor = items.Count - 1;
        }

        public T Next()
        {
            if (items.Count == 0)
            {
                return default(T);
            }

            if (cursor < 0)
            {
                cursor = items.Count - 1;
            }

            // The drawn item is swapped behind the cursor, out of the rest of this round.
            int index = random.Next(cursor + 1);
            T item = items[index];
            items[index] = items[cursor];
            items[cursor] = item;
            cursor--;
            return item;
        }
    }
}
