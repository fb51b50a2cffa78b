using System;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract]
    public sealed class MonthlyRecurrence : Recurrence
    {
        [DataMember(EmitDefaultValue = false)]
        public RecurrentMonths Months { get; internal set; }

        [DataMember(EmitDefaultValue = false)]
        public RecurrentWeekDaysOfMonth WeekDaysOfMonth { get; internal set; }

        [DataMember(EmitDefaultValue = false)]
        public TimeSpan TimeOfDay { get; internal set; }

        private MonthlyRecurrence() { }

        public MonthlyRecurrence(RecurrentMonths months, RecurrentWeekDaysOfMonth weekDaysOfMonth, TimeSpan timeOfDay)
        {
            // Without a month, without a week day, or at a time of day outside [0, 1 day), nothing
            // ever occurs.
            if ((months & RecurrentMonths.EveryMonth) == 0)
            {
                throw new ArgumentOutOfRangeException("months");
            }

            if ((weekDaysOfMonth.WeekDays & RecurrentWeekDays.EveryDay) == 0)
            {
                throw new ArgumentOutOfRangeException("weekDaysOfMonth");
            }

            if (timeOfDay < TimeSpan.Zero || timeOfDay >= TimeSpan.FromDays(1))
            {
                throw new ArgumentOutOfRangeException("timeOfDay");
            }

            this.Months = months;
            this.WeekDaysOfMonth = weekDaysOfMonth;
            this.TimeOfDay = timeOfDay;
        }

        public override string ToString()
        {
            return string.Format("Occurs {0} in {1} at {2}", this.WeekDaysOfMonth, this.Months, this.TimeOfDay);
        }

        public override object Clone()
        {
            return new MonthlyRecurrence(this.Months, this.WeekDaysOfMonth, this.TimeOfDay);
        }

        protected override DateTime GetNextDateTime(DateTime now)
        {
            return GetNextTimeOfDay(now, this.TimeOfDay, this.OccursOn);
        }

        /// <summary>
        /// A day occurs when its month is listed and it is a listed week day in the week of the
        /// month that the position names; with AnyWeekDays, only the first listed day of that week
        /// does.
        /// </summary>
        private bool OccursOn(DateTime day)
        {
            if (((int)this.Months & (1 << (day.Month - 1))) == 0)
            {
                return false;
            }

            // The seven days of the week of the month, each week day once.
            int firstDay = this.WeekDaysOfMonth.Position == WeekOfMonthPosition.Last
                ? DateTime.DaysInMonth(day.Year, day.Month) - 6
                : 1 + (7 * (int)this.WeekDaysOfMonth.Position);
            if (day.Day < firstDay || day.Day > firstDay + 6)
            {
                return false;
            }

            if (!WeeklyRecurrence.Includes(this.WeekDaysOfMonth.WeekDays, day))
            {
                return false;
            }

            if (this.WeekDaysOfMonth.AnyWeekDays)
            {
                // Only the first listed day of the week occurs.
                for (DateTime earlierDay = day.AddDays(firstDay - day.Day); earlierDay < day; earlierDay = earlierDay.AddDays(1))
                {
                    if (WeeklyRecurrence.Includes(this.WeekDaysOfMonth.WeekDays, earlierDay))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
