/*
 * Value type naming a unit prefix by its symbol and an integer exponent. Equality needs both the
 * exponent and the case-sensitive symbol to match, while ordering looks only at the exponent. An
 * explicit conversion from a string looks up the matching predefined prefix on UnitPrefixes and
 * throws for any symbol it does not know.
 */
using System;
using System.Diagnostics;

namespace Galvetix
{
    [Serializable]
    public struct UnitPrefix : IEquatable<UnitPrefix>, IComparable<UnitPrefix>
    {
        /// <summary>
        /// Hidden from the debugger's variable view because the Symbol property already shows the
        /// same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _symbol;

        /// <summary>
        /// Hidden from the debugger like the symbol, since the Exponent property shows it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _exponent;

        public string Symbol
        {
            get { return _symbol; }
        }

        public int Exponent
        {
            get { return _exponent; }
        }

        /// <summary>
        /// Nothing is checked here: a null symbol is accepted and hashes as 0, and any exponent is
        /// allowed.
        /// </summary>
        public UnitPrefix(string symbol, int exponent)
        {
            _symbol = symbol;
            _exponent = exponent;
        }

        public override string ToString()
        {
            return _symbol;
        }

        /// <summary>
        /// Folds in the exponent first, then the symbol, each step multiplying the running value
        /// and adding the part's hash; unchecked lets the products wrap on overflow instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 1078193479;
                hashCode = hashCode*-1521134295 + Exponent.GetHashCode();
                hashCode = hashCode*-1521134295 + (Symbol != null ? Symbol.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            // Null or a boxed value of any other type returns false before the cast.
            if (!(obj is UnitPrefix))
            {
                return false;
            }

            return Equals((UnitPrefix) obj);
        }

        /// <summary>
        /// Uses the invariant culture but stays case-sensitive, so prefixes whose symbols differ
        /// only in case, such as "m" and "M", are never equal.
        /// </summary>
        public bool Equals(UnitPrefix other)
        {
            return
                Exponent.Equals(other.Exponent)
                && String.Equals(Symbol, other.Symbol, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Two prefixes with the same exponent but different symbols compare as 0 here even though
        /// Equals returns false for them.
        /// </summary>
        public int CompareTo(UnitPrefix other)
        {
            return Exponent.CompareTo(other.Exponent);
        }

        public static bool operator ==(UnitPrefix x, UnitPrefix y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(UnitPrefix x, UnitPrefix y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Symbols must match exactly and case matters: "m" and "M" lead to different prefixes, and
        /// input with spaces, such as " k", is not trimmed and falls through to the exception.
        /// </summary>
        public static explicit operator UnitPrefix(String value)
        {
            // Null or empty input gives UnitPrefixes.Default rather than an error.
            if (String.IsNullOrEmpty(value))
            {
                return UnitPrefixes.Default;
            }

            // "da" is the only two-character symbol tested; since each check needs an exact match,
            // "d" alone still reaches the Deci case below.
            if (String.Equals("da", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Deca;
            }

            if (String.Equals("y", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Yocto;
            }

            if (String.Equals("z", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Zepto;
            }

            if (String.Equals("a", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Atto;
            }

            if (String.Equals("f", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Femto;
            }

            if (String.Equals("p", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Pico;
            }

            if (String.Equals("n", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Nano;
            }

            if (String.Equals("µ", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Micro;
            }

            if (String.Equals("m", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Milli;
            }

            if (String.Equals("c", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Centi;
            }

            if (String.Equals("d", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Deci;
            }

            if (String.Equals("h", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Hecto;
            }

            if (String.Equals("k", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Kilo;
            }

            if (String.Equals("M", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Mega;
            }

            if (String.Equals("G", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Giga;
            }

            if (String.Equals("T", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Tera;
            }

            if (String.Equals("P", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Peta;
            }

            if (String.Equals("E", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Exa;
            }

            if (String.Equals("Z", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Zetta;
            }

            if (String.Equals("Y", value, StringComparison.InvariantCulture))
            {
                return UnitPrefixes.Yotta;
            }

            // Reached for any non-empty string that none of the symbols above match.
            throw new ArgumentException("Unit prefix not found.", "value");
        }
    }
}
