using System;
using System.Runtime.Serialization;

namespace Galvetix
{
    /// <summary>
    /// The values lying between a lower and an upper bound.
    /// </summary>
    [Serializable]
    [DataContract(Name = "IntervalOf{0}")]
    public class Interval<T>
    {
        public Interval(Bound<T> lowerBound, Bound<T> upperBound)
        {
            this.LowerBound = lowerBound;
            this.UpperBound = upperBound;
        }

        [DataMember]
        public Bound<T> LowerBound { get; private set; }

        [DataMember]
        public Bound<T> UpperBound { get; private set; }

        /// <summary>
        /// Empty when the lower bound comes after the upper one, as in [5 ; 3], ]3 ; 3] or [3 ; 3[.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.LowerBound.CompareTo(this.UpperBound) > 0; }
        }

        /// <summary>
        /// A single value, as in [3 ; 3].
        /// </summary>
        public bool IsSingleton
        {
            get
            {
                return !Bound.IsInfinity(this.LowerBound.Value) && !Bound.IsInfinity(this.UpperBound.Value)
                    && this.LowerBound.Direction == BoundDirection.Closed && this.UpperBound.Direction == BoundDirection.Closed
                    && object.Equals(this.LowerBound.Value, this.UpperBound.Value);
            }
        }
    }
}
