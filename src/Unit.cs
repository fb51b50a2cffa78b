/*
 * Parses, prints, compares and combines unit expressions: each Unit holds one prefixed term with
 * an exponent and links through InnerUnit to the terms written after each '/', which Multiply
 * treats as divisors. TryParse splits on '/', reads each piece with two regexes and a static
 * registry of whole names, and builds the chain; ToString writes it back. Equality covers the
 * whole chain, CompareTo orders only units that differ in their outer prefix, and Multiply, Divide
 * and Reverse merge, cancel and sort terms, returning null when nothing is left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace Galvetix
{
    [Serializable]
    public sealed class Unit : IEquatable<Unit>, IComparable<Unit>
    {
        /// <summary>
        /// Case-sensitive: a prefix is 'da' or one listed character, each at a word boundary,
        /// followed by name characters and optional digits.
        /// </summary>
        private const string PrefixUnitExponentPattern = "(?-i)(?<Prefix>\\bda|\\b[y,z,a,f,p,n,µ,m,c,d,h,k,M,G,T,P,E,Z,Y]{1})(?<Unit>[\\p{S}\\p{P}a-zA-Z]*)(?<Exponent>[0-9]*)";

        /// <summary>
        /// The same split without a prefix; every group may be empty, so it matches any text,
        /// possibly with empty groups.
        /// </summary>
        private const string UnitExponentPattern = "(?-i)(?<Unit>[\\p{S}\\p{P}a-zA-Z]*)(?<Exponent>[0-9]*)";

        private const char InnerUnitSeparator = '/';

        /// <summary>
        /// Registry of names read whole, bypassing the prefix split; every change replaces the
        /// array instead of editing it.
        /// </summary>
        private static IList<string> _unitNames = new string[0];

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly UnitPrefix _prefix;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _exponent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Unit _innerUnit;

        public static ReadOnlyCollection<string> UnitNames
        {
            get
            {
                // Wraps the array current at the call, so a collection obtained earlier keeps
                // showing the names as they were then.
                return new ReadOnlyCollection<string>(Unit._unitNames);
            }
        }

        public static void AddUnitNames(IEnumerable<string> names)
        {
            // Case-insensitive union: a name differing only in case from one already present is
            // not added again.
            Unit._unitNames = Unit._unitNames.Union(names, StringComparer.InvariantCultureIgnoreCase).ToArray();
        }

        public static void RemoveUnitNames(IEnumerable<string> names)
        {
            // Names are matched ignoring case, and Except also drops duplicates among those kept.
            Unit._unitNames = Unit._unitNames.Except(names, StringComparer.InvariantCultureIgnoreCase).ToArray();
        }

        public static void ClearUnitNames()
        {
            Unit._unitNames = new string[0];
        }

        public UnitPrefix Prefix
        {
            get { return this._prefix; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public int Exponent
        {
            get { return this._exponent; }
        }

        public Unit InnerUnit
        {
            get { return this._innerUnit; }
        }

        /// <summary>
        /// Yields the divisor terms after this one, each copied without its link, so comparisons on
        /// them see a single term.
        /// </summary>
        internal IEnumerable<Unit> InnerUnits
        {
            get
            {
                Unit inner = this;
                while (inner.InnerUnit != null)
                {
                    inner = inner.InnerUnit;
                    yield return new Unit(inner.Prefix, inner.Name, inner.Exponent);
                }
            }
        }

        /// <summary>
        /// Like InnerUnits but starting with this term, copied the same way; it always yields at
        /// least one unit.
        /// </summary>
        internal IEnumerable<Unit> Units
        {
            get
            {
                yield return new Unit(this.Prefix, this.Name, this.Exponent);
                Unit inner = this;
                while (inner.InnerUnit != null)
                {
                    inner = inner.InnerUnit;
                    yield return new Unit(inner.Prefix, inner.Name, inner.Exponent);
                }
            }
        }

        /// <summary>
        /// Same shape as the empty-name term Reverse puts before a lone term.
        /// </summary>
        private static Unit Empty
        {
            get
            {
                return new Unit(UnitPrefixes.Default, string.Empty, 1);
            }
        }

        /// <summary>
        /// Throws ArgumentException for any text TryParse rejects, including null.
        /// </summary>
        public Unit(string value)
        {
            Unit result = null;
            if (!Unit.TryParse(value, out result))
            {
                throw new ArgumentException("Argument does not represent a valid unit.", "value");
            }

            this._exponent = result.Exponent;
            this._innerUnit = result.InnerUnit;
            this._name = result.Name;
            this._prefix = result.Prefix;
        }

        internal Unit(UnitPrefix prefix, string name, int exponent)
        {
            // Exponents below 1 are refused; an exponent of 1 is left out when printed.
            if (exponent < 1)
            {
                throw new ArgumentException("Argument must be strictly positive.", "exponent");
            }

            this._prefix = prefix;
            this._name = name;
            this._exponent = exponent;
        }

        internal Unit(UnitPrefix prefix, string name, int exponent, Unit innerUnit)
            : this(prefix, name, exponent)
        {
            if (innerUnit != null)
            {
                this._innerUnit = innerUnit;
                // Names along the chain this term now heads are compared without prefixes, so m
                // over km is refused because both names are m.
                if (Unit.ContainsDuplicates(Units))
                {
                    throw new ArgumentException("Unit duplicates are not authorized.");
                }
            }
        }

        internal Unit(IList<Unit> units)
        {
            if (units == null)
            {
                throw new ArgumentNullException("units");
            }

            if (units.Count == 0)
            {
                throw new ArgumentException("units");
            }

            // units[0] becomes this term; the rest are linked as divisors in list order, built
            // from the last element back to index 1.
            this._prefix = units[0].Prefix;
            this._name = units[0].Name;
            this._exponent = units[0].Exponent;

            if (units.Count > 1)
            {
                // The last element is linked as it is, keeping any link of its own; the others are
                // copied by prefix, name and exponent.
                Unit current = units[units.Count - 1];
                for (int i = units.Count - 2; i >= 1; i--)
                {
                    current = new Unit(units[i].Prefix, units[i].Name, units[i].Exponent, current);
                }

                this._innerUnit = current;
            }
        }

        private Unit() { }

        public override string ToString()
        {
            return ToString(new StringBuilder(), this);
        }

        private string ToString(StringBuilder builder, Unit unit)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            // Each term appends its prefix symbol, its name, an exponent only when above 1, and
            // '/'; when the chain ends, the trailing '/' is removed.
            if (unit == null)
            {
                return builder.Remove(builder.Length - 1, 1).ToString();
            }
            else
            {
                builder.AppendFormat("{0}{1}{2}/", unit.Prefix.Symbol, unit.Name ?? string.Empty, unit.Exponent > 1 ? unit.Exponent.ToString() : string.Empty);
                return ToString(builder, unit.InnerUnit);
            }
        }

        public override int GetHashCode()
        {
            // Folds prefix, name, exponent and the hash of the whole divisor chain, the same
            // fields Equals compares.
            int hashCode = 1078193479;
            hashCode = (hashCode * -1521134295) + this.Prefix.GetHashCode();
            hashCode = (hashCode * -1521134295) + (this.Name == null ? 0 : this.Name.GetHashCode());
            hashCode = (hashCode * -1521134295) + this.Exponent.GetHashCode();
            hashCode = (hashCode * -1521134295) + (this.InnerUnit == null ? 0 : this.InnerUnit.GetHashCode());
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // Also false for null, since null is not a Unit.
            if (!(obj is Unit))
            {
                return false;
            }

            return this.Equals((Unit)obj);
        }

        public bool Equals(Unit other)
        {
            return ReferenceEquals(this, other) ||
                this.Equals(other, UnitFields.Prefix | UnitFields.Name | UnitFields.Exponent | UnitFields.InnerUnit);
        }

        private bool Equals(Unit other, UnitFields fields)
        {
            return Unit.Equals(this, other, fields);
        }

        internal static bool Equals(Unit x, Unit y, UnitFields fields)
        {
            // Two nulls are equal and a single null is not; otherwise each field selected in
            // fields must match, with names compared case-sensitively under the invariant culture.
            if (x != null || y != null)
            {
                if (x != null && y != null)
                {
                    if ((fields & UnitFields.Prefix) == UnitFields.Prefix ? object.Equals(x.Prefix, y.Prefix) : true)
                    {
                        if ((fields & UnitFields.Name) == UnitFields.Name ? string.Equals(x.Name, y.Name, StringComparison.InvariantCulture) : true)
                        {
                            if ((fields & UnitFields.Exponent) == UnitFields.Exponent ? object.Equals(x.Exponent, y.Exponent) : true)
                            {
                                // The divisor chains are compared through the two-argument Equals,
                                // so every field of every divisor counts whatever fields selects.
                                if ((fields & UnitFields.InnerUnit) == UnitFields.InnerUnit ? !Unit.Equals(x.InnerUnit, y.InnerUnit) : false)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public static bool Equals(Unit x, Unit y)
        {
            return Unit.Equals(x, y, UnitFields.Prefix | UnitFields.Name | UnitFields.Exponent | UnitFields.InnerUnit);
        }

        public int CompareTo(Unit other)
        {
            // Any unit sorts after null.
            if (other == null)
            {
                return 1;
            }

            // The prefix is left out only for the outer term, not inside the divisors: km/s and
            // m/s are comparable, while m/ms against m/s throws.
            if (!this.Equals(other, UnitFields.Name | UnitFields.Exponent | UnitFields.InnerUnit))
            {
                throw new ArgumentException("Non comparable units", "other");
            }

            // Ordering is left to UnitPrefix, so km and m sort by how their prefixes compare.
            return this.Prefix.CompareTo(other.Prefix);
        }

        /// <summary>
        /// Throws on invalid text, as the string constructor does.
        /// </summary>
        public static explicit operator Unit(string value)
        {
            return new Unit(value);
        }

        public static implicit operator string(Unit value)
        {
            // A null unit converts to null rather than throwing.
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Combines two units term by term: at most one numerator may survive, a numerator cancels
        /// against a matching divisor on the other side, divisors with the same name add their
        /// exponents, and the first list element becomes the numerator of the result.
        /// </summary>
        internal static Unit Multiply(Unit x, Unit y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException("x or y");
            }

            List<Unit> units = new List<Unit>();

            // Like terms with the same prefix add their exponents: m2 × m gives m3; the empty
            // numerator of "/s" stays exponent 1.
            if (Equals(x, y, UnitFields.Prefix | UnitFields.Name))
            {
                units.Add(new Unit(x.Prefix, x.Name, x.Name == string.Empty ? 1 : x.Exponent + y.Exponent));
            }

            // Looks for a divisor of y with x's prefix and name: when x is m and y has such a
            // divisor m2, no m numerator is kept and the leftover m joins y's divisors below.
            Unit yInnerUnitWithSameName = y.InnerUnits.Where(yiu => Equals(yiu, x, UnitFields.Prefix | UnitFields.Name)).FirstOrDefault();
            if (yInnerUnitWithSameName == null)
            {
                // Skipped when the first step already combined a term of this name.
                if (!units.Exists(match => string.Equals(match.Name, y.Name, StringComparison.InvariantCulture)))
                {
                    units.Add(new Unit(x.Prefix, x.Name, x.Exponent));
                }
            }
            else
            {
                // Keeps only a positive remainder: m3 against a y divisor m becomes m2, and equal
                // exponents remove the term.
                if ((x.Exponent - yInnerUnitWithSameName.Exponent) > 0)
                {
                    units.Add(new Unit(x.Prefix, x.Name, x.Exponent - yInnerUnitWithSameName.Exponent));
                }
            }

            // The same cancellation from y's side, against x's divisors.
            Unit xInnerUnitWithSameName = x.InnerUnits.Where(xiu => Equals(xiu, y, UnitFields.Prefix | UnitFields.Name)).FirstOrDefault();
            if (xInnerUnitWithSameName == null)
            {
                // Only the combined term, with y's prefix and name, keeps y out, so km × m does not
                // drop m.
                if (!units.Exists(match => Equals(match, y, UnitFields.Prefix | UnitFields.Name)))
                {
                    units.Add(new Unit(y.Prefix, y.Name, y.Exponent));
                }
            }
            else
            {
                if ((y.Exponent - xInnerUnitWithSameName.Exponent) > 0)
                {
                    units.Add(new Unit(y.Prefix, y.Name, y.Exponent - xInnerUnitWithSameName.Exponent));
                }
            }

            // With two candidates, an empty-name numerator from a reversed unit gives way to the
            // named one, so m times '/s' keeps m.
            if (units.Count > 1)
            {
                if (units.Exists(match => match.Name == string.Empty))
                {
                    units.RemoveAll(match => match.Name == string.Empty);
                }
            }

            // Two named numerators remain, as in m × s, which has no single numerator.
            if (units.Count > 1)
            {
                throw new ArgumentException("Composite units are not supported.");
            }

            // Names whose divisors from both sides were already merged in the loop over x, so the
            // loop over y does not add them twice.
            List<string> combinedUnitNames = new List<string>();

            foreach (Unit xUnit in x.InnerUnits)
            {
                if (!Equals(xUnit, xInnerUnitWithSameName))
                {
                    // Divisors pair up by name alone and the merged term keeps x's prefix, so x's
                    // s2 and y's s give s3.
                    var yUnit = y.InnerUnits.Where(u => string.Equals(u.Name, xUnit.Name, StringComparison.InvariantCulture)).FirstOrDefault();
                    if (yUnit == null)
                    {
                        units.Add(xUnit);
                    }
                    else
                    {
                        units.Add(new Unit(xUnit.Prefix, xUnit.Name, (xUnit.Exponent + yUnit.Exponent)));
                        combinedUnitNames.Add(xUnit.Name);
                    }
                }
                else
                {
                    // x's divisor that cancelled y's numerator keeps only a positive remainder: a
                    // divisor s2 against a numerator s leaves the divisor s.
                    if ((xInnerUnitWithSameName.Exponent - y.Exponent) > 0)
                    {
                        units.Add(new Unit(xInnerUnitWithSameName.Prefix, xInnerUnitWithSameName.Name, xInnerUnitWithSameName.Exponent - y.Exponent));
                    }
                }
            }

            foreach (Unit yUnit in y.InnerUnits)
            {
                if (!Equals(yUnit, yInnerUnitWithSameName))
                {
                    var xUnit = x.InnerUnits.Where(u => string.Equals(u.Name, yUnit.Name, StringComparison.InvariantCulture)).FirstOrDefault();
                    if (xUnit == null)
                    {
                        units.Add(yUnit);
                    }
                    else
                    {
                        if (!combinedUnitNames.Exists(name => string.Equals(name, yUnit.Name, StringComparison.InvariantCulture)))
                        {
                            units.Add(new Unit(yUnit.Prefix, yUnit.Name, (yUnit.Exponent + xUnit.Exponent)));
                        }
                    }
                }
                else
                {
                    if ((yInnerUnitWithSameName.Exponent - x.Exponent) > 0)
                    {
                        units.Add(new Unit(yInnerUnitWithSameName.Prefix, yInnerUnitWithSameName.Name, yInnerUnitWithSameName.Exponent - x.Exponent));
                    }
                }
            }

            // With two or more divisors, they are sorted by name behind the numerator, so kg/s
            // divided by m comes out as kg/m/s.
            if (units.Count > 2)
            {
                Unit[] inner = new Unit[units.Count - 1];
                units.CopyTo(1, inner, 0, units.Count - 1);
                units.RemoveRange(1, units.Count - 1);
                units.AddRange(inner.OrderBy(iu => iu.Name));
            }

            // Everything cancelled, or only the empty numerator is left, so a dimensionless result
            // comes back as null.
            if (units.Count == 0 || (units.Count == 1 && units[0].Name == string.Empty))
            {
                return null;
            }

            // The list constructor refuses a divisor chain that repeats a name.
            return new Unit(units);
        }

        internal static Unit Divide(Unit x, Unit y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException("x or y");
            }

            // m ÷ s: Reverse(s) is the empty-name term over s; Multiply drops the empty term
            // beside m and keeps s as divisor, giving m/s.
            return Multiply(x, Reverse(y));
        }

        internal static Unit Reverse(Unit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            List<Unit> units = unit.Units.ToList();
            // A lone term goes under an empty-name numerator, so m becomes the empty term over m.
            if (units.Count == 1)
            {
                units.Insert(0, new Unit(UnitPrefixes.Default, string.Empty, 1));
                return new Unit(units);
            }
            else if (units.Count > 1)
            {
                // Swaps the numerator with the first denominator, so m/s becomes s/m; only the
                // first denominator moves, and the rest stay denominators. An empty numerator is
                // dropped, so "/s" becomes s.
                Unit temporary = units[0];
                units[0] = units[1];
                units[1] = temporary;
                units.RemoveAll(match => match.Name == string.Empty);
                return new Unit(units);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public static bool TryParse(string s, out Unit result)
        {
            // result stays null on every false return.
            result = null;

            if (s == null)
            {
                return false;
            }

            // Each piece between '/' is one term; the first is the numerator, and an empty first
            // piece, as in '/s', gives the empty-name term.
            string[] innerUnitNames = s.Split(InnerUnitSeparator);
            List<Unit> innerUnits = new List<Unit>(innerUnitNames.Length);

            foreach(string innerUnitName in innerUnitNames)
            {
                var innerUnitMatch = Regex.Match(innerUnitName.Trim(), Unit.UnitExponentPattern);
                // An exponent of zero, or one too large for an int, is no valid unit.
                int parsedExponent;
                if (innerUnitMatch.Groups["Exponent"].Length > 0 && !(int.TryParse(innerUnitMatch.Groups["Exponent"].Value, out parsedExponent) && parsedExponent > 0))
                {
                    return false;
                }

                // Registered names win, matched ignoring case but kept as written: with 'min'
                // registered it is one name, otherwise it splits into prefix m and name in.
                if (innerUnitMatch.Success && innerUnitMatch.Groups["Unit"].Length > 0 && Unit.UnitNames.Contains(innerUnitMatch.Groups["Unit"].Value, StringComparer.InvariantCultureIgnoreCase))
                {
                    innerUnits.Add(new Unit(UnitPrefixes.Default, innerUnitMatch.Groups["Unit"].Value, innerUnitMatch.Groups["Exponent"].Value.Length > 0 ? int.Parse(innerUnitMatch.Groups["Exponent"].Value) : 1));
                    continue;
                }

                var unitExponentMatch = innerUnitMatch;
                // Second reading, splitting a leading prefix from the name.
                innerUnitMatch = Regex.Match(innerUnitName.Trim(), Unit.PrefixUnitExponentPattern);

                if (!innerUnitMatch.Success)
                {
                    // Text the prefix pattern cannot match has no prefix; its name and exponent are
                    // those the unit pattern found, so "s2" is s squared.
                    innerUnits.Add(new Unit(UnitPrefixes.Default, unitExponentMatch.Groups["Unit"].Value, unitExponentMatch.Groups["Exponent"].Value.Length > 0 ? int.Parse(unitExponentMatch.Groups["Exponent"].Value) : 1));
                    continue;
                }

                // A prefix letter with nothing after it is the name itself: 'm' is the name m, not
                // a prefix, while 'km2' is prefix k, name m, exponent 2.
                var prefix = innerUnitMatch.Groups["Prefix"].Length > 0 && innerUnitMatch.Groups["Unit"].Length == 0 ? null : innerUnitMatch.Groups["Prefix"].Length > 0 ? innerUnitMatch.Groups["Prefix"].Value : null;
                var unitName = (innerUnitMatch.Groups["Prefix"].Length > 0 && innerUnitMatch.Groups["Unit"].Length == 0 ? innerUnitMatch.Groups["Prefix"].Value : innerUnitMatch.Groups["Unit"].Length > 0 ? innerUnitMatch.Groups["Unit"].Value : null);
                var exponent = innerUnitMatch.Groups["Exponent"].Value.Length > 0 ? int.Parse(innerUnitMatch.Groups["Exponent"].Value) : 1;

                innerUnits.Add(new Unit((UnitPrefix)prefix, unitName, exponent));
            }

            // Repeated names are checked across all pieces, ignoring prefixes, so 'm/km' fails.
            if (Unit.ContainsDuplicates(innerUnits))
            {
                return false;
            }

            result = new Unit(innerUnits);
            return true;
        }

        /// <summary>
        /// Groups by Name with the default string comparer, so names differing only in case count
        /// as different and prefixes are ignored.
        /// </summary>
        private static bool ContainsDuplicates(IEnumerable<Unit> units)
        {
            var unitsByName = from u in units
                              group u by u.Name into g
                              select g;

            var duplicates = from g in unitsByName
                             where g.Count() > 1
                             select g;

            return duplicates.FirstOrDefault() != null;
        }
    }
}
