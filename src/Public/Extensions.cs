/*
 * Helpers for ObservableCollection that wrap a sequence, add items one at a time, and remove every
 * item that matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AutoWriteTechnic.Public
{
    public static class Extensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        public static void RemoveALL<T>(this ObservableCollection<T> collection, Func<T, bool> match)
        {
            // Matches are copied by ToList first, because removing while the Where query still
            // enumerates the collection would throw InvalidOperationException.
            foreach (T item in collection.Where(match).ToList())
            {
                collection.Remove(item);
            }
        }
    }
}
