/*
 * Recurrence with a fixed interval: the next time is the given time plus Period, added on the UTC
 * timeline and returned as local time, so every step is the same elapsed duration even across
 * daylight-saving changes.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix
{
    [Serializable]
    [DataContract]
    public sealed class PeriodRecurrence : Recurrence
    {
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan Period { get; internal set; }

        private PeriodRecurrence() { }

        public PeriodRecurrence(TimeSpan period)
        {
            // Zero or negative periods are rejected, so each computed time lies after the given
            // one.
            if (period <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("period");
            }

            this.Period = period;
        }

        public override string ToString()
        {
            return string.Format("Occurs every {0}", this.Period);
        }

        public override object Clone()
        {
            return new PeriodRecurrence(this.Period);
        }

        protected override DateTime GetNextDateTime(DateTime now)
        {
            var universalTime = now.AsUniversalTime().ToUniversalTime();
            return universalTime.Add(this.Period).ToLocalTime();
        }
    }
}
