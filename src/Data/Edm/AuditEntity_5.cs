/*
 * Defines an abstract base entity that holds an id and created and updated audit values, and fills
 * them from static Changing events. When change tracking is enabled, the constructor raises the id
 * and created events, and also the updated events if RaiseChangingUpdatedEventsOnNew is set. Touch
 * raises the updated events only while the entity is marked Update. OnPropertyChanged calls Touch
 * for tracked entities when there is no ambient persist change. The static events and the flag are
 * shared by every instance of the same closed generic type, and ClearEventHandlers resets those
 * events.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Represents an entity that can be audited for creations and updates. An audit entity is an identity entity and is equatable.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AuditEntityOf{0}")]
    public abstract class AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn> : PersistEntity, IIdEntity<TId>,
        IAuditEntity<TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn>, ICreateEntity<TCreatedBy, TCreatedOn>, IUpdateEntity<TUpdatedBy, TUpdatedOn>,
        IEquatable<AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn>>
    {
        /// <summary>
        /// Gets or sets whether update values should be raised for changing update events after new persist change.
        /// </summary>
        public static bool RaiseChangingUpdatedEventsOnNew { get; set; }

        /// <summary>
        /// The constructor, Touch and the copy constructor write these fields directly, so those
        /// paths skip the virtual property setters and any overrides of them.
        /// </summary>
        protected TId _id;
        protected TCreatedBy _createdBy;
        protected TCreatedOn _createdOn;
        protected TUpdatedBy _updatedBy;
        protected TUpdatedOn _updatedOn;
        
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TId Id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TCreatedBy CreatedBy { get { return _createdBy; } set { _createdBy = value; } }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TCreatedOn CreatedOn { get { return _createdOn; } set { _createdOn = value; } }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TUpdatedBy UpdatedBy { get { return _updatedBy; } set { _updatedBy = value; } }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TUpdatedOn UpdatedOn { get { return _updatedOn; } set { _updatedOn = value; } }

        /// <summary>
        /// Backing delegate for the overridden PropertyChanged event, updated without locks by the
        /// accessors below.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Fires when any property value changes.
        /// </summary>
        public override event PropertyChangedEventHandler PropertyChanged
        {
            // Delegates are immutable, so the new combined delegate is built from a snapshot.
            // CompareExchange installs it only if no other thread changed the field in between,
            // and otherwise the loop retries, so concurrent subscriptions are not lost.
            add { PropertyChangedEventHandler priorHandler; PropertyChangedEventHandler newHandler; do { priorHandler = _propertyChanged; newHandler = (PropertyChangedEventHandler)Delegate.Combine(priorHandler, value); } while (priorHandler != Interlocked.CompareExchange(ref _propertyChanged, newHandler, priorHandler)); }
            // Same retry loop as add. Delegate.Remove returns null once the last handler is gone,
            // which the null check in OnPropertyChanged relies on.
            remove { PropertyChangedEventHandler priorHandler; PropertyChangedEventHandler newHandler; do { priorHandler = _propertyChanged; newHandler = (PropertyChangedEventHandler)Delegate.Remove(priorHandler, value); } while (priorHandler != Interlocked.CompareExchange(ref _propertyChanged, newHandler, priorHandler)); }
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // When IgnoreOnPropertyChanged is set, both the automatic Touch and the notification
            // are suppressed.
            if (IgnoreOnPropertyChanged)
                return;

            // The entity is touched only when tracking is enabled and no ambient
            // CurrentPersistChange is set. A change to the property named by
            // PersistChangePropertyName is excluded, so it does not itself trigger Touch.
            if ((ChangeTracking == Galvetix.Data.Edm.ChangeTracking.Enabled) && (!CurrentPersistChange.HasValue) && (!string.Equals(e.PropertyName, PersistChangePropertyName)))
                this.Touch();

            // The handler is copied to a local so that a concurrent remove cannot null the field
            // between the check and the call.
            var handler = _propertyChanged;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Fires when the id property is changing
        /// </summary>
        public static event EventHandler<ChangingEventArgs<TId>> ChangingId;
        
        /// <summary>
        /// Fires when the created by property is changing
        /// </summary>
        public static event EventHandler<ChangingEventArgs<TCreatedBy>> ChangingCreatedBy;
        
        /// <summary>
        /// Fires when the created on property is changing
        /// </summary>
        public static event EventHandler<ChangingEventArgs<TCreatedOn>> ChangingCreatedOn;

        /// <summary>
        /// Fires when the updated by property is changing
        /// </summary>
        public static event EventHandler<ChangingEventArgs<TUpdatedBy>> ChangingUpdatedBy;
        
        /// <summary>
        /// Fires when the updated on property is changing
        /// </summary>
        public static event EventHandler<ChangingEventArgs<TUpdatedOn>> ChangingUpdatedOn;
        
        /// <summary>
        /// Touches the entity by updating the updated on and updated by value.
        /// </summary>
        public override void Touch()
        {
            // PersistChange is read after base.Touch has run, so the updated values are refreshed
            // only if the entity is marked Update at that point.
            base.Touch();

            if (this.PersistChange == PersistChange.Update)
            {
                // Once a handler is attached, the field takes e.Result unconditionally. All
                // handlers share one args object, so with several handlers the last write to
                // Result wins.
                if (ChangingUpdatedBy != null)
                {
                    ChangingEventArgs<TUpdatedBy> e = new ChangingEventArgs<TUpdatedBy>();
                    ChangingUpdatedBy(this, e);
                    _updatedBy = e.Result;
                }

                if (ChangingUpdatedOn != null)
                {
                    // Fresh args are built for each raise, so no Result carries over between
                    // calls.
                    ChangingEventArgs<TUpdatedOn> e = new ChangingEventArgs<TUpdatedOn>();
                    ChangingUpdatedOn(this, e);
                    _updatedOn = e.Result;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AuditEntity()
            : this(CurrentChangeTracking) { }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AuditEntity(ChangeTracking changeTracking)
            : this(CurrentPersistChange ?? PersistChange.Insert, changeTracking) { }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AuditEntity(PersistChange persistChange)
            : this(persistChange, CurrentChangeTracking) { }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AuditEntity(PersistChange persistChange, ChangeTracking changeTracking)
            : base(persistChange)
        {
            // With tracking disabled, no event is raised and all five fields keep their type
            // defaults. For example, new() with CurrentPersistChange null reaches this point with
            // PersistChange.Insert and CurrentChangeTracking.
            if (changeTracking == ChangeTracking.Enabled)
            {
                // Id and created values are assigned only here at construction. Touch never raises
                // these events again.
                if (ChangingId != null)
                {
                    ChangingEventArgs<TId> e = new ChangingEventArgs<TId>();
                    ChangingId(this, e);
                    _id = e.Result;
                }

                if (ChangingCreatedBy != null)
                {
                    ChangingEventArgs<TCreatedBy> e = new ChangingEventArgs<TCreatedBy>();
                    ChangingCreatedBy(this, e);
                    _createdBy = e.Result;
                }

                if (ChangingCreatedOn != null)
                {
                    ChangingEventArgs<TCreatedOn> e = new ChangingEventArgs<TCreatedOn>();
                    ChangingCreatedOn(this, e);
                    _createdOn = e.Result;
                }

                // When this flag is off, the updated values stay at their defaults until a Touch
                // on an entity marked Update.
                if (RaiseChangingUpdatedEventsOnNew)
                {
                    if (ChangingUpdatedBy != null)
                    {
                        ChangingEventArgs<TUpdatedBy> e = new ChangingEventArgs<TUpdatedBy>();
                        ChangingUpdatedBy(this, e);
                        _updatedBy = e.Result;
                    }

                    if (ChangingUpdatedOn != null)
                    {
                        ChangingEventArgs<TUpdatedOn> e = new ChangingEventArgs<TUpdatedOn>();
                        ChangingUpdatedOn(this, e);
                        _updatedOn = e.Result;
                    }
                }
            }
        }

        #region Clone

        /// <summary>
        /// Copies every audit field directly without raising any Changing events, so a clone keeps
        /// the source's id and audit values.
        /// </summary>
        protected AuditEntity(AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn> entity)
            : base(entity)
        {
            this._createdBy = entity._createdBy;
            this._createdOn = entity._createdOn;
            this._id = entity._id;
            this._updatedBy = entity._updatedBy;
            this._updatedOn = entity._updatedOn;
        }

        #endregion

        public override string ToString()
        {
            // Prefixes the base description, then lists the five values in property order.
            return string.Format("{0}, Id = {1}, CreatedBy = {2}, CreatedOn = {3}, UpdatedBy = {4}, UpdatedOn = {5}", base.ToString(), this.Id, this.CreatedBy, this.CreatedOn, this.UpdatedBy, this.UpdatedOn);
        }

        public override int GetHashCode()
        {
            // Hashes are combined with a seed and multiplier, and overflow wraps in the default
            // unchecked context. The hash covers mutable values, so it changes whenever Touch, a
            // setter or a persist change alters them.
            int hashCode = 1078193479;

            hashCode = hashCode * -1521134295 + this.PersistChange.GetHashCode();
            // Comparing against default with object.Equals avoids calling GetHashCode on a null
            // reference. A default value contributes 0, which keeps the hash in step with Equals.
            hashCode = hashCode * -1521134295 + (object.Equals(this.Id, default(TId)) ? 0 : this.Id.GetHashCode());
            hashCode = hashCode * -1521134295 + (object.Equals(this.CreatedBy, default(TCreatedBy)) ? 0 : this.CreatedBy.GetHashCode());
            hashCode = hashCode * -1521134295 + (object.Equals(this.CreatedOn, default(TCreatedOn)) ? 0 : this.CreatedOn.GetHashCode());
            hashCode = hashCode * -1521134295 + (object.Equals(this.UpdatedBy, default(TUpdatedBy)) ? 0 : this.UpdatedBy.GetHashCode());
            hashCode = hashCode * -1521134295 + (object.Equals(this.UpdatedOn, default(TUpdatedOn)) ? 0 : this.UpdatedOn.GetHashCode());

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // The as cast also accepts derived types but rejects other closed generic forms, for
            // example a different TId, which then compare unequal.
            AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn> entity = obj as AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn>;

            if (entity == null)
                return false;

            return Equals(entity);
        }

        public bool Equals(AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn> other)
        {
            // The reference check short-circuits self-comparison. object.Equals treats two nulls
            // as equal and one null as unequal, so null audit values need no special case.
            return object.ReferenceEquals(this, other)
                || ((other != null)
                && (object.Equals(this.Id, other.Id))
                && (object.Equals(this.PersistChange, other.PersistChange))
                && (object.Equals(this.CreatedBy, other.CreatedBy))
                && (object.Equals(this.CreatedOn, other.CreatedOn))
                && (object.Equals(this.UpdatedBy, other.UpdatedBy))
                && (object.Equals(this.UpdatedOn, other.UpdatedOn)));
        }

        /// <summary>
        /// Only the events of this closed generic type are cleared. RaiseChangingUpdatedEventsOnNew
        /// is left unchanged.
        /// </summary>
        public static void ClearEventHandlers()
        {
            ChangingId = null;
            ChangingCreatedBy = null;
            ChangingCreatedOn = null;

            ChangingUpdatedBy = null;
            ChangingUpdatedOn = null;
        }
    }
}
