/*
 * DateTime helpers that respect Kind: the two internal methods coerce a value to Local or to UTC,
 * converting a value of the other kind but taking an Unspecified one as already in the target
 * kind, and the public subtraction measures elapsed time through UTC.
 */
using System;

namespace System
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// On a night where clocks skip from 02:00 to 03:00, local 03:00 minus local 01:00 gives
        /// one hour, not two.
        /// </summary>
        public static TimeSpan SubtractWithDaylightTime(this DateTime instance, DateTime value)
        {
            var universalTime = instance.AsUniversalTime().ToUniversalTime();
            return universalTime.Subtract(value.AsUniversalTime().ToUniversalTime());
        }

        internal static DateTime AsLocalTime(this DateTime value)
        {
            switch (value.Kind)
            {
                case DateTimeKind.Local:
                default:
                    return value;
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(value, DateTimeKind.Local);
                case DateTimeKind.Utc:
                    return value.ToLocalTime();
            }
        }

        internal static DateTime AsUniversalTime(this DateTime value)
        {
            switch (value.Kind)
            {
                case DateTimeKind.Local:
                    return value.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(value, DateTimeKind.Utc);
                case DateTimeKind.Utc:
                default:
                    return value;
            }
        }
    }
}
