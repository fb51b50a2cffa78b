using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// The base of the entities: it knows what saving it must do, and marks itself updated when a
    /// property changes while change tracking is enabled.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class PersistEntity : IPersistChange, INotifyPropertyChanged
    {
        protected const string PersistChangePropertyName = "PersistChange";

        private PersistChange _persistChange;

        /// <summary>
        /// Takes the persist change of the innermost open PersistChangeScope, or Insert for a new
        /// entity when none is open.
        /// </summary>
        protected PersistEntity()
            : this(CurrentPersistChange ?? PersistChange.Insert)
        {
        }

        protected PersistEntity(PersistChange persistChange)
        {
            this._persistChange = persistChange;
        }

        protected PersistEntity(PersistEntity entity)
        {
            this._persistChange = entity._persistChange;
        }

        /// <summary>
        /// The value of the innermost ChangeTrackingScope open on this thread, Enabled when none is
        /// open.
        /// </summary>
        public static ChangeTracking CurrentChangeTracking
        {
            get { return ChangeTrackingScope.Current ?? ChangeTracking.Enabled; }
        }

        /// <summary>
        /// The value of the innermost PersistChangeScope open on this thread, null when none is
        /// open.
        /// </summary>
        public static PersistChange? CurrentPersistChange
        {
            get { return PersistChangeScope.Current; }
        }

        public ChangeTracking ChangeTracking
        {
            get { return CurrentChangeTracking; }
        }

        [DataMember]
        public PersistChange PersistChange
        {
            get { return this._persistChange; }
            set
            {
                // The event fires only on a real change.
                if (this._persistChange != value)
                {
                    this._persistChange = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs(PersistChangePropertyName));
                }
            }
        }

        public bool IgnoreOnPropertyChanged { get; set; }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Touches the entity for a change made while tracking is enabled and no PersistChangeScope
        /// is open, unless the change is to PersistChange itself, then raises PropertyChanged.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.IgnoreOnPropertyChanged)
            {
                return;
            }

            if (this.ChangeTracking == ChangeTracking.Enabled && !CurrentPersistChange.HasValue && !string.Equals(e.PropertyName, PersistChangePropertyName))
            {
                this.Touch();
            }

            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Marks an unchanged entity updated; a new or deleted entity stays as it is.
        /// </summary>
        public virtual void Touch()
        {
            if (this.PersistChange == PersistChange.None)
            {
                this.PersistChange = PersistChange.Update;
            }
        }

        public override string ToString()
        {
            return string.Format("PersistChange = {0}", this.PersistChange);
        }
    }
}
