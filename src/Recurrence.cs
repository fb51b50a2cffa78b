/*
 * Defines an abstract recurrence rule that subclasses finish by supplying GetNextDateTime. The
 * base wraps each result in an OccurrenceSchedule holding the next local time and the span until
 * it, and Schedule chains these by feeding each occurrence back in as the next start.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract, KnownType(typeof(DailyRecurrence)), KnownType(typeof(MonthlyRecurrence)),
     KnownType(typeof(PeriodRecurrence)), KnownType(typeof(WeeklyRecurrence))]
    public abstract class Recurrence : ICloneable
    {
        public abstract object Clone();

        public IEnumerable<OccurrenceSchedule> Schedule(int occurrences)
        {
            return Schedule(occurrences, DateTime.Now);
        }

        public IEnumerable<OccurrenceSchedule> Schedule(int occurrences, DateTime now)
        {
            int occurrence = 0;

            // An occurrences value of 0 or -1 never ends the loop, so the caller decides how many
            // to take.
            while (occurrences == 0 || occurrences == -1 || occurrence < occurrences)
            {
                OccurrenceSchedule nextSchedule = GetNextSchedule(now);

                yield return nextSchedule;
                // The next search starts from the occurrence just returned.
                now = nextSchedule.OccursOn;
                if (occurrences != -1)
                {
                    occurrence++;
                }
            }
        }

        public OccurrenceSchedule GetNextSchedule()
        {
            return GetNextSchedule(DateTime.Now);
        }

        public virtual OccurrenceSchedule GetNextSchedule(DateTime now)
        {
            DateTime nextTimeUtc = GetNextDateTime(now.AsUniversalTime());

            DateTime nextTime = nextTimeUtc.ToUniversalTime().ToLocalTime();

            TimeSpan timeLapse = nextTime.SubtractWithDaylightTime(now);

            return new OccurrenceSchedule(nextTime, timeLapse);
        }

        protected abstract DateTime GetNextDateTime(DateTime now);

        /// <summary>
        /// The first local date and time strictly after now that falls at the time of day on a day
        /// that occursOn accepts.
        /// </summary>
        protected static DateTime GetNextTimeOfDay(DateTime now, TimeSpan timeOfDay, Func<DateTime, bool> occursOn)
        {
            DateTime localNow = now.AsLocalTime();
            // E.g. at 14:00 with a 09:00 time of day, today 09:00 is not after now, so tomorrow is
            // tried next; if occursOn accepts no day the loop never ends.
            for (DateTime day = localNow.Date; ; day = day.AddDays(1))
            {
                DateTime next = day.Add(timeOfDay);
                if (next > localNow && occursOn(day))
                {
                    return next;
                }
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "Recurrence" /> class.
        /// </summary>
        protected Recurrence() {}
    }
}
