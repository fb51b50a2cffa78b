/*
 * Time interval over nullable DateTimeOffset values in which a null bound value means infinity.
 * Constructors turn values and inclusion flags into lower and upper Bound objects and hand them to
 * Interval<T>; without flags the lower end is included and the upper excluded. Formatting prints Ø
 * for an empty interval, one date for a singleton, and otherwise bracket notation with ∞ for
 * missing values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract]
    public sealed class Period : Interval<DateTimeOffset?>, IFormattable
    {
        /// <summary>
        /// Half-open by default: Period(a, b) has a Closed lower bound and an Opened upper bound,
        /// printed as "[a ; b[".
        /// </summary>
        public Period(DateTimeOffset? lowerValue, DateTimeOffset? upperValue)
            : this(lowerValue, upperValue, true, false)
        {
        }

        public Period(DateTimeOffset? lowerValue, DateTimeOffset? upperValue, bool upperIncluded)
            : this(lowerValue, upperValue, true, upperIncluded)
        {
        }

        /// <summary>
        /// Each flag maps true to Closed and false to Opened; the bounds come straight from the
        /// Bound&lt;T&gt; constructor, not from Bound.TryParse.
        /// </summary>
        public Period(DateTimeOffset? lowerValue, DateTimeOffset? upperValue, bool lowerIncluded, bool upperIncluded)
            : base(new Bound<DateTimeOffset?>(BoundType.Lower, lowerIncluded ? BoundDirection.Closed : BoundDirection.Opened, lowerValue), new Bound<DateTimeOffset?>(BoundType.Upper, upperIncluded ? BoundDirection.Closed : BoundDirection.Opened, upperValue))
        {
        }

        public Period(Bound<DateTimeOffset?> lowerBound, Bound<DateTimeOffset?> upperBound)
            : base(lowerBound, upperBound)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        public string ToString(string format)
        {
            return this.ToString(format, DateTimeFormatInfo.CurrentInfo);
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        public string ToString(IFormatProvider formatProvider)
        {
            // A null format gives the default DateTimeOffset text, and GetInstance falls back to
            // the current culture's date format when the provider supplies none.
            return this.ToString(null, DateTimeFormatInfo.GetInstance(formatProvider));
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!this.IsEmpty)
            {
                if (!this.IsSingleton)
                {
                    // Closed lower is "[", Opened lower "]", Closed upper "]", Opened upper "[";
                    // e.g. Period(a, null) prints "[a ; ∞[".
                    return string.Format("{0}{1} ; {2}{3}",
                                         this.LowerBound.Direction == BoundDirection.Closed ? "[" : "]",
                                         object.Equals(this.LowerBound.Value, null) ? Galvetix.Bound.Infinity : this.LowerBound.Value.Value.ToString(format, formatProvider),
                                         object.Equals(this.UpperBound.Value, null) ? Galvetix.Bound.Infinity : this.UpperBound.Value.Value.ToString(format, formatProvider),
                                         this.UpperBound.Direction == BoundDirection.Closed ? "]" : "[");
                }
                else
                {
                    // A singleton shows only its lower value, with no brackets.
                    return this.LowerBound.Value.Value.ToString(format, formatProvider);
                }
            }
            else
            {
                return Galvetix.Bound.EmptySet;
            }
        }
    }
}
