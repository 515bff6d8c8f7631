/*
 * Provides Select, Where, Count and ToArray as extension methods on IEnumerable. Select and Where
 * are iterator blocks, so nothing runs until their result is enumerated. Their selector or
 * predicate then runs once per item on each enumeration. Count and ToArray read the sequence at
 * once.
 */
using System;
using System.Collections.Generic;

namespace Sticky.Utils.SLinq
{
    public static class SLinqExtensions
    {
        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            foreach (TSource item in source)
            {
                yield return selector(item);
            }
        }

        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
            {
                if (predicate(item))
                    yield return item;
            }
        }

        public static int Count<T>(this IEnumerable<T> source)
        {
            // An ICollection already knows its size, so no walk is needed; any other sequence is
            // enumerated in full, which runs any lazy Select or Where behind it.
            ICollection<T> collection = source as ICollection<T>;
            if (collection != null)
                return collection.Count;
            int count = 0;
            foreach (T item in source)
                count++;
            return count;
        }

        public static T[] ToArray<T>(this IEnumerable<T> source)
        {
            // Buffers the items in a List first, then copies them into an array of exactly Count
            // length.
            return new List<T>(source).ToArray();
        }
    }
}
