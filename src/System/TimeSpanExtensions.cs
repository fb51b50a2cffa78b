/*
 * Computes the wait until the next occurrence of a local time of day: the TimeSpan overload finds
 * the wall-clock gap, and the DateTime overload, with now defaulting to DateTime.UtcNow, turns
 * that gap into elapsed time, which differs from it across daylight-saving changes.
 */
using System;
using System.Threading;

namespace System
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan GetDueTimeOfDay(this TimeSpan timeOfDay)
        {
            return timeOfDay.GetDueTimeOfDay(DateTime.UtcNow);
        }

        public static TimeSpan GetDueTimeOfDay(this TimeSpan timeOfDay, DateTime now)
        {
            // A time of a full day or more never comes, so the wait is infinite; a negative one is
            // due at once.
            if (timeOfDay >= TimeSpan.FromDays(1))
            {
                return Timeout.InfiniteTimeSpan;
            }

            if (timeOfDay < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            now = now.AsUniversalTime().ToUniversalTime().ToLocalTime();
            var dueTimeOfDay = GetDueTimeOfDay(timeOfDay, now.TimeOfDay);
            var dueTime = now.Add(dueTimeOfDay);

            return dueTime.SubtractWithDaylightTime(now);
        }

        internal static TimeSpan GetDueTimeOfDay(this TimeSpan timeOfDay, TimeSpan now)
        {
            if (timeOfDay >= TimeSpan.FromDays(1))
            {
                return Timeout.InfiniteTimeSpan;
            }

            if (timeOfDay < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            if (timeOfDay >= now)
            {
                return timeOfDay - now;
            }
            else
            {
                // The time has passed today, so wrap to tomorrow: at 22:00 for 06:00, (24 h − 22
                // h) + 6 h = 8 h.
                return (TimeSpan.FromDays(1) - now) + timeOfDay;
            }
        }
    }
}
