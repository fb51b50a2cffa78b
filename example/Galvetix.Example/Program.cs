/*
 * Exercises the library from the console: it adds and divides measures given in different units,
 * formats a period built from a UTC start and a null second value, lists three occurrences of a
 * Monday and Friday 09:00 weekly recurrence, and prints a new audit entity's id and creation
 * stamps.
 */
using System;
using System.Security.Principal;
using System.Threading;
using Galvetix;
using Galvetix.Data.Edm;

namespace Galvetix.Example
{
    internal static class Program
    {
        private static void Main()
        {
            // The entities stamp the name of the current principal, which .NET leaves null until set.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("alice"), null);

            var distance = new Measure<double>(1, "km") + new Measure<double>(500, "m");
            Console.WriteLine("1 km + 500 m = {0}", distance);
            Console.WriteLine("{0} / 2 h = {1}", distance, distance / new Measure<double>(2, "h"));

            var period = new Period(new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero), null);
            Console.WriteLine("Period: {0}", period.ToString("yyyy-MM-dd"));

            var recurrence = new WeeklyRecurrence(RecurrentWeekDays.Monday | RecurrentWeekDays.Friday, new TimeSpan(9, 0, 0));
            Console.WriteLine(recurrence);
            // The start is a fixed local noon rather than the current clock, so the listed
            // occurrences are the same on every run on a given machine.
            foreach (var schedule in recurrence.Schedule(3, new DateTime(2026, 6, 10, 12, 0, 0, DateTimeKind.Local)))
            {
                Console.WriteLine("  {0:yyyy-MM-dd ddd HH:mm}", schedule.OccursOn);
            }

            var entity = new AuditEntity();
            Console.WriteLine("AuditEntity {0} created by {1} on {2}", entity.Id, entity.CreatedBy, entity.CreatedOn);
        }
    }
}
