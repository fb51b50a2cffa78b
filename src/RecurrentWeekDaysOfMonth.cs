namespace Galvetix
{
    using System;
    using System.Runtime.Serialization;
    using System.Linq.Expressions;

    /// <summary>
    /// A value type holding a week-of-month position, a set of week days and whether any or all of
    /// those days count.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct RecurrentWeekDaysOfMonth : ICloneable, IEquatable<RecurrentWeekDaysOfMonth>
    {
        /// <summary>
        /// EmitDefaultValue false leaves a field out of the serialized data when it holds its
        /// default, so a missing member reads back as that default.
        /// </summary>
        [DataMember(Name = "Position", EmitDefaultValue = false)]
        private WeekOfMonthPosition position;
        [DataMember(Name = "WeekDays", EmitDefaultValue = false)]
        private RecurrentWeekDays weekDays;
        [DataMember(Name = "AnyWeekDays", EmitDefaultValue = false)]
        private bool anyWeekDays;

        /// <summary>Gets the position of the week in the month.</summary>
        /// <value>The position of the week in the month.</value>
        public WeekOfMonthPosition Position { get { return this.position; } }

        /// <summary>Gets the week days.</summary>
        /// <value>The week days.</value>
        public RecurrentWeekDays WeekDays { get { return this.weekDays; } }

        /// <summary>Gets a value indicating whether any of the days.</summary>
        /// <value>true if any week days, false if not.</value>
        public bool AnyWeekDays { get { return this.anyWeekDays; } }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // For example, with AnyWeekDays false this reads "All {days} in the {position} week of
            // the month".
            return string.Format("{0} {1} in the {2} week of the month", this.AnyWeekDays ? "Any" : "All", this.WeekDays, this.Position);
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            int hashCode = 1078193480;
            // Each field is folded in by multiplying the running hash and adding its own hash, so
            // the order of the fields changes the result.
            hashCode = hashCode * -1521134295 + this.Position.GetHashCode();
            hashCode = hashCode * -1521134295 + this.WeekDays.GetHashCode();
            hashCode = hashCode * -1521134295 + this.AnyWeekDays.GetHashCode();
            return hashCode;
        }

        /// <summary>Returns a value that indicates whether the current instance is equal to a specified object.</summary>
        /// <returns>true if obj and this instance are the same type and represent the same value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A boxed instance of this struct compares by value; any other type, null included,
            // gives false.
            if (!(obj is RecurrentWeekDaysOfMonth)) return false;
            return Equals((RecurrentWeekDaysOfMonth)obj);
        }

        /// <summary>Returns a value that indicates whether the current instance is equal to a specified object.</summary>
        /// <returns>true if obj and this instance are the same type and represent the same value; otherwise, false.</returns>
        public bool Equals(RecurrentWeekDaysOfMonth other)
        {
            // All three fields must match; two values with the same days and position but
            // different AnyWeekDays are not equal.
            return
                object.Equals(this.Position, other.Position) &&
                object.Equals(this.WeekDays, other.WeekDays) &&
                object.Equals(this.AnyWeekDays, other.AnyWeekDays);
        }

        /// <summary>Makes a deep copy of this instance.</summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone() { return new RecurrentWeekDaysOfMonth(this.Position, this.WeekDays, this.AnyWeekDays); }

        /// <summary>
        /// Without a flag the value means all of the given week days, not any of them.
        /// </summary>
        public RecurrentWeekDaysOfMonth(WeekOfMonthPosition position, RecurrentWeekDays weekDays) : this(position, weekDays, false) { }
        public RecurrentWeekDaysOfMonth(WeekOfMonthPosition position, RecurrentWeekDays weekDays, bool anyWeekDays)
        {
            this.position = position;
            this.weekDays = weekDays;
            this.anyWeekDays = anyWeekDays;
        }

        /// <summary>
        /// object.Equals boxes both sides and ends in the typed Equals above, so == and Equals
        /// always agree.
        /// </summary>
        public static bool operator ==(RecurrentWeekDaysOfMonth left, RecurrentWeekDaysOfMonth right) { return object.Equals(left, right); }

        public static bool operator !=(RecurrentWeekDaysOfMonth left, RecurrentWeekDaysOfMonth right) { return !object.Equals(left, right); }
    }
}
