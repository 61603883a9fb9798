using System;
using System.Collections.Generic;

namespace Calculator.Common.Extensions
{
    internal static class EnumerableExtensions
    {
        public static void ForEachM<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var obj in source)
                action(obj);
        }

        /// <summary>
        /// Performs the specified action on each element of the IEnumerable and returns the number of elements in that IEnumerable.
        /// </summary>
        public static int ForEachM<T>(this IEnumerable<T> list, Action<T, int> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            // count doubles as the zero-based index passed to action. An empty source returns 0
            // without calling action.
            int count = 0;
            foreach (T item in list)
            {
                action(item, count++);
            }
            return count;
        }
    }
}
