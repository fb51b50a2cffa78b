using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galvetix
{
    /// <summary>
    /// One end of an interval: a value, whether it is the lower or the upper end, and whether the
    /// value itself is included. A null value stands for infinity on its side.
    /// </summary>
    [Serializable]
    [DataContract(Name = "BoundOf{0}")]
    public sealed class Bound<T> : IComparable<Bound<T>>
    {
        public Bound(BoundType type, BoundDirection direction, T value)
        {
            this.Type = type;
            this.Direction = direction;
            this.Value = value;
        }

        [DataMember]
        public BoundType Type { get; private set; }

        [DataMember]
        public BoundDirection Direction { get; private set; }

        [DataMember]
        public T Value { get; private set; }

        /// <summary>
        /// Orders bounds along the value line: an infinite lower bound comes first and an infinite
        /// upper bound last; at equal values an opened lower bound stands just after the value, an
        /// opened upper bound just before it and a closed bound on it.
        /// </summary>
        public int CompareTo(Bound<T> other)
        {
            if (other == null)
            {
                return 1;
            }

            int compare = this.Side.CompareTo(other.Side);
            if (compare == 0 && this.Side == 0)
            {
                compare = Comparer<T>.Default.Compare(this.Value, other.Value);
                if (compare == 0)
                {
                    compare = this.Offset.CompareTo(other.Offset);
                }
            }

            return compare;
        }

        /// <summary>
        /// -1 for minus infinity, 1 for plus infinity and 0 for a finite value.
        /// </summary>
        private int Side
        {
            get { return !Bound.IsInfinity(this.Value) ? 0 : this.Type == BoundType.Lower ? -1 : 1; }
        }

        /// <summary>
        /// Where the bound stands against its own value: -1 just before, 0 on it, 1 just after.
        /// </summary>
        private int Offset
        {
            get { return this.Direction == BoundDirection.Closed ? 0 : this.Type == BoundType.Lower ? 1 : -1; }
        }
    }
}
