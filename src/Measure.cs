using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace Galvetix
{
    /// <summary>
    /// Provides a unit of measure.
    /// </summary>
    /// <typeparam name="T">The type whose instance is used to define measurements.</typeparam>
    [DataContract(Name = "MeasureOf{0}")]
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Types match keyword to be given as constraint.")]
    public struct Measure<T> : IFormattable, IComparable<Measure<T>>, IEquatable<Measure<T>>
    {
        /// <summary>
        /// Holds the value of the <see cref="Value"/> property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T _value;

        /// <summary>
        /// Holds the value of the <see cref="Unit"/> property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Unit _unit;

        /// <summary>
        /// Gets or sets the value from which to extract or add a measure.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 1)]
        [XmlElement(ElementName = "Value", Order = 1)]
        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets or sets the unit of measurement.
        /// </summary>
        /// <value>The unit.</value>
        [XmlIgnore]
        public Unit Unit
        {
            get { return _unit; }
            private set { _unit = value; }
        }

        /// <summary>
        /// Gets or sets the serialized unit of measurement. This member is intended to facilitate serialization only.
        /// </summary>
        /// <value>The serialized unit of measurement.</value>
        [DataMember(EmitDefaultValue = false, Name = "Unit", Order = 2)]
        [XmlElement(ElementName = "Unit", Order = 2)]
        public string SerializedUnit
        {
            // Relies on conversions between Unit and string defined on Unit, so the unit
            // round-trips through its text form when serialized.
            get { return this.Unit; }
            set { this.Unit = (Unit)value; }
        }

        /// <summary>
        /// Gets the list of units of measure.
        /// </summary>
        /// <value>The collection of units of measurement.</value>
        private IEnumerable<Unit> Units
        {
            // Null when the measure has no unit, so callers must check before enumerating.
            get { return this.Unit == null ? null : this.Unit.Units; }
        }

        /// <summary>
        /// Gets the list of units of measure.
        /// </summary>
        /// <value>The collection of units of measurement.</value>
        private IEnumerable<Unit> InnerUnits
        {
            get { return this.Unit == null ? null : this.Unit.InnerUnits; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Measure&lt;T&gt;"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        public Measure(T value)
            : this(value, null)
        {
            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Measure&lt;T&gt;"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit of measurement.</param>
        public Measure(T value, Unit unit)
        {
            // set
            _value = value;
            _unit = unit;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Measure&lt;T&gt;"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit of measurement.</param>
        public Measure(T value, string unit)
        {
            // set
            _value = value;
            _unit = new Unit(unit);
        }

        /// <summary>
        /// Returns a formatted string that represents this instance.
        /// </summary>
        /// <param name="formatProvider">
        /// Provides information about the target (caller), or null to obtain
        /// format information from the current locale setting of the operating system.
        /// </param>
        /// <returns>A string that represents this instance.</returns>
        public string ToString(IFormatProvider formatProvider)
        {
            return this.ToString(null, formatProvider);
        }

        /// <summary>
        /// Returns a formatted string that represents this instance.
        /// </summary>
        /// <param name="format">
        /// Describes how to display the value, or <c>null</c>
        /// to use the default format for the type.
        /// </param> 
        /// <param name="formatProvider">
        /// Provides information about the target (caller), or
        /// <c>null</c> to obtain format information from the
        /// current locale setting of the operating system.
        /// </param>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A missing unit prints only the value, with no trailing space.
            string unit = this.Unit == null ? string.Empty : this.Unit.ToString();

            // ensure the instance value is formattable:
            if (!typeof(IFormattable).IsAssignableFrom(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)))
            {
                // Checked at call time rather than by a type constraint, so a T without
                // IFormattable fails only when this overload is used; a nullable T is checked by
                // its underlying type.
                throw new InvalidOperationException(string.Format(
                    "The type {0} does not implement the {1} interface.", typeof(T).Name, typeof(IFormattable).FullName));
            }

            return unit == string.Empty
                ? string.Format("{0}", (Value as IFormattable).ToString(format, formatProvider))
                : string.Format("{0} {1}", (Value as IFormattable).ToString(format, formatProvider), unit);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.Unit == null
                ? string.Format("{0}", this.Value)
                : string.Format("{0} {1}", this.Value, this.Unit);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int i = 1078193479;
            // Throws for a null Value when T is a reference or nullable type with no value.
            i = (i * -1521134295) + this.Value.GetHashCode();
            i = (i * -1521134295) + (this.Unit == null ? 0 : this.Unit.GetHashCode());
            return i;
        }

        /// <summary>
        /// Determines whether the current <see cref="Measure&lt;T&gt;"/> is equal to the specified <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// True if the specified <see cref="System.Object"/> is equal to the current
        /// <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Measure<T>))
            {
                return false;
            }

            return this.Equals((Measure<T>)obj);
        }

        /// <summary>
        /// Determines whether the current <see cref="Measure&lt;T&gt;"/> is equal to the specified <see cref="System.Object"/>.
        /// </summary>
        /// <param name="other">The <see cref="Measure&lt;T&gt;"/> to compare with the current <see cref="Measure&lt;T&gt;"/>.</param>
        /// <returns>
        /// True if the specified <see cref="System.Object"/> is equal to the current
        /// <see cref="Measure&lt;T&gt;"/>; otherwise, false.
        /// </returns>
        public bool Equals(Measure<T> other)
        {
            // Compares raw values and units without scaling, so 1 km and 1000 m are unequal here
            // although CompareTo treats them as equal.
            return object.Equals(this.Value, other.Value) && Unit.Equals(this.Unit, other.Unit);
        }

        /// <summary>
        /// Compares this instance with a specified measurement and indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified string.
        /// </summary>
        /// <param name="other">A measurement to compare.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates whether this instance precedes, follows,
        /// or appears in the same position in the sort order as the value parameter.
        /// </returns>
        public int CompareTo(Measure<T> other)
        {
            Measure<T> thisScaled;
            Measure<T> otherScaled;
            // Both sides are brought to a shared prefix first, so 1 km compared with 500 m
            // compares 1000 with 500.
            Measure<T>.Scale(this, other, out thisScaled, out otherScaled);

            // ensure measures are related:
            if (!Unit.Equals(thisScaled.Unit, otherScaled.Unit))
            {
                // Units that still differ after scaling, such as metres against seconds, cannot be
                // ordered.
                throw new ArgumentException("Non comparable units.");
            }

            // perform comparison
            return Comparer<T>.Default.Compare(thisScaled.Value, otherScaled.Value);
        }

        /// <summary>Converts a value to the value type of the measure, using the underlying type of a nullable type.</summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>The converted value.</returns>
        private T ChangeType(object value)
        {
            Type underlyingType = Nullable.GetUnderlyingType(typeof(T));
            // Convert.ChangeType rejects Nullable types, so the underlying type is used; invariant
            // culture keeps the result independent of the thread's locale.
            return (T)Convert.ChangeType(value, underlyingType == null ? typeof(T) : underlyingType, CultureInfo.InvariantCulture);
        }

        /// <summary>Multiplies a value by 10 raised to a power; a negative power divides by its inverse, so an integer value does not become zero.</summary>
        /// <param name="value">The value to be scaled.</param>
        /// <param name="power">The power of 10.</param>
        /// <returns>The scaled value.</returns>
        private T MultiplyByPowerOfTen(T value, double power)
        {
            return power < 0
                ? Operator<T>.Divide.Invoke(value, ChangeType(Math.Pow(10d, -power)))
                : Operator<T>.Multiply.Invoke(value, ChangeType(Math.Pow(10d, power)));
        }

        /// <summary>
        /// Scales a measurement to a relative prefix based on the ratio between their exponents.
        /// </summary>
        /// <param name="prefix">The new unit measurement prefix.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// current measurement scaled by <paramref name="prefix"/>.
        /// </returns>
        public Measure<T> ScaleTo(UnitPrefix prefix)
        {
            // ensure unit is not null:
            if (this.Unit == null)
            {
                throw new InvalidOperationException("Scaling is not possible on measure with no unit.");
            }

            // ensure source will change:
            if (prefix.CompareTo(this.Unit.Prefix) == 0)
            {
                // Returning early avoids a multiplication by 1 that could still lose precision for
                // floating types.
                return this;
            }

            // The factor is 10 raised to the prefix gap times the unit exponent; moving 2 km² to
            // metres uses 10^((3-0)*2), giving 2,000,000 m².
            T value = MultiplyByPowerOfTen(this.Value, (this.Unit.Prefix.Exponent - prefix.Exponent) * (double)this.Unit.Exponent);

            // Only the prefix changes; name, exponent and inner unit are kept.
            return new Measure<T>(value, new Unit(prefix, this.Unit.Name, this.Unit.Exponent, this.Unit.InnerUnit));
        }

        /// <summary>
        /// Scales an inner unit of a measurement to a relative prefix based on the ratio between their exponents.
        /// </summary>
        /// <param name="innerUnit">The inner unit to be scaled.</param>
        /// <param name="prefix">The new unit measurement prefix.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// current measurement scaled by <paramref name="prefix"/>.
        /// </returns>
        public Measure<T> ScaleInnerUnitTo(Unit innerUnit, UnitPrefix prefix)
        {
            if (innerUnit == null)
            {
                throw new ArgumentNullException("innerUnit");
            }

            // Without a unit the list is empty, so the lookup below always fails with an argument
            // error.
            List<Unit> units = this.Unit != null ? this.Units.ToList() : new List<Unit>();
            int matchIndex = units.FindIndex(match =>
            {
                return Unit.Equals(match, innerUnit);
            });

            if (matchIndex == -1)
            {
                throw new ArgumentException("Inner unit not found.", "innerUnit");
            }

            // ensure source will change:
            if (prefix.CompareTo(innerUnit.Prefix) == 0)
            {
                return this;
            }

            // The exponent difference runs the other way round from ScaleTo because an inner unit
            // sits in the denominator of the compound unit.
            T value = MultiplyByPowerOfTen(this.Value, (prefix.Exponent - innerUnit.Prefix.Exponent) * (double)innerUnit.Exponent);

            // Only the matched inner unit is replaced; all other units keep their position and
            // prefix.
            units[matchIndex] = new Unit(prefix, innerUnit.Name, innerUnit.Exponent);

            return new Measure<T>(value, new Unit(units));
        }

        /// <summary>
        /// Converts a value to a measurement.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        public static explicit operator Measure<T>(T value)
        {
            return new Measure<T>(value);
        }

        /// <summary>
        /// Converts a measurement to a value.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        public static implicit operator T(Measure<T> value)
        {
            return value.Value;
        }

        /// <summary>
        /// Adds two measurements.
        /// </summary>
        /// <param name="x">The measurement to add to.</param>
        /// <param name="y">The measurement to add.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// sum of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator +(Measure<T> x, Measure<T> y)
        {
            if (x.Unit == null)
            {
                // A unitless side takes on the unit of the other side with no scaling, so 5 plus 3
                // m gives 8 m.
                return y.Unit == null
                    ? new Measure<T>(Operator<T>.Add.Invoke(x.Value, y.Value))
                    : new Measure<T>(Operator<T>.Add.Invoke(x.Value, y.Value), y.Unit);
            }

            if (y.Unit == null)
            {
                return new Measure<T>(Operator<T>.Add.Invoke(x.Value, y.Value), x.Unit);
            }

            // Scaling happens only when both sides carry units; the mixed cases above skip it.
            Measure<T> xScaled;
            Measure<T> yScaled;
            Measure<T>.Scale(x, y, out xScaled, out yScaled);

            // ensure measures are additive:
            if (!Unit.Equals(xScaled.Unit, yScaled.Unit))
            {
                throw new ArgumentException("Operation not possible on measures with different unit.");
            }

            T value = Operator<T>.Add.Invoke(xScaled.Value, yScaled.Value);

            // After scaling both units are equal, so the unit of x is the shared result unit.
            return new Measure<T>(value, xScaled.Unit);
        }

        /// <summary>
        /// Adds a value to a measurement.
        /// </summary>
        /// <param name="x">The measurement to add to.</param>
        /// <param name="y">The value to add.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents
        /// the sum of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator +(Measure<T> x, T y)
        {
            // Adds the bare value without any unit check or scaling.
            T value = Operator<T>.Add.Invoke(x.Value, y);
            return new Measure<T>(value, x.Unit);
        }

        /// <summary>
        /// Subtracts two measurements.
        /// </summary>
        /// <param name="x">The measurement to subtract from.</param>
        /// <param name="y">The measurement to subtract.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the difference
        /// of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator -(Measure<T> x, Measure<T> y)
        {
            if (x.Unit == null)
            {
                return y.Unit == null
                    ? new Measure<T>(Operator<T>.Subtract.Invoke(x.Value, y.Value))
                    : new Measure<T>(Operator<T>.Subtract.Invoke(x.Value, y.Value), y.Unit);
            }

            if (y.Unit == null)
            {
                return new Measure<T>(Operator<T>.Subtract.Invoke(x.Value, y.Value), x.Unit);
            }

            Measure<T> xScaled;
            Measure<T> yScaled;
            Measure<T>.Scale(x, y, out xScaled, out yScaled);

            // ensure measures are subtractive:
            if (!Unit.Equals(xScaled.Unit, yScaled.Unit))
            {
                throw new ArgumentException("Operation not possible on measures with different unit.");
            }

            T value = Operator<T>.Subtract.Invoke(xScaled.Value, yScaled.Value);

            return new Measure<T>(value, xScaled.Unit);
        }

        /// <summary>
        /// Subtracts a value from a measurement.
        /// </summary>
        /// <param name="x">The measurement to subtract from.</param>
        /// <param name="y">The value to subtract.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the difference
        /// of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator -(Measure<T> x, T y)
        {
            T value = Operator<T>.Subtract.Invoke(x.Value, y);
            return new Measure<T>(value, x.Unit);
        }

        /// <summary>
        /// Scales measurements x and y for uniformity to a common unit.
        /// </summary>
        /// <param name="x">The measurement x.</param>
        /// <param name="y">The measurement y.</param>
        /// <param name="xScaled">The scaled measurement x.</param>
        /// <param name="yScaled">The scaled measurement y.</param>
        private static void Scale(Measure<T> x, Measure<T> y, out Measure<T> xScaled, out Measure<T> yScaled)
        {
            // exit if x or y is unitless:
            if (x.Unit == null || y.Unit == null)
            {
                // Nothing to align when either side has no unit.
                xScaled = x;
                yScaled = y;
                return;
            }

            // set xs and ys as scale copies of x and y, respectively:
            Measure<T> xs = Unit.Equals(x.Unit, y.Unit, UnitFields.Name)
                && y.Unit != null && y.Unit.Prefix.CompareTo(x.Unit.Prefix) < 0
                    ?
                x.ScaleTo(y.Unit.Prefix)
                    :
                x;
            // Only the side with the larger prefix is rescaled, to the smaller one, so 1 km plus
            // 200 m becomes 1000 m plus 200 m.
            Measure<T> ys = Unit.Equals(x.Unit, y.Unit, UnitFields.Name)
                && x.Unit != null && x.Unit.Prefix.CompareTo(y.Unit.Prefix) < 0
                    ?
                y.ScaleTo(x.Unit.Prefix)
                    :
                y;

            // synchronize insider units:
            var unitPairs = from xiu in xs.InnerUnits
                            join yiu in ys.InnerUnits on xiu.Name ?? string.Empty equals yiu.Name ?? string.Empty
                            select new Pair<Unit, Unit>(xiu, yiu);
            // Inner units are paired by name, a null name counting as empty, and each pair is
            // moved to the smaller of the two prefixes.
            foreach (var unitPair in unitPairs)
            {
                xs = unitPair.Y.Prefix.CompareTo(unitPair.X.Prefix) < 0
                    ? xs.ScaleInnerUnitTo(unitPair.X, unitPair.Y.Prefix)
                    : xs;
                ys = unitPair.X.Prefix.CompareTo(unitPair.Y.Prefix) < 0
                    ? ys.ScaleInnerUnitTo(unitPair.Y, unitPair.X.Prefix)
                    : ys;
            }

            // synchronize outside units:
            Unit commonOuterUnit = xs.InnerUnits.Where(iu => string.Equals(iu.Name, ys.Unit.Name, StringComparison.InvariantCulture)).FirstOrDefault();
            // Covers a unit of y that appears as an inner unit of x, for example km on one side
            // and m/s on the other.
            if (commonOuterUnit != null)
            {
                xs = commonOuterUnit.Prefix.CompareTo(ys.Unit.Prefix) > 0
                    ? xs.ScaleInnerUnitTo(commonOuterUnit, ys.Unit.Prefix): 
                    xs;
                ys = commonOuterUnit.Prefix.CompareTo(ys.Unit.Prefix) < 0
                    ? ys.ScaleTo(commonOuterUnit.Prefix)
                    : ys;
            }

            // synchronize to inside units:
            Unit commonInnerUnit = ys.InnerUnits.Where(iu => string.Equals(iu.Name, xs.Unit.Name, StringComparison.InvariantCulture)).FirstOrDefault();
            // The mirror case: the unit of x appears as an inner unit of y.
            if (commonInnerUnit != null)
            {
                xs = commonInnerUnit.Prefix.CompareTo(xs.Unit.Prefix) < 0
                    ? xs.ScaleTo(commonInnerUnit.Prefix)
                    : xs;
                // Compares against xs after it may have been rescaled above, so the order of these
                // two assignments matters.
                ys = commonInnerUnit.Prefix.CompareTo(xs.Unit.Prefix) > 0
                    ? ys.ScaleInnerUnitTo(commonInnerUnit, xs.Unit.Prefix)
                    : ys;
            }

            // assign
            xScaled = xs;
            yScaled = ys;
        }

        /// <summary>
        /// Multiplies two measurements.
        /// </summary>
        /// <param name="x">The first measurement.</param>
        /// <param name="y">The second measurement.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// product of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator *(Measure<T> x, Measure<T> y)
        {
            if (x.Unit == null)
            {
                return y.Unit == null
                    ? new Measure<T>(Operator<T>.Multiply.Invoke(x.Value, y.Value))
                    : new Measure<T>(Operator<T>.Multiply.Invoke(x.Value, y.Value), y.Unit);
            }

            if (y.Unit == null)
            {
                return new Measure<T>(Operator<T>.Multiply.Invoke(x.Value, y.Value), x.Unit);
            }

            Measure<T> xScaled;
            Measure<T> yScaled;
            Measure<T>.Scale(x, y, out xScaled, out yScaled);

            // merge units of measure:
            Unit unit = Unit.Multiply(xScaled.Unit, yScaled.Unit);

            T value = Operator<T>.Multiply.Invoke(xScaled.Value, yScaled.Value);

            return new Measure<T>(value, unit);
        }

        /// <summary>
        /// Multiplies a measurement by a value.
        /// </summary>
        /// <param name="x">The measurement to multiply.</param>
        /// <param name="y">The value to multiply by.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// product of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator *(Measure<T> x, T y)
        {
            T value = Operator<T>.Multiply.Invoke(x.Value, y);
            return new Measure<T>(value, x.Unit);
        }

        /// <summary>
        /// Divides two measurements.
        /// </summary>
        /// <param name="x">The measurement to be divided.</param>
        /// <param name="y">The measurement to divide by.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// quotient of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator /(Measure<T> x, Measure<T> y)
        {
            if (x.Unit == null)
            {
                return y.Unit == null
                    ? new Measure<T>(Operator<T>.Divide.Invoke(x.Value, y.Value))
                    : new Measure<T>(Operator<T>.Divide.Invoke(x.Value, y.Value), Unit.Reverse(y.Unit));
            }

            if (y.Unit == null)
            {
                return new Measure<T>(Operator<T>.Divide.Invoke(x.Value, y.Value), x.Unit);
            }

            Measure<T> xScaled;
            Measure<T> yScaled;
            Measure<T>.Scale(x, y, out xScaled, out yScaled);

            // merge units of measure:
            Unit unit = Unit.Divide(xScaled.Unit, yScaled.Unit);

            T value = Operator<T>.Divide.Invoke(xScaled.Value, yScaled.Value);

            return new Measure<T>(value, unit);
        }

        /// <summary>
        /// Divides a measurement by a value.
        /// </summary>
        /// <param name="x">The measurement to be divided.</param>
        /// <param name="y">The value to divide by.</param>
        /// <returns>
        /// A new <see cref="Measure{T}"/> that represents the
        /// quotient of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        public static Measure<T> operator /(Measure<T> x, T y)
        {
            T value = Operator<T>.Divide.Invoke(x.Value, y);
            return new Measure<T>(value, x.Unit);
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure{T}" /> instances are equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is equal to right; otherwise, false.
        /// </returns>
        public static bool operator ==(Measure<T> left, Measure<T> right)
        {
            // ReferenceEquals on two boxed structs never returns true, and neither boxed side is
            // ever null, so the result comes from Equals.
            return
                object.ReferenceEquals(left, right) ||
                (!object.Equals(left, null) && !object.Equals(right, null) && left.Equals(right));
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure{T}"/> instances are equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is equal to right; otherwise, false.
        /// </returns>
        public static bool operator ==(object left, Measure<T> right)
        {
            if (!(left is Measure<T>))
            {
                return false;
            }

            // A non-measure on the left is never equal, so null == measure is false.
            return ((Measure<T>)left) == right;
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure&lt;T&gt;"/> instances are equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is equal to right; otherwise, false.
        /// </returns>
        public static bool operator ==(Measure<T> left, object right)
        {
            if (!(right is Measure<T>))
            {
                return false;
            }

            return left == ((Measure<T>)right);
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure&lt;T&gt;"/> instances are not equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is not equal to right; otherwise, false.
        /// </returns>
        public static bool operator !=(Measure<T> left, Measure<T> right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure&lt;T&gt;"/> instances are not equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is not equal to right; otherwise, false.
        /// </returns>
        public static bool operator !=(object left, Measure<T> right)
        {
            if (!(left is Measure<T>))
            {
                // A non-measure is always unequal, keeping this consistent with the matching
                // equality operator.
                return true;
            }

            return ((Measure<T>)left) != right;
        }

        /// <summary>
        /// Indicates whether two <see cref="Measure&lt;T&gt;"/> instances are not equal.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        /// True if left is not equal to right; otherwise, false.
        /// </returns>
        public static bool operator !=(Measure<T> left, object right)
        {
            if (!(right is Measure<T>))
            {
                return true;
            }

            return left != ((Measure<T>)right);
        }
    }
}
