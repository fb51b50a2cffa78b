/*
 * Describes a recurrence that falls on every day at one fixed time of day, finding the next
 * occurrence through the base class's GetNextTimeOfDay with a day filter that accepts every day.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract]
    public sealed class DailyRecurrence : Recurrence
    {
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan TimeOfDay { get; internal set; }

        private DailyRecurrence() { }

        public DailyRecurrence(TimeSpan timeOfDay)
        {
            // A time of day outside [0, 1 day) never occurs, so it is rejected.
            if (timeOfDay < TimeSpan.Zero || timeOfDay >= TimeSpan.FromDays(1))
            {
                throw new ArgumentOutOfRangeException("timeOfDay");
            }

            this.TimeOfDay = timeOfDay;
        }

        public override string ToString()
        {
            return string.Format("Occurs every day at {0}", this.TimeOfDay);
        }

        /// <summary>
        /// Cloning goes back through the public constructor, so the copy passes the same range
        /// check.
        /// </summary>
        public override object Clone()
        {
            return new DailyRecurrence(this.TimeOfDay);
        }

        protected override DateTime GetNextDateTime(DateTime now)
        {
            // The predicate returns true for every candidate day.
            return GetNextTimeOfDay(now, this.TimeOfDay, day => true);
        }
    }
}
