/*
 * Runs a callback on a one-shot System.Threading.Timer at times supplied by a Recurrence, either
 * for a set number of occurrences or without end. Every constructor goes through Change, which
 * checks arguments, drops any previous timer and arms a new one for the first due time. Each
 * firing runs the action, counts the occurrence, then either asks the Recurrence for the next
 * schedule and re-arms, or disarms once the count is reached. Progress and failures go to Trace.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Galvetix.Threading
{
    public sealed class ScheduledTimer : IDisposable
    {
        /// <summary>
        /// Used as the period every time the timer is armed, so it fires once and waits for the
        /// callback to re-arm it; the action therefore never overlaps itself on one timer.
        /// </summary>
        private readonly TimeSpan Infinite = Timeout.InfiniteTimeSpan;

        private bool Disposed;

        public Recurrence Recurrence { get; private set; }

        private Timer Timer { get; set; }

        public TimerCallback Action { get; private set; }

        /// <summary>
        /// Zero means no limit; otherwise the total number of runs.
        /// </summary>
        public int Occurrences { get; private set; }

        public OccurrenceSchedule NextSchedule { get; private set; }

        /// <summary>
        /// The 1-based number of the coming run when Occurrences is positive; stays 0 when it is
        /// zero, and is reset to 0 after the last run.
        /// </summary>
        public int NextOccurrence { get; private set; }

        private ScheduledTimer() { }

        public ScheduledTimer(TimerCallback action, Recurrence recurrence) : this(action, null, recurrence, default(DateTime), 0) { }

        public ScheduledTimer(TimerCallback action, object state, Recurrence recurrence) : this(action, state, recurrence, default(DateTime), 0) { }

        public ScheduledTimer(TimerCallback action, Recurrence recurrence, DateTime startingOn) : this(action, null, recurrence, startingOn, 0) { }

        public ScheduledTimer(TimerCallback action, object state, Recurrence recurrence, DateTime startingOn) : this(action, state, recurrence, startingOn, 0) { }

        public ScheduledTimer(TimerCallback action, Recurrence recurrence, DateTime startingOn, int occurrences) : this(action, null, recurrence, startingOn, occurrences) { }

        public ScheduledTimer(TimerCallback action, object state, Recurrence recurrence, DateTime startingOn, int occurrences)
        {
            this.Change(action, state, recurrence, startingOn, occurrences);
        }

        public void Change(TimerCallback action, object state, Recurrence recurrence, DateTime startingOn, int occurrences)
        {
            if (action == null || recurrence == null)
            {
                throw new ArgumentNullException(action == null ? "action" : "recurrence");
            }

            if (occurrences < 0)
            {
                throw new ArgumentOutOfRangeException("occurrences");
            }

            // Dispose(WaitHandle) returns without waiting for a callback that is already running.
            if (this.Timer != null && !this.Disposed)
            {
                this.Timer.Dispose(new InvalidWaitHandle());
                this.Timer = null;
            }

            this.Action = action;
            this.Recurrence = recurrence;
            this.Occurrences = occurrences;
            this.NextOccurrence = this.Occurrences == 0 ? 0 : 1;
            // A default startingOn uses OccurrenceSchedule.Now, anything else a schedule built
            // from that date; either gives the first due time.
            this.NextSchedule = startingOn == default(DateTime) ? OccurrenceSchedule.Now : new OccurrenceSchedule(startingOn);
            // The state object is held by the Timer and handed back on every firing, so it needs
            // no field here.
            this.Timer = new Timer(this.Callback, state, this.NextSchedule.DueTime, this.Infinite);
            Trace.TraceInformation("{0} of {1} {2}", this.Occurrences == 0 ? "Next occurrence" : string.Format("Occurrence {0}", this.NextOccurrence), this.ToString(), this.NextSchedule.ToString());
        }

        private void Callback(object state)
        {
            // The outer try keeps failures outside the action from leaving this thread-pool
            // callback, where an unhandled exception ends the process; if one strikes before
            // re-arming, such as in GetNextSchedule, no later run is scheduled.
            try
            {
                var watch = Stopwatch.StartNew();
                // A failed run is traced and still counts, so the timer is re-armed below.
                try
                {
                    this.Action(state);

                    Trace.TraceInformation("{0} of {1} {2} Completed in {3}", this.Occurrences == 0 ? "Occurrence" : string.Format("Occurrence {0}", this.NextOccurrence), this.ToString(), this.NextSchedule.ToString(), watch.Elapsed);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("{0} of {1} {2} failed due to the error after:\r\n{3}", this.Occurrences == 0 ? "Occurrence" : string.Format("Occurrence {0}", this.NextOccurrence), this.ToString(), this.NextSchedule.ToString(), ex.ToString());
                }

                // For Occurrences = 3: after run 1 this is 2 and the timer re-arms; after run 3 it
                // is 4 > 3, so the timer is disarmed. With no limit it stays 0, and 0 > 0 never
                // holds.
                int nextOccurrence = this.Occurrences == 0 ? this.NextOccurrence : (this.NextOccurrence + 1);
                if (nextOccurrence > this.Occurrences)
                {
                    this.NextSchedule = default(OccurrenceSchedule);
                    if (this.Timer != null && !this.Disposed)
                    {
                        this.Timer.Change(this.Infinite, this.Infinite);
                        Trace.TraceInformation("No more occurrence to schedule on {0} after occurrence {1}", this.ToString(), this.NextOccurrence);
                    }

                    this.NextOccurrence = 0;
                }
                else
                {
                    this.NextOccurrence = nextOccurrence;
                    this.NextSchedule = this.Recurrence.GetNextSchedule();
                    // Skipped once Dispose has run, so a disposed timer is not re-armed.
                    if (this.Timer != null && !this.Disposed)
                    {
                        this.Timer.Change(this.NextSchedule.DueTime, this.Infinite);
                        Trace.TraceInformation("{0} of {1} {2}", this.Occurrences == 0 ? "Next occurrence" : string.Format("Occurrence {0}", this.NextOccurrence), this.ToString(), this.NextSchedule.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} of {1} {2} failed due to the error after:\r\n{3}", this.Occurrences == 0 ? "Occurrence" : string.Format("Occurrence {0}", this.NextOccurrence), this.ToString(), this.NextSchedule.ToString(), ex.ToString());
            }
        }

        public override string ToString()
        {
            // Before Change has set both, falls back to the default object text; afterwards names
            // the callback's method and the Recurrence, as every trace line shows.
            if (this.Action == null || this.Recurrence == null)
            {
                return base.ToString();
            }
            return string.Format("{0} {1}", this.Action.Method.ToString(), this.Recurrence.ToString());
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!this.Disposed)
            {
                // From the finalizer the Timer is left alone, since it may already be finalized
                // itself; only the flag is set.
                if (disposing && this.Timer != null)
                {
                    this.Timer.Dispose();
                    this.Timer = null;
                }

                this.Disposed = true;
            }
        }

        ~ScheduledTimer()
        {
            this.Dispose(false);
        }
    }
}
