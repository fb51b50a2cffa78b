/*
 * Static table of the metric prefixes, each a UnitPrefix built from its symbol and the standard
 * power of ten, e.g. Kilo is "k" with 3 for 10^3 and Milli "m" with -3. Fields run in ascending
 * order from -24 to 24, stepping by 3 outside the range -3 to 3, where Centi, Deci, Deca and Hecto
 * fill each step of 1. Default carries an empty symbol and 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace Galvetix
{
    /// <summary>
    /// Docs -> http://en.wikipedia.org/wiki/Metric_prefix
    /// </summary>
    public static class UnitPrefixes
    {
        public static readonly UnitPrefix Yocto = new UnitPrefix("y", -24);
        public static readonly UnitPrefix Zepto = new UnitPrefix("z", -21);
        public static readonly UnitPrefix Atto  = new UnitPrefix("a", -18);
        public static readonly UnitPrefix Femto = new UnitPrefix("f", -15);
        public static readonly UnitPrefix Pico  = new UnitPrefix("p", -12);
        public static readonly UnitPrefix Nano  = new UnitPrefix("n", -9);
        public static readonly UnitPrefix Micro = new UnitPrefix("µ", -6);
        public static readonly UnitPrefix Milli = new UnitPrefix("m", -3);
        public static readonly UnitPrefix Centi = new UnitPrefix("c", -2);
        public static readonly UnitPrefix Deci  = new UnitPrefix("d", -1);
        public static readonly UnitPrefix Default = new UnitPrefix(string.Empty, 0);
        /// <summary>
        /// Deca is the only prefix with a two-letter symbol.
        /// </summary>
        public static readonly UnitPrefix Deca  = new UnitPrefix("da", 1);
        public static readonly UnitPrefix Hecto = new UnitPrefix("h", 2);
        public static readonly UnitPrefix Kilo  = new UnitPrefix("k", 3);
        /// <summary>
        /// Symbols are case-sensitive: "M" here versus "m" for Milli, and likewise P/p, Z/z and
        /// Y/y.
        /// </summary>
        public static readonly UnitPrefix Mega  = new UnitPrefix("M", 6);
        public static readonly UnitPrefix Giga  = new UnitPrefix("G", 9);
        public static readonly UnitPrefix Tera  = new UnitPrefix("T", 12);
        public static readonly UnitPrefix Peta  = new UnitPrefix("P", 15);
        public static readonly UnitPrefix Exa   = new UnitPrefix("E", 18);
        public static readonly UnitPrefix Zetta = new UnitPrefix("Z", 21);
        public static readonly UnitPrefix Yotta = new UnitPrefix("Y", 24);
    }
}
