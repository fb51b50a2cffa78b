/*
 * Checks the Recurrence kinds through Schedule, which yields occurrences after a given now. The
 * tests cover daily, weekly and monthly rules, the constructors' refusal of settings that could
 * never occur, and an endless schedule for a count of -1. They also cover a round trip through the
 * base type and ScheduledTimer running an action for each occurrence.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Galvetix;
using Galvetix.Threading;
using Xunit;

namespace Galvetix.Tests
{
    public class RecurrenceTests
    {
        /// <summary>
        /// The year is fixed at 2026, and the week days named in the tests depend on it.
        /// </summary>
        private static DateTime Local(int month, int day, int hour, int minute = 0)
        {
            return new DateTime(2026, month, day, hour, minute, 0, DateTimeKind.Local);
        }

        private static DateTime[] Next3(Recurrence recurrence, DateTime now)
        {
            return recurrence.Schedule(3, now).Select(schedule => schedule.OccursOn).ToArray();
        }

        [Fact]
        public void DailyStepsPastNowAtItsTimeOfDay()
        {
            var recurrence = new DailyRecurrence(TimeSpan.FromHours(9));
            // Now is exactly 09:00 on the 10th, yet the first result is on the 11th, so an
            // occurrence at now itself is not returned.
            Assert.Equal(new[] { Local(6, 11, 9), Local(6, 12, 9), Local(6, 13, 9) }, Next3(recurrence, Local(6, 10, 9)));
        }

        [Fact]
        public void WeeklyOccursOnListedDays()
        {
            // 2026-06-10 is a Wednesday.
            var recurrence = new WeeklyRecurrence(RecurrentWeekDays.Monday | RecurrentWeekDays.Thursday, new TimeSpan(8, 30, 0));
            // From Wednesday noon, the occurrences fall on Thursday the 11th, Monday the 15th and
            // Thursday the 18th.
            Assert.Equal(new[] { Local(6, 11, 8, 30), Local(6, 15, 8, 30), Local(6, 18, 8, 30) }, Next3(recurrence, Local(6, 10, 12)));
        }

        [Fact]
        public void MonthlyLastWeekIsTheMonthsLastSevenDays()
        {
            // May 2026 has five Fridays; the last is the 29th, not the fourth one, the 22nd.
            var recurrence = new MonthlyRecurrence(RecurrentMonths.EveryMonth, new RecurrentWeekDaysOfMonth(WeekOfMonthPosition.Last, RecurrentWeekDays.Friday), TimeSpan.FromHours(10));
            // The Last window runs from DaysInMonth - 6 to the month's end: May 25–31 holds the
            // 29th, June 24–30 holds the 26th, and July 25–31 holds the 31st.
            Assert.Equal(new[] { Local(5, 29, 10), Local(6, 26, 10), Local(7, 31, 10) }, Next3(recurrence, Local(5, 1, 0)));
        }

        [Fact]
        public void MonthlyAnyTakesOnlyTheFirstListedDayOfTheWeek()
        {
            var days = RecurrentWeekDays.Monday | RecurrentWeekDays.Wednesday;
            var all = new MonthlyRecurrence(RecurrentMonths.June | RecurrentMonths.July | RecurrentMonths.August, new RecurrentWeekDaysOfMonth(WeekOfMonthPosition.First, days), TimeSpan.FromHours(9));
            var any = new MonthlyRecurrence(RecurrentMonths.June | RecurrentMonths.July | RecurrentMonths.August, new RecurrentWeekDaysOfMonth(WeekOfMonthPosition.First, days, true), TimeSpan.FromHours(9));
            // The First window is days 1–7. June 1 is a Monday and June 3 a Wednesday, and July 1
            // is a Wednesday, so all three occur.
            Assert.Equal(new[] { Local(6, 1, 9), Local(6, 3, 9), Local(7, 1, 9) }, Next3(all, Local(5, 20, 0)));
            // With AnyWeekDays, June keeps only the 1st, and July keeps the 1st because no listed
            // day comes before it in the window. August 1 is a Saturday, so Monday the 3rd comes
            // first.
            Assert.Equal(new[] { Local(6, 1, 9), Local(7, 1, 9), Local(8, 3, 9) }, Next3(any, Local(5, 20, 0)));
        }

        [Fact]
        public void RefusesWhatCouldNeverOccur()
        {
            var firstMonday = new RecurrentWeekDaysOfMonth(WeekOfMonthPosition.First, RecurrentWeekDays.Monday);
            // One whole day and a negative time both fall outside the accepted range.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DailyRecurrence(TimeSpan.FromDays(1)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new DailyRecurrence(TimeSpan.FromMinutes(-1)));
            // A zero set of week days or months can never occur and is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => new WeeklyRecurrence(0, TimeSpan.Zero));
            Assert.Throws<ArgumentOutOfRangeException>(() => new MonthlyRecurrence(0, firstMonday, TimeSpan.Zero));
            Assert.Throws<ArgumentOutOfRangeException>(() => new MonthlyRecurrence(RecurrentMonths.May, new RecurrentWeekDaysOfMonth(WeekOfMonthPosition.First, 0), TimeSpan.Zero));
        }

        [Fact]
        public void ScheduleOfMinusOneHasNoEnd()
        {
            // With -1 the sequence never ends, so only Take bounds it.
            Assert.Equal(3, new DailyRecurrence(TimeSpan.Zero).Schedule(-1, Local(6, 10, 9)).Take(3).Count());
        }

        [Fact]
        public void RoundTripsThroughDataContractSerializerAsRecurrence()
        {
            Recurrence recurrence = new WeeklyRecurrence(RecurrentWeekDays.Monday | RecurrentWeekDays.Thursday, new TimeSpan(8, 30, 0));
            // The object is written as the base type, so reading it back must restore the
            // WeeklyRecurrence; the schedules are then compared, not the properties.
            var serializer = new DataContractSerializer(typeof(Recurrence));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, recurrence);
                stream.Position = 0;
                var read = (Recurrence)serializer.ReadObject(stream);
                Assert.IsType<WeeklyRecurrence>(read);
                Assert.Equal(Next3(recurrence, Local(6, 10, 12)), Next3(read, Local(6, 10, 12)));
            }
        }

        [Fact]
        public void ScheduledTimerRunsItsActionForEachOccurrence()
        {
            int calls = 0;
            int failedCalls = 0;
            // Each timer is given three occurrences 100 ms apart. The second action throws every
            // time, yet it is expected to run three times, so a failing action does not stop the
            // timer. The counts use Interlocked so that concurrent calls cannot lose an increment.
            using (new ScheduledTimer(state => Interlocked.Increment(ref calls), new PeriodRecurrence(TimeSpan.FromMilliseconds(100)), default(DateTime), 3))
            using (new ScheduledTimer(state => { Interlocked.Increment(ref failedCalls); throw new InvalidOperationException(); }, new PeriodRecurrence(TimeSpan.FromMilliseconds(100)), default(DateTime), 3))
            {
                Thread.Sleep(2000);
            }

            Assert.Equal(3, calls);
            Assert.Equal(3, failedCalls);
        }
    }
}
