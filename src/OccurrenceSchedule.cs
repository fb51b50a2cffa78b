using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galvetix
{
    /// <summary>
    /// Defines the occurrence of an event in time.
    /// </summary>
    [DataContract]
    [Serializable]
    public struct OccurrenceSchedule : ICloneable, IEquatable<OccurrenceSchedule>
    {
        /// <summary>
        /// Holds the value of the <see cref="OccursOn"/> property.
        /// </summary>
        [DataMember(Name = "OccursOn", EmitDefaultValue = false)]
        private DateTime occursOn;

        /// <summary>
        /// Holds the value of the <see cref="DueTime"/> property.
        /// </summary>
        [DataMember(Name = "DueTime", EmitDefaultValue = false)]
        private TimeSpan dueTime;

        /// <summary>
        /// Gets the occurrence at future moment in time.
        /// </summary>
        public DateTime OccursOn
        {
            // The constructor taking only a date stores it converted to universal time, while the
            // constructor taking a due time stores it unchanged.
            get { return this.occursOn; }
        }

        /// <summary>
        /// Gets the time remaining until the scheduled moment occurs.
        /// </summary>
        public TimeSpan DueTime
        {
            // Fixed when the instance is built; it does not count down as time passes.
            get { return this.dueTime; }
        }

        /// <summary>
        /// Gets a schedule set for the current moment in time.
        /// </summary>
        internal static OccurrenceSchedule Now
        {
            // Uses local time without conversion and a zero due time, unlike the single-argument
            // constructor.
            get { return new OccurrenceSchedule(DateTime.Now, TimeSpan.Zero); }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Scheduled on {0} in {1}", this.OccursOn, this.DueTime);
        }

        /// <summary>
        /// Gets a hash code generated for objects of type <see cref="OccurrenceSchedule"/>.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="OccurrenceSchedule"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Seed and multiplier combine the two fields so that swapping or changing either one
            // changes the hash.
            int i = 1078193480;
            i = (i * -1521134295) + EqualityComparer<DateTime>.Default.GetHashCode(this.OccursOn);
            i = (i * -1521134295) + EqualityComparer<TimeSpan>.Default.GetHashCode(this.DueTime);
            return i;
        }

        /// <summary>
        /// Determines whether the current <see cref="OccurrenceSchedule"/>
        /// is equal to the specified <see cref="System.Object" />.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance;
        ///   otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (!(obj is OccurrenceSchedule))
            {
                return false;
            }

            // Unboxing is safe here because the type test above already rejected every other type,
            // including null.
            return this.Equals((OccurrenceSchedule)obj);
        }

        /// <summary>
        /// Determines whether the current <see cref="OccurrenceSchedule"/>
        /// is equal to the specified <see cref="System.Object" />.
        /// </summary>
        /// <param name="other">The object to compare with the current instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance;
        ///   otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(OccurrenceSchedule other)
        {
            // Both fields must match exactly, so the same moment stored once as local and once as
            // universal time compares unequal.
            return object.Equals(this.OccursOn, other.OccursOn) && object.Equals(this.DueTime, other.DueTime);
        }

        /// <summary>
        /// Creates a new <see cref="OccurrenceSchedule"/> object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new <see cref="OccurrenceSchedule"/> object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // A plain copy; as a struct with two value fields, it holds no shared state.
            return new OccurrenceSchedule(this.OccursOn, this.DueTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OccurrenceSchedule"/> struct.
        /// </summary>
        /// <param name="occursOn">The occurrence at future moment in time.</param>
        public OccurrenceSchedule(DateTime occursOn)
        {
            // translate schedule to utc time:
            occursOn = occursOn.AsUniversalTime();

            // calculate the time remaining for schedule to occur:
            this.occursOn = occursOn;
            // The due time is measured against the local clock at construction, so it is negative
            // for a moment already past.
            this.dueTime = occursOn.SubtractWithDaylightTime(DateTime.Now);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OccurrenceSchedule"/> struct.
        /// </summary>
        /// <param name="occursOn">The occurrence at future moment in time.</param>
        /// <param name="dueTime">The time remaining for scheduled event to occur.</param>
        public OccurrenceSchedule(DateTime occursOn, TimeSpan dueTime)
        {
            this.occursOn = occursOn;
            this.dueTime = dueTime;
        }

        /// <summary>
        /// Indicates whether two <see cref="OccurrenceSchedule" /> objects are the same.
        /// </summary>
        /// <param name="left">The left value.</param>
        /// <param name="right">The right value.</param>
        /// <returns><c>true</c> if left and right are the same; otherwise, <c>false</c>.</returns>
        public static bool operator ==(OccurrenceSchedule left, OccurrenceSchedule right)
        {
            // Boxes both operands and defers to Equals, so the result always agrees with the typed
            // Equals.
            return object.Equals(left, right);
        }

        /// <summary>
        /// Indicates whether two <see cref="OccurrenceSchedule" /> objects are different.
        /// </summary>
        /// <param name="left">The left value.</param>
        /// <param name="right">The right value.</param>
        /// <returns><c>true</c> if left and right are different; otherwise, <c>false</c>.</returns>
        public static bool operator !=(OccurrenceSchedule left, OccurrenceSchedule right)
        {
            return !object.Equals(left, right);
        }
    }
}
