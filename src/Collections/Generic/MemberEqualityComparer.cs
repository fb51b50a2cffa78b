/*
 * Compares values of T by a single member picked by a selector delegate instead of by the values
 * themselves, so collections and LINQ operators can treat items with equal selected members as
 * duplicates. Instances are created only through the static Default factory, which rejects a null
 * selector.
 */
using System;
using System.Collections.Generic;

namespace Galvetix.Collections.Generic
{
    public sealed class MemberEqualityComparer<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// Picks the member used for both equality and hashing; Equals and GetHashCode must apply
        /// the same selector so equal items share a hash.
        /// </summary>
        private Func<T, Object> selector;

        private MemberEqualityComparer(Func<T, Object> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }
            this.selector = selector;
        }

        private MemberEqualityComparer()
        {
        }

        public static MemberEqualityComparer<T> Default(Func<T, Object> selector)
        {
            return new MemberEqualityComparer<T>(selector);
        }

        public bool Equals(T x, T y)
        {
            // Same reference, including two nulls, is equal; otherwise both must be non-null and
            // their selected values equal under the static object.Equals, so two null selections
            // count as equal.
            return ReferenceEquals(x, y)
                   || ((x != null
                        && y != null)
                       && Equals(selector(x), selector(y)));
        }

        public int GetHashCode(T obj)
        {
            // A null item or a null selection hashes to 0; the selector runs twice for a non-null
            // item.
            return ((obj != null)
                    && (selector(obj) != null)
                       ? selector(obj)
                             .GetHashCode()
                       : 0);
        }
    }
}
