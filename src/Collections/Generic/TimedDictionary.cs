/*
 * Keeps key/value pairs that expire a set timeout after they were stored or last read, wrapping
 * each value in a private TimedValue that carries its timestamp. Reads through ContainsKey,
 * TryGetValue, TryExtractValue and the getter check age via IsEntryAlive. That call drops an
 * expired entry on the spot or, when renewal is on, restamps a live one. A System.Threading.Timer
 * created by CheckStart also purges expired entries every period, and CheckStop disposes it once
 * the dictionary empties. A zero timeout turns expiry off, so no timer runs and entries stay until
 * removed. Members share the syncRoot lock, and Remove and Clear dispose values when disposal is
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Galvetix.Properties;

namespace Galvetix.Collections.Generic
{
    [Serializable]
    [DebuggerDisplay("Count = {RawCount}")]
    [ComVisible(false)]
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Represents both Dictionary<TKey, TValue> and List<TValue> behavior so cannot implement one or the other.")]
    public class TimedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary, IDisposable
    {
        /// <summary>
        /// Stores each value with its timestamp; TValue converts implicitly into TimedValue, so Add
        /// and the setter stamp the value with the current time.
        /// </summary>
        private readonly Dictionary<TKey, TimedValue<TValue>> innerDictionary;
        /// <summary>
        /// Purge timer; null while expiry is off or the dictionary is empty, created by CheckStart
        /// and dropped by CheckStop or Dispose.
        /// </summary>
        private Timer ticker;
        private bool isDisposed;
        private Guid instanceId = Guid.NewGuid();
        private readonly bool _isDisposingValues;
        private readonly bool _isRenewed;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Lock shared by the members below and exposed through SyncRoot; Monitor locks are
        /// re-entrant, so members that call each other under it, such as GetValue into Add or
        /// RemoveObsoletePairs into Remove, do not deadlock.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly TimeSpan _period;

        /// <summary>
        /// Zero timeout: expiry is off, so this instance never starts a timer and entries never age
        /// out.
        /// </summary>
        public TimedDictionary() : this(TimeSpan.Zero) {}

        /// <summary>
        /// The purge period equals the timeout, e.g. a 30 second timeout polls every 30 seconds,
        /// and reads renew entries.
        /// </summary>
        public TimedDictionary(TimeSpan timeout) : this(timeout, true) {}

        public TimedDictionary(TimeSpan timeout, bool isRenewed) : this(timeout, timeout, isRenewed) {}

        public TimedDictionary(TimeSpan timeout, TimeSpan period) : this(timeout, period, true) {}

        /// <summary>
        /// Values are disposed on removal by default exactly when TValue implements IDisposable.
        /// </summary>
        public TimedDictionary(TimeSpan timeout, TimeSpan period, bool isRenewed)
            : this(timeout, period, isRenewed, typeof(IDisposable).IsAssignableFrom(typeof(TValue))) {}

        /// <summary>
        /// Each pair goes through Add, so copied entries are stamped with the current time as they
        /// are added, and a duplicate key throws.
        /// </summary>
        public TimedDictionary(TimeSpan timeout, TimeSpan period, bool isRenewed, IDictionary<TKey, TValue> dictionary)
            : this(timeout, period, isRenewed, typeof(IDisposable).IsAssignableFrom(typeof(TValue)))
        {
            foreach (var pair in dictionary)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public TimedDictionary(TimeSpan timeout, TimeSpan period, bool isRenewed, bool isDisposingValues)
            : this(timeout, period, isRenewed, isDisposingValues, new Dictionary<TKey, TimedValue<TValue>>()) {}

        public TimedDictionary(TimeSpan timeout, TimeSpan period, bool isRenewed, bool isDisposingValues, int capacity, IEqualityComparer<TKey> comparer)
            : this(timeout, period, isRenewed, isDisposingValues, new Dictionary<TKey, TimedValue<TValue>>(capacity, comparer)) {}

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Represents both Dictionary<TKey, TValue> and List<TValue> behavior.")]
        private TimedDictionary(TimeSpan timeout, TimeSpan period, bool isRenewed, bool isDisposingValues, Dictionary<TKey, TimedValue<TValue>> dictionary)
        {
            // Negative timeout or period is rejected; zero is allowed and, for timeout, means no
            // expiry.
            if (timeout < TimeSpan.Zero)
            {
                string message = String.Format(Resources.ArgumentOutOfRange_MustBePositive, "timeout");
                throw new ArgumentOutOfRangeException("timeout", message);
            }
            if (period < TimeSpan.Zero)
            {
                string message = String.Format(Resources.ArgumentOutOfRange_MustBePositive, "period");
                throw new ArgumentOutOfRangeException("period", message);
            }
            // Asking to dispose values whose type cannot be IDisposable is an argument error.
            if (isDisposingValues && !typeof(IDisposable).IsAssignableFrom(typeof(TValue)))
            {
                string message = String.Format(Resources.Argument_IDisposableNotFound, typeof(TValue));
                throw new ArgumentException(message, "isDisposingValues");
            }
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            _timeout = timeout;
            _period = period;
            _isRenewed = isRenewed;
            _isDisposingValues = isDisposingValues;

            innerDictionary = dictionary;

            // Starts the timer only for a non-zero timeout; with a zero period the
            // System.Threading.Timer callback runs once right away and is not repeated.
            CheckStart();
        }

        public bool IsDisposingValues
        {
            get { return _isDisposingValues; }
        }

        public bool IsRenewed
        {
            get { return _isRenewed; }
        }

        public TimeSpan Timeout
        {
            get { return _timeout; }
        }

        public TimeSpan Period
        {
            get { return _period; }
        }

        public bool ContainsKey(TKey key)
        {
            // Without expiry no entry can be stale, so the lock and the age test are skipped.
            if (!TimeoutEnabled)
            {
                return innerDictionary.ContainsKey(key);
            }

            lock (syncRoot)
            {
                TimedValue<TValue> timedValue;
                // A hit counts as a read: an expired entry is removed here, and a live one is
                // renewed when IsRenewed is set.
                return innerDictionary.TryGetValue(key, out timedValue) && IsEntryAlive(key, timedValue);
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (syncRoot)
            {
                // A duplicate key throws as in Dictionary; the implicit conversion stamps the
                // value with the current time.
                innerDictionary.Add(key, value);
                // Restarts the timer if CheckStop disposed it when the dictionary last emptied.
                CheckStart();
            }
        }

        public bool Remove(TKey key)
        {
            return Remove(key, IsDisposingValues);
        }

        public bool Remove(TKey key, bool dispose)
        {
            lock (syncRoot)
            {
                // The dispose flag has no effect unless TValue is IDisposable; the value is
                // disposed before it leaves the dictionary, even if it had already expired.
                if (dispose && typeof(IDisposable).IsAssignableFrom(typeof(TValue)))
                {
                    TimedValue<TValue> value;
                    if (innerDictionary.TryGetValue(key, out value))
                    {
                        value.Dispose();
                    }
                }
                bool result = innerDictionary.Remove(key);
                if (result)
                {
                    // Stops the purge timer when this removal emptied the dictionary.
                    CheckStop();
                }
                return result;
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (!TimeoutEnabled)
            {
                TimedValue<TValue> timedValue;
                if (innerDictionary.TryGetValue(key, out timedValue))
                {
                    value = timedValue;
                    return true;
                }
            }
            else
            {
                lock (syncRoot)
                {
                    TimedValue<TValue> timedValue;
                    if (innerDictionary.TryGetValue(key, out timedValue) && IsEntryAlive(key, timedValue))
                    {
                        value = timedValue;
                        return true;
                    }
                }
            }

            value = default(TValue);
            return false;
        }

        /// <summary>
        /// Returns the live value for key or, when absent or expired, calls fetchOfMissing and
        /// stores its result. The check and the add run under one lock, so two callers cannot both
        /// add the same key; fetchOfMissing runs while the lock is held.
        /// </summary>
        public TValue GetValue(TKey key, Func<TValue> fetchOfMissing)
        {
            lock (syncRoot)
            {
                TValue value = default(TValue);
                if (!TryGetValue(key, out value))
                {
                    value = fetchOfMissing();
                    Add(key, value);
                }

                return value;
            }
        }

        /// <summary>
        /// Removes and returns a live value; an expired entry is removed, disposed if disposal is
        /// on, and reported as missing.
        /// </summary>
        public bool TryExtractValue(TKey key, out TValue value)
        {
            if (!TimeoutEnabled)
            {
                TimedValue<TValue> timedValue;
                if (innerDictionary.TryGetValue(key, out timedValue))
                {
                    // Without expiry the value is removed and handed back without disposal.
                    innerDictionary.Remove(key);
                    value = timedValue;
                    return true;
                }
            }
            else
            {
                lock (syncRoot)
                {
                    TimedValue<TValue> timedValue;
                    if (innerDictionary.TryGetValue(key, out timedValue) && IsEntryAlive(key, timedValue))
                    {
                        Remove(key, false);  // no disposing even if disposing is on, as the value is handed back
                        value = timedValue;
                        return true;
                    }
                }
            }

            value = default(TValue);
            return false;
        }

        public TValue this[TKey key]
        {
            get
            {
                if (!TimeoutEnabled)
                {
                    // A missing key throws KeyNotFoundException from the inner dictionary.
                    return innerDictionary[key];
                }

                lock (syncRoot)
                {
                    TimedValue<TValue> timedValue = innerDictionary[key];
                    if (IsEntryAlive(key, timedValue))
                    {
                        return timedValue;
                    }

                    // IsEntryAlive has already removed the expired entry, so it is reported as
                    // missing.
                    throw new KeyNotFoundException();
                }
            }
            set
            {
                lock (syncRoot)
                {
                    // Assigning stamps the value with the current time, so overwriting an existing
                    // key also restarts its lifetime.
                    innerDictionary[key] = value;
                    CheckStart();
                }
            }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get
            {
                lock (syncRoot)
                {
                    // Hands out the inner dictionary's own key collection, not a copy; it lists
                    // expired entries that are not yet purged.
                    return innerDictionary.Keys;
                }
            }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get
            {
                lock (syncRoot)
                {
                    // Copies the unwrapped values into a new list, so later changes to the
                    // dictionary do not show in it.
                    return innerDictionary.Values.Select(value => (TValue)value).ToList();
                }
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pair)
        {
            Add(pair.Key, pair.Value);
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                // Each TimedValue disposes its wrapped value once, before the inner dictionary is
                // cleared.
                if (IsDisposingValues)
                {
                    foreach (var value in innerDictionary.Values)
                    {
                        value.Dispose();
                    }
                }
                innerDictionary.Clear();

                // The dictionary is now empty, so any running timer is disposed here.
                CheckStop();
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> pair)
        {
            // Matches on the key alone; the pair's value is not compared, and a hit renews the
            // entry like ContainsKey.
            return ContainsKey(pair.Key);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            lock (syncRoot)
            {
                // Unfortunately cannot implement an ICollection<KeyValuePair<TKey, TimedValue<TValue>>> by simply exposing innerCollection
                // (helpfully now itself implementing ICollection<KeyValuePair<TKey, TimedValue<TValue>>>) as the
                // innerCollection's copy to destination array is therefore typed TimedValue<TValue> and not TValue.
                var temporaryArray = new KeyValuePair<TKey, TimedValue<TValue>>[array.Length];
                ((ICollection<KeyValuePair<TKey, TimedValue<TValue>>>) innerDictionary).CopyTo(temporaryArray, arrayIndex);

                // If TimedValue<TValue> implicit conversion to TValue is true, which it will be, then
                // the element selector cast operator (TValue) used below provides the innerCollection.CopyTo function with the mechanism to
                // turn the KeyValuePair<TKey, TimedValue<TValue>> into a KeyValuePair<TKey, TValue> we can cast over into the destination
                // array as an ICollection<KeyValuePair<TKey, TValue>> implementation.
                for (int index = arrayIndex; index < arrayIndex + innerDictionary.Count; index++)
                {
                    // Entries keep the offsets they had in the temporary array; e.g. arrayIndex 2
                    // with 3 entries fills slots 2, 3 and 4. Expired entries not yet purged are
                    // copied too.
                    array[index] = new KeyValuePair<TKey, TValue>(temporaryArray[index].Key, temporaryArray[index].Value);
                }
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        public int Count
        {
            get
            {
                // Without expiry the raw count is exact.
                if (!TimeoutEnabled)
                {
                    return innerDictionary.Count;
                }

                lock (syncRoot)
                {
                    // Purges expired entries first so the count excludes them; this can dispose
                    // values and stop the timer.
                    RemoveObsoletePairs();
                    return innerDictionary.Count;
                }
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            lock (syncRoot)
            {
                // Unfortunately cannot implement an IEnumerable<KeyValuePair<TKey, TimedValue<TValue>>> by simply exposing innerDictionary
                // as it is typed IEnumerable<KeyValuePair<TKey, TimedValue<TValue>>> and not IEnumerable<KeyValuePair<TKey, TValue>>.
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(innerDictionary.Count);

                // Builds a snapshot under the lock, so the returned enumerator is unaffected by
                // later changes; it includes expired entries not yet purged and renews nothing.
                foreach (var pair in innerDictionary)
                {
                    dictionary.Add(pair.Key, pair.Value);
                }

                return dictionary.GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Uses the same snapshot enumerator as the generic implementation.
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }

        /// <summary>
        /// Snapshot of each key's last stamp via TimedValue's implicit DateTimeOffset conversion;
        /// an entry expires once its stamp plus Timeout is reached.
        /// </summary>
        public Dictionary<TKey, DateTimeOffset> Timestamps
        {
            get
            {
                Dictionary<TKey, DateTimeOffset> dictionary = new Dictionary<TKey, DateTimeOffset>(innerDictionary.Count);

                lock (syncRoot)
                {
                    foreach (var pair in innerDictionary)
                    {
                        dictionary.Add(pair.Key, (DateTimeOffset)pair.Value);
                    }
                }

                return dictionary;
            }
        }

        public void Reset()
        {
            // Restamps every entry with the current time, restarting all lifetimes.
            Reset(DateTimeOffset.Now);
        }

        /// <summary>
        /// A stamp older than Timeout makes every entry expire at the next read or poll.
        /// </summary>
        public void Reset(DateTimeOffset timestamp)
        {
            lock (syncRoot)
            {
                foreach (var pair in innerDictionary)
                {
                    pair.Value.Reset(timestamp);
                }
            }
        }

        public bool ContainsValue(TValue value)
        {
            if (!TimeoutEnabled)
            {
                // The value is wrapped in a new TimedValue by implicit conversion; TimedValue
                // equality compares only wrapped values, so the fresh stamp does not matter.
                // Expiry is not checked and nothing is renewed.
                return innerDictionary.ContainsValue(value);
            }
            lock (syncRoot)
            {
                return innerDictionary.ContainsValue(value);
            }
        }

        /// <summary>
        /// Called under syncRoot after removals; once no entries remain the timer is disposed so an
        /// empty dictionary does no polling.
        /// </summary>
        private void CheckStop()
        {
            if (innerDictionary.Count == 0 && ticker != null)
            {
                ticker.Dispose();
                ticker = null;
            }
        }

        /// <summary>
        /// Creates at most one timer; it first fires after one period, then every period.
        /// </summary>
        private void CheckStart()
        {
            if (TimeoutEnabled && ticker == null)
            {
                ticker = new Timer(Poll, null, _period, _period);
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; RawCount is read outside the lock only to skip
        /// idle work, and RemoveObsoletePairs takes the lock itself.
        /// </summary>
        private void Poll(object state)
        {
            if (RawCount > 0)
            {
                RemoveObsoletePairs();
            }
        }

        /// <summary>
        /// Stored entries including expired ones; unlike Count it does not purge.
        /// </summary>
        private int RawCount
        {
            get { return innerDictionary.Count; }
        }

        private void RemoveObsoletePairs()
        {
            if (!TimeoutEnabled)
            {
                return;
            }

            lock (syncRoot)
            {
                DateTimeOffset timestampOut = CurrentTimeout;
                // Keys are collected into a list first because removing entries while enumerating
                // the dictionary would invalidate the enumeration.
                var outdatedPairs = innerDictionary.Where(pair => (pair.Value.TimedOut(timestampOut))).Select(pair => pair.Key).ToList();

                foreach (TKey key in outdatedPairs)
                {
                    // Goes through Remove, so values are disposed per IsDisposingValues and the
                    // timer stops when the last entry goes.
                    Remove(key);
                }
            }
        }

        /// <summary>
        /// Cutoff instant: any entry stamped at or before it has expired. With a 30 second Timeout
        /// at 10:00:30 the cutoff is 10:00:00, so an entry stamped 10:00:00 is expired and one
        /// stamped 10:00:01 is not.
        /// </summary>
        private DateTimeOffset CurrentTimeout
        {
            get
            {
                // Every caller in this class checks TimeoutEnabled before reaching here.
                Contract.Requires(TimeoutEnabled);

                return DateTimeOffset.Now.AddSeconds(-Timeout.TotalSeconds);
            }
        }

        private bool TimeoutEnabled
        {
            // A zero timeout is the single switch that turns expiry, renewal and the timer off.
            get { return _timeout != TimeSpan.Zero; }
        }

        /// <summary>
        /// Callers hold syncRoot. An expired entry is removed, disposed per IsDisposingValues, and
        /// reported dead; a live one is restamped to now when renewal is on, so each read grants
        /// another full Timeout.
        /// </summary>
        private bool IsEntryAlive(TKey key, TimedValue<TValue> timedValue)
        {
            if (timedValue.TimedOut(CurrentTimeout))
            {
                Remove(key);

                return false;
            }

            if (_isRenewed)
            {
                timedValue.Renew();
            }

            return true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once; with disposing false, as from the finalizer, it only marks the instance
        /// disposed and touches no other object.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Stops the timer before Clear so no poll runs against the emptied dictionary;
                    // Clear then disposes values if disposal is on.
                    if (ticker != null)
                    {
                        ticker.Dispose();
                        ticker = null;
                    }
                    Clear();
                }
                isDisposed = true;
            }
        }

        ~TimedDictionary()
        {
            Dispose(false);
        }

        #endregion

        #region IDictionary Members

        /// <summary>
        /// A null key throws, a null value is allowed only if TValue can hold null, and a failed
        /// cast becomes ArgumentException naming the argument.
        /// </summary>
        void IDictionary.Add(object key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            IfNullAndNullsAreIllegalThenThrow<TValue>(value, "value");
            try
            {
                // The outer catch handles the key cast and the inner one the value cast; the inner
                // ArgumentException is not an InvalidCastException, so it passes the outer catch
                // unchanged.
                TKey tempKey = (TKey)key;
                try
                {
                    Add(tempKey, (TValue)value);
                }
                catch (InvalidCastException)
                {
                    throw new ArgumentException(String.Format(Resources.Arg_WrongType, value, typeof(TValue)), "value");
                }
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException(String.Format(Resources.Arg_WrongType, key, typeof(TKey)), "key");
            }
        }

        bool IDictionary.Contains(object key)
        {
            // A null key throws; a key of another type is simply not contained.
            return IsCompatibleKey(key) && ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            // Unfortunately cannot implement an IDictionaryEnumerator by simply exposing innerDictionary as that's
            // designed to distribute TimedValue<TValue> and not TValue as required of a IDictionaryEnumerator

            lock (syncRoot)
            {
                // Same snapshot approach as the generic enumerator; the Dictionary enumerator also
                // implements IDictionaryEnumerator.
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(innerDictionary.Count);

                foreach (var pair in innerDictionary)
                {
                    dictionary.Add(pair.Key, pair.Value);
                }

                return dictionary.GetEnumerator();
            }
        }

        bool IDictionary.IsFixedSize
        {
            get { return false; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return false; }
        }

        ICollection IDictionary.Keys
        {
            get
            {
                lock (syncRoot)
                {
                    // The live inner key collection, which is also a non-generic ICollection.
                    return innerDictionary.Keys;
                }
            }
        }

        void IDictionary.Remove(object key)
        {
            // Keys of another type are ignored rather than rejected; null still throws.
            if (IsCompatibleKey(key))
            {
                Remove((TKey)key);
            }
        }

        ICollection IDictionary.Values
        {
            get
            {
                lock (syncRoot)
                {
                    // Unwrapped values copied into a new array.
                    return innerDictionary.Values.Select(value => (TValue)value).ToArray();
                }
            }
        }

        object IDictionary.this[object key]
        {
            // Returns null instead of throwing when the key has the wrong type or is missing or
            // expired; a hit renews like TryGetValue.
            get
            {
                TValue value;
                if (IsCompatibleKey(key) && TryGetValue((TKey)key, out value))
                {
                    // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                    return value;
                }

                return null;
            }
            set
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                IfNullAndNullsAreIllegalThenThrow<TValue>(value, "value");
                try
                {
                    TKey tempKey = (TKey)key;
                    try
                    {
                        // Goes through the generic setter, which stamps the value with the current
                        // time.
                        this[tempKey] = (TValue)value;
                    }
                    catch (InvalidCastException)
                    {
                        throw new ArgumentException(String.Format(Resources.Arg_WrongType, value, typeof(TValue)), "value");
                    }
                }
                catch (InvalidCastException)
                {
                    throw new ArgumentException(String.Format(Resources.Arg_WrongType, key, typeof(TKey)), "key");
                }
            }
        }

        /// <summary>
        /// Null throws; otherwise true only when key is a TKey.
        /// </summary>
        private static bool IsCompatibleKey(object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return (key is TKey);
        }

        /// <summary>
        /// default(T) is non-null only for non-nullable value types, so null is refused for int but
        /// accepted for string or int?.
        /// </summary>
        private static void IfNullAndNullsAreIllegalThenThrow<T>(object value, string argName)
        {
            if (value == null)
            {
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (default(T) != null)
                {
                    throw new ArgumentNullException(argName);
                }
            }
        }

        /// <summary>
        /// Same offset scheme as the generic CopyTo, but the destination must be an object[]; other
        /// array types throw ArgumentException after the copy into the temporary array.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            lock (syncRoot)
            {
                // Unfortunately cannot implement an ICollection<KeyValuePair<TKey, TimedValue<TValue>>> by simply exposing innerCollection
                // (helpfully now itself implementing ICollection<KeyValuePair<TKey, TimedValue<TValue>>>) as the
                // innerCollection's copy to destination array is therefore typed TimedValue<TValue> and not TValue.
                var temporaryArray = new KeyValuePair<TKey, TimedValue<TValue>>[array.Length];
                ((ICollection) innerDictionary).CopyTo(temporaryArray, index);

                // ReSharper disable once SuspiciousTypeConversion.Global
                object[] objects = array as object[];
                if (objects == null)
                {
                    throw new ArgumentException(Resources.Argument_InvalidArrayType, "array");
                }
                // If TimedValue<TValue> implicit conversion to TValue is true, which it will be, then
                // the element selector cast operator (TValue) used below provides the innerCollection.CopyTo function with the mechanism to
                // turn the KeyValuePair<TKey, TimedValue<TValue>> into a KeyValuePair<TKey, TValue> we can cast over into the destination
                // array which because it is only typed object provides us the flexibility we need.
                for (int i = index; i < index + innerDictionary.Count; i++)
                {
                    objects[i] = new KeyValuePair<TKey, TValue>(temporaryArray[i].Key, temporaryArray[i].Value);
                }
            }
        }

        /// <summary>
        /// Callers that need several calls to act as one should lock SyncRoot, the object these
        /// members lock.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        #endregion

        /// <summary>
        /// Pairs a value with the instant it was stored or last renewed; its implicit conversions
        /// build it from TValue with a fresh stamp and read it back as TValue or as its
        /// DateTimeOffset stamp.
        /// </summary>
        private class TimedValue<T> : IEquatable<T>, IEquatable<TimedValue<T>>, IDisposable
            where T : TValue
        {
            private DateTimeOffset timestamp;
            private readonly T value;
            private bool isDisposed;

            public TimedValue(T value) : this(value, DateTimeOffset.Now) {}

            public TimedValue(T value, DateTimeOffset timestamp)
            {
                this.value = value;
                this.timestamp = timestamp;
                isDisposed = false;
            }

            public static implicit operator TimedValue<T>(T value)
            {
                return new TimedValue<T>(value);
            }

            public static implicit operator T(TimedValue<T> value)
            {
                return value.value;
            }

            public static implicit operator DateTimeOffset(TimedValue<T> value)
            {
                return value.timestamp;
            }

            public void Renew() { Reset(DateTimeOffset.Now); }

            public void Reset(DateTimeOffset timestamp) { this.timestamp = timestamp; }

            /// <summary>
            /// timeout is the cutoff instant; an entry stamped exactly at the cutoff counts as
            /// expired.
            /// </summary>
            public bool TimedOut(DateTimeOffset timeout) { return timeout >= timestamp; }

            public override string ToString()
            {
                return String.Format("Timestamp = {0}, Value = {1}", timestamp, value);
            }

            public override int GetHashCode()
            {
                int hashCode = unchecked(1078193479 * -1521134295 + timestamp.GetHashCode());
                return unchecked(hashCode * -1521134295 + (Equals(value, default(T)) ? 0 : value.GetHashCode()));
            }

            public override bool Equals(object obj)
            {
                // If parameter is null return false.
                if (!(obj is TimedValue<T>))
                {
                    return false;
                }
                return Equals((TimedValue<T>)obj);
            }

            /// <summary>
            /// Equality compares only the wrapped values, never timestamps; ContainsValue relies on
            /// this.
            /// </summary>
            public bool Equals(TimedValue<T> other)
            {
                return (ReferenceEquals(this, other)) || (other != null && (Equals(value, other.value)));
            }

            public bool Equals(T other)
            {
                return Equals(value, other);
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Disposes the wrapped value at most once, and only when it is non-null and implements
            /// IDisposable.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!isDisposed)
                {
                    if (disposing)
                    {
                        // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                        if (value != null && value is IDisposable)
                        {
                            // ReSharper disable once SuspiciousTypeConversion.Global
                            ((IDisposable)value).Dispose();
                        }
                    }
                    isDisposed = true;
                }
            }

            #endregion
        }
    }
}
