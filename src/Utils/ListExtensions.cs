/*
 * Returns the positions of every element matching a predicate, in ascending order; an empty list
 * or no match gives an empty list.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public static class ListExtensions
    {
        public static List<int> IndexesWhere<T>(this List<T> list, Predicate<T> match)
        {
            List<int> indexes = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    indexes.Add(i);
                }
            }
            return indexes;
        }
    }
}
