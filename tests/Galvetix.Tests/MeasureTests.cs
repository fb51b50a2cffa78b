/*
 * Checks Measure arithmetic, comparison, formatting and serialization. Operands in prefixed units
 * are combined, and the results in these cases carry the smaller unit. Units multiply and divide
 * with exponents and can cancel to no unit, and operands in different units are refused. Value and
 * unit survive round trips through XmlSerializer and DataContractSerializer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galvetix;
using Xunit;

namespace Galvetix.Tests
{
    public class MeasureTests
    {
        /// <summary>
        /// The invariant culture keeps the decimal separator fixed on any machine.
        /// </summary>
        private static string Print(Measure<double> measure)
        {
            return measure.ToString(CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ComputesAcrossPrefixes()
        {
            var km = new Measure<double>(1, "km");
            var m = new Measure<double>(200, "m");
            // Example: 1 km is 1000 m, so the sum is 1000 + 200 = 1200 m, and 743 gives 1000 × 200
            // = 200000 m2.
            Assert.Equal("1200 m", Print(km + m));
            Assert.Equal("800 m", Print(km - m));
            Assert.Equal("200000 m2", Print(km * m));
            Assert.Equal("5 km/h", Print(new Measure<double>(10, "km") / new Measure<double>(2, "h")));
            // 3 km/s is 3000 m/s, which is 3 m/ms, so the int sum is 3 + 1 = 4 m/ms.
            Assert.Equal("4 m/ms", (new Measure<int>(3, "km/s") + new Measure<int>(1, "m/ms")).ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void DividingAValueByAMeasureInvertsItsUnit()
        {
            // A unitless 10 divided by 2 s gives 5 with the unit /s.
            Assert.Equal("5 /s", Print(new Measure<double>(10) / new Measure<double>(2, "s")));
        }

        [Fact]
        public void InvertedUnitsKeepTheEmptyNumeratorOut()
        {
            // Dividing by /s inverts it back to s; in the next case, 10 m/s ÷ 2 /s cancels the s
            // and leaves 5 m.
            Assert.Equal("5 s", Print(new Measure<double>(10) / new Measure<double>(2, "/s")));
            Assert.Equal("5 m", Print(new Measure<double>(10, "m/s") / new Measure<double>(2, "/s")));
            Assert.Equal("6 /s2", Print(new Measure<double>(3, "/s") * new Measure<double>(2, "/s")));
            // /s times s cancels completely, leaving a null unit.
            Assert.Null((new Measure<double>(10, "/s") * new Measure<double>(2, "s")).Unit);
            var cancelled = new Measure<double>(3, "m") * new Measure<double>(2, "/m");
            Assert.Null(cancelled.Unit);
            // A fully cancelled result equals a plain unitless measure.
            Assert.Equal(new Measure<double>(6), cancelled);
        }

        [Fact]
        public void MultipliesUnitsWithExponents()
        {
            // 10 m/s2 × 2 s lowers the exponent of s from 2 to 1, giving 20 m/s.
            Assert.Equal("20 m/s", Print(new Measure<double>(10, "m/s2") * new Measure<double>(2, "s")));
            var squared = new Measure<double>(3, "s") * new Measure<double>(2, "s");
            Assert.Equal("6 s2", Print(squared));
            // SerializedUnit parsed back by Unit gives an equal unit.
            Assert.Equal(squared.Unit, new Unit(squared.SerializedUnit));
        }

        [Fact]
        public void ComparesAcrossPrefixes()
        {
            // 1 km converts to 1000 m, so it ranks above 999 m and equals 1000 m.
            Assert.True(new Measure<double>(1, "km").CompareTo(new Measure<double>(999, "m")) > 0);
            Assert.Equal(0, new Measure<double>(1, "km").CompareTo(new Measure<double>(1000, "m")));
        }

        [Fact]
        public void RefusesToAddDifferentUnits()
        {
            var error = Assert.Throws<ArgumentException>(() => new Measure<double>(1, "m") + new Measure<double>(1, "s"));
            // The exact message text is asserted.
            Assert.Equal("Operation not possible on measures with different unit.", error.Message);
        }

        [Fact]
        public void FormatsValueWithCulture()
        {
            Assert.Equal("1.50 km", new Measure<double>(1.5, "km").ToString("0.00", CultureInfo.InvariantCulture));
            // A nullable value type formats the same as a plain double.
            Assert.Equal("1.50 km", new Measure<double?>(1.5, "km").ToString("0.00", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void RoundTripsThroughXmlSerializer()
        {
            var serializer = new XmlSerializer(typeof(Measure<double>));
            string xml;
            serializer.Serialize(new Measure<double>(2.5, "km/h"), out xml);
            var read = (Measure<double>)serializer.Deserialize(xml);
            Assert.Equal(2.5, read.Value);
            Assert.Equal(new Unit("km/h"), read.Unit);
        }

        [Fact]
        public void RoundTripsThroughDataContractSerializer()
        {
            var serializer = new DataContractSerializer(typeof(Measure<double>));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new Measure<double>(2.5, "km/h"));
                // Writing leaves the stream at its end, so it is rewound before reading.
                stream.Position = 0;
                var read = (Measure<double>)serializer.ReadObject(stream);
                Assert.Equal(2.5, read.Value);
                Assert.Equal(new Unit("km/h"), read.Unit);
            }
        }
    }
}
