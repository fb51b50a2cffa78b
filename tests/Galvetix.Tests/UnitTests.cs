/*
 * Checks how Unit parses a symbol string into prefix, name, exponent and divisor unit and prints
 * it back, and how UnitPrefix is cast from a symbol; one fact changes the static registry of whole
 * unit names and then restores it.
 */
using System;
using Galvetix;
using Xunit;

namespace Galvetix.Tests
{
    public class UnitTests
    {
        [Fact]
        public void ParsesAndPrintsUnits()
        {
            // The part after the slash becomes InnerUnit, here h with exponent 2, while the
            // leading k is taken as the prefix of m.
            var speed = new Unit("km/h2");
            Assert.Equal(UnitPrefixes.Kilo, speed.Prefix);
            Assert.Equal("m", speed.Name);
            Assert.Equal("h", speed.InnerUnit.Name);
            Assert.Equal(2, speed.InnerUnit.Exponent);
            Assert.Equal("km/h2", speed.ToString());
            Assert.Equal("/s", new Unit("/s").ToString());
            Assert.Equal(UnitPrefixes.Micro, new Unit("µm").Prefix);
            Assert.Equal("µm", new Unit("µm").ToString());
        }

        [Fact]
        public void TermsWithoutPrefixKeepTheirExponent()
        {
            var squared = new Unit("s2");
            Assert.Equal("s", squared.Name);
            Assert.Equal(2, squared.Exponent);
            // A space after the slash is dropped, so both strings give equal units and print the
            // same way.
            Assert.Equal(new Unit("m/s2"), new Unit("m/ s2"));
            Assert.Equal("m/s2", new Unit("m/ s2").ToString());
        }

        [Fact]
        public void CastsPrefixFromSymbol()
        {
            Assert.Equal(UnitPrefixes.Kilo, (UnitPrefix)"k");
            Assert.Equal(UnitPrefixes.Deca, (UnitPrefix)"da");
            var error = Assert.Throws<ArgumentException>(() => (UnitPrefix)"x");
            Assert.StartsWith("Unit prefix not found.", error.Message);
        }

        [Fact]
        public void ReadsRegisteredUnitNameWhole()
        {
            // Unregistered, cd splits into the centi prefix and d; once registered, the whole name
            // wins, and finally removes it so the shared static list does not reach other tests.
            Assert.Equal(UnitPrefixes.Centi, new Unit("cd").Prefix);
            Unit.AddUnitNames(new[] { "cd" });
            try
            {
                var candela = new Unit("cd");
                Assert.Equal(UnitPrefixes.Default, candela.Prefix);
                Assert.Equal("cd", candela.Name);
            }
            finally
            {
                Unit.RemoveUnitNames(new[] { "cd" });
            }
        }
    }
}
