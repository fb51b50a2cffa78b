namespace Galvetix.Data.Edm
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Threading;

    /// <summary>Defines a trackable value supporting partial persistance.</summary>
    [DataContract(Name = "TrackableOf{0}")]
    [Serializable]
    public sealed partial class Trackable<T> : IPersistChange, INotifyPropertyChanged
    {
        private const string PersistChangePropertyName = "PersistChange";
        private T _value;
        private PersistChange _persistChange;

        public ChangeTracking ChangeTracking
        {
            get
            {
                // Read from shared current state, not stored on this instance, so all instances
                // report the same tracking.
                return PersistEntity.CurrentChangeTracking;
            }
        }

        /// <summary>Gets or sets the value of specified type.</summary>
        [DataMember(EmitDefaultValue = false)]
        public T Value
        {
            get { return this._value; }
            internal set { this._value = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public PersistChange PersistChange
        {
            get { return this._persistChange; }
            set
            {
                // The event fires only on a real change, so setting the same state twice raises it
                // once.
                if (this._persistChange != value)
                {
                    this._persistChange = value;
                    this.OnPropertyChanged(PersistChangePropertyName);
                }
            }
        }

        /// <summary>
        /// Used by serialization, which fills fields without running the public constructors.
        /// </summary>
        private Trackable()
        {
            return;
        }

        /// <summary>Initializs an instance of a settings value.</summary>
        /// <param name="value">Initial value of settings value.</param>
        /// <param name="persistChange">A value indicating wether the initial value is set or read.</param>
        public Trackable(T value, PersistChange persistChange)
        {
            // Null is rejected, so a tracked value built here always starts non-null;
            // deserialization can still produce null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this._value = value;
            this._persistChange = persistChange;
        }

        public Trackable(Trackable<T> obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Copies the value reference as it is; a reference-type value ends up shared with the
            // source.
            this._value = obj._value;
            this._persistChange = obj._persistChange;
        }

        /// <summary>Gets the persistence state and the value of the object as a string.</summary>
        /// <returns>The persistence state and the value as string.</returns>
        public override string ToString()
        {
            return string.Format(
                "PersistChange = {0}, Value = {1}",
                this.PersistChange,
                this.Value != null ? this.Value.ToString() : string.Empty);
        }

        /// <summary>Converts a value to a <see cref="Galvetix.Data.Edm.Trackable&lt;T&gt;"/>.</summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>A trackable value holding <paramref name="value"/>.</returns>
        public static explicit operator Trackable<T>(T value)
        {
            // Calls a single-argument constructor defined in another part of this partial class.
            return new Trackable<T>(value);
        }

        /// <summary>Converts a <see cref="Galvetix.Data.Edm.Trackable&lt;T&gt;"/> to its value.</summary>
        /// <param name="value">The trackable value to be converted.</param>
        /// <returns>The held value, or the default value if <paramref name="value"/> is null.</returns>
        public static implicit operator T(Trackable<T> value)
        {
            if (value == null)
            {
                // A null trackable converts to the default of T instead of throwing.
                return default (T);
            }

            return value.Value;
        }

        private PropertyChangedEventHandler _propertyChanged = null;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this._propertyChanged;

                // Compare-and-swap loop: if another thread changed the handler list in between, it
                // is rebuilt from the new list, so no subscription is lost without a lock.
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler =
                      (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler =
                      Interlocked.CompareExchange<PropertyChangedEventHandler>(
                        ref this._propertyChanged, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }

            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this._propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler =
                      (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler =
                      Interlocked.CompareExchange<PropertyChangedEventHandler>(
                        ref this._propertyChanged, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copied to a local so a handler removed on another thread cannot leave a null between
            // the check and the call.
            PropertyChangedEventHandler handler = this._propertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
