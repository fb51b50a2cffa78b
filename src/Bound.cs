/*
 * Static helpers for interval bounds: the symbols printed for an infinite bound or an empty
 * interval, building a bound in which a null value stands for infinity, and picking the lesser or
 * greater of two bounds or two directions. Min and Max on bounds rely on Bound<T>.CompareTo and
 * return x on a tie.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Galvetix
{
    internal static class Bound
    {
        private static readonly string _infinity = '∞'.ToString();
        private static readonly string _emptySet = 'Ø'.ToString();
        
        internal static string Infinity
        {
            get { return _infinity; }
        }

        internal static string EmptySet
        {
            get { return _emptySet; }
        }

        internal static bool TryParse<T>(BoundType type, BoundDirection direction, T value, out Bound<T> result)
        {
            // A null value with a Closed direction is refused, giving a null result and false; a
            // null value with Opened, or any non-null value, yields a new bound.
            result = IsInfinity(value) && direction == BoundDirection.Closed ? null : new Bound<T>(type, direction, value);

            return result != null;
        }

        internal static bool IsInfinity<T>(T value)
        {
            // Boxing turns an empty nullable into null, so a DateTimeOffset? with no value counts
            // as infinity.
            return object.Equals(value, null);
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        internal static Bound<T> Min<T>(Bound<T> x, Bound<T> y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException("x or y");
            }

            return x.CompareTo(y) <= 0 ? x : y;
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        internal static Bound<T> Max<T>(Bound<T> x, Bound<T> y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException("x or y");
            }

            return x.CompareTo(y) >= 0 ? x : y;
        }

        internal static BoundDirection Min(BoundDirection x, BoundDirection y)
        {
            return x <= y ? x : y;
        }

        internal static BoundDirection Max(BoundDirection x, BoundDirection y)
        {
            return x >= y ? x : y;
        }

        internal static BoundDirection Reverse(BoundDirection value)
        {
            return value == BoundDirection.Closed ? BoundDirection.Opened : BoundDirection.Closed;
        }
    }
}
