using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The library improvements ("books") the player owns, by improvement id with their level.
    /// </summary>
    public static class LibraryService
    {
        /// <summary>
        /// Raised after a change made with notify set.
        /// </summary>
        public static event Action BooksChanged;

        private static readonly Dictionary<int, int> books = new Dictionary<int, int>();

        public static void ClearBooks(bool notify)
        {
            books.Clear();
            if (notify)
            {
                BooksChanged.Dispatch();
            }
        }

        /// <summary>
        /// Level of a book, 0 when the player has none.
        /// </summary>
        public static int GetLevelOfBook(int improvementId)
        {
            books.TryGetValue(improvementId, out int level);
            return level;
        }

        public static void AddBook(int improvementId, int level, bool notify)
        {
            books[improvementId] = level;
            if (notify)
            {
                BooksChanged.Dispatch();
            }
        }
    }
}
