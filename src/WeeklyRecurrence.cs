/*
 * Schedules occurrences at one time of day on the listed week days. The constructor refuses
 * settings that could never occur. GetNextDateTime passes the time of day and a day test to the
 * base class's GetNextTimeOfDay. Includes is the day test, and MonthlyRecurrence reuses it.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract]
    public sealed class WeeklyRecurrence : Recurrence
    {
        [DataMember(EmitDefaultValue = false)]
        public RecurrentWeekDays WeekDays { get; internal set; }

        [DataMember(EmitDefaultValue = false)]
        public TimeSpan TimeOfDay { get; internal set; }

        private WeeklyRecurrence() { }

        public WeeklyRecurrence(RecurrentWeekDays weekDays, TimeSpan timeOfDay)
        {
            // Without a week day, or at a time of day outside [0, 1 day), nothing ever occurs.
            if ((weekDays & RecurrentWeekDays.EveryDay) == 0)
            {
                // The mask keeps only the seven day bits, so a value holding only higher bits,
                // such as 128, is refused too.
                throw new ArgumentOutOfRangeException("weekDays");
            }

            // One whole day is itself refused, so midnight must be given as TimeSpan.Zero.
            if (timeOfDay < TimeSpan.Zero || timeOfDay >= TimeSpan.FromDays(1))
            {
                throw new ArgumentOutOfRangeException("timeOfDay");
            }

            this.WeekDays = weekDays;
            this.TimeOfDay = timeOfDay;
        }

        public override string ToString()
        {
            return string.Format("Occurs every {0} at {1}", this.WeekDays, this.TimeOfDay);
        }

        public override object Clone()
        {
            return new WeeklyRecurrence(this.WeekDays, this.TimeOfDay);
        }

        protected override DateTime GetNextDateTime(DateTime now)
        {
            // Each candidate day is tested against WeekDays through Includes; how the days are
            // stepped is left to GetNextTimeOfDay.
            return GetNextTimeOfDay(now, this.TimeOfDay, day => Includes(this.WeekDays, day));
        }

        /// <summary>
        /// RecurrentWeekDays holds one bit a day in DayOfWeek's order.
        /// </summary>
        internal static bool Includes(RecurrentWeekDays weekDays, DateTime day)
        {
            // Example: Wednesday's DayOfWeek is 3, so the mask bit is 1 << 3 = 8. Monday |
            // Thursday is 2 | 16 = 18, and 18 & 8 is 0, so a Wednesday is not included.
            return ((int)weekDays & (1 << (int)day.DayOfWeek)) != 0;
        }
    }
}
