/*
 * Checks Period printing and serialization and how Interval ranks its bounds. A Period prints in
 * bracket notation, with ∞ for a null bound, a single date for a closed one-day period, and Ø when
 * empty. Bound comparison puts null bounds beyond every value, and IsEmpty and IsSingleton rely on
 * that ordering.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using Galvetix;
using Xunit;

namespace Galvetix.Tests
{
    public class PeriodTests
    {
        /// <summary>
        /// A zero offset keeps the printed dates independent of the machine's time zone.
        /// </summary>
        private static readonly DateTimeOffset January = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private static readonly DateTimeOffset February = new DateTimeOffset(2026, 2, 1, 0, 0, 0, TimeSpan.Zero);

        private static string Print(Period period)
        {
            return period.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void PrintsPeriods()
        {
            Assert.Equal("[2026-01-01 ; 2026-02-01[", Print(new Period(January, February)));
            // The flags after the bounds set whether each end is closed, as the serialization test
            // confirms. Here false, false opens both ends, and the null upper value prints as ∞.
            Assert.Equal("]2026-01-01 ; ∞[", Print(new Period(January, null, false, false)));
            Assert.Equal("2026-01-01", Print(new Period(January, January, true)));
            // A lower bound after the upper one gives an empty period, printed Ø.
            Assert.Equal("Ø", Print(new Period(February, January)));
        }

        [Fact]
        public void RoundTripsThroughDataContractSerializer()
        {
            var serializer = new DataContractSerializer(typeof(Period));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new Period(January, null, false, true));
                stream.Position = 0;
                var read = (Period)serializer.ReadObject(stream);
                Assert.Equal(January, read.LowerBound.Value);
                Assert.Equal(BoundDirection.Opened, read.LowerBound.Direction);
                Assert.Equal(BoundType.Upper, read.UpperBound.Type);
                Assert.Equal(BoundDirection.Closed, read.UpperBound.Direction);
                // The infinite upper bound keeps its Closed direction through the round trip and
                // comes back with a null value.
                Assert.Null(read.UpperBound.Value);
            }
        }

        /// <summary>
        /// Each row gives the lower value, whether it is closed, the upper value, whether it is
        /// closed, then the expected IsEmpty and IsSingleton. ]3 ; 3] and [3 ; 3[ are empty, so an
        /// open end must rank past a closed one at the same value. A null lower bound is not a
        /// singleton.
        /// </summary>
        [Theory]
        [InlineData(5, true, 3, true, true, false)]
        [InlineData(3, false, 3, true, true, false)]
        [InlineData(3, true, 3, false, true, false)]
        [InlineData(3, true, 3, true, false, true)]
        [InlineData(null, false, 3, true, false, false)]
        public void OrdersBoundsAlongTheValueLine(int? lower, bool lowerClosed, int? upper, bool upperClosed, bool empty, bool singleton)
        {
            var interval = new Interval<int?>(
                new Bound<int?>(BoundType.Lower, lowerClosed ? BoundDirection.Closed : BoundDirection.Opened, lower),
                new Bound<int?>(BoundType.Upper, upperClosed ? BoundDirection.Closed : BoundDirection.Opened, upper));
            Assert.Equal(empty, interval.IsEmpty);
            Assert.Equal(singleton, interval.IsSingleton);
        }

        [Fact]
        public void InfiniteBoundsCompareBeyondEveryValue()
        {
            var minusInfinity = new Bound<int?>(BoundType.Lower, BoundDirection.Opened, null);
            var plusInfinity = new Bound<int?>(BoundType.Upper, BoundDirection.Opened, null);
            // Even int.MinValue ranks above minus infinity.
            var value = new Bound<int?>(BoundType.Upper, BoundDirection.Closed, int.MinValue);
            Assert.True(minusInfinity.CompareTo(value) < 0);
            Assert.True(plusInfinity.CompareTo(value) > 0);
            Assert.True(minusInfinity.CompareTo(plusInfinity) < 0);
            // Two plus infinities compare equal.
            Assert.Equal(0, plusInfinity.CompareTo(new Bound<int?>(BoundType.Upper, BoundDirection.Opened, null)));
            // Any bound ranks above a null bound.
            Assert.True(value.CompareTo(null) > 0);
        }
    }
}
