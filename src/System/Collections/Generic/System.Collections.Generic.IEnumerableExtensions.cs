/*
 * Enumeration helpers: ForEach runs an action on each element in order, and the three-argument
 * Where searches a tree, yielding each node that matches a predicate and then descending into the
 * children a selector returns. Argument checks sit in Where, while the lazy walk sits in
 * InternalWhere.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Collections.Generic
{
    public static class IEnumerableExtensions
    {
        [SuppressMessage("Microsoft.Design", "CA1062")]
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            if (source == null || action == null)
            {
                throw new ArgumentNullException(source == null ? "source" : "action");
            }

            foreach (TSource current in source)
            {
                action(current);
            }
        }

        /// <summary>
        /// Because InternalWhere is an iterator, keeping it separate makes null arguments throw at
        /// the call rather than at first enumeration.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062")]
        public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, IEnumerable<TSource>> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            return InternalWhere(source, predicate, selector);
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        internal static IEnumerable<TSource> InternalWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, IEnumerable<TSource>> selector)
        {
            foreach (TSource item in source)
            {
                if (predicate(item))
                {
                    yield return item;
                }

                // The selector runs for every item, matched or not, so children of non-matching
                // items are still searched; a null result means no children. E.g. A (match) with
                // child B (no match) with child C (match) yields A then C.
                var innerSource = selector(item);
                if (innerSource != null)
                {
                    // Recurses through the public Where, so arguments are checked again at each
                    // level and items come out depth-first in pre-order.
                    foreach (var innerItem in innerSource.Where(predicate, selector))
                    {
                        if (predicate(innerItem))
                        {
                            yield return innerItem;
                        }
                    }
                }
            }
        }
    }
}
