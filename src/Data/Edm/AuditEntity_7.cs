/*
 * Entity base that carries an id plus who and when it was created, updated and deleted. With
 * change tracking enabled, the constructor asks the static Changing events of this closed generic
 * type for the id and creation values, and for the update values too when
 * RaiseChangingUpdatedEventsOnNew is set. Touch is reached from OnPropertyChanged while tracking
 * is enabled and no ambient CurrentPersistChange is set, and it asks again for update or delete
 * values according to PersistChange. Equality and hashing use PersistChange and all seven fields.
 */
namespace Galvetix.Data.Edm {
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.ComponentModel;
  using System.Runtime.Serialization;

  [Serializable]
  [DataContract(Name = "AuditEntityOf{0}")]
  public abstract class AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn> : PersistEntity, IIdEntity<TId>, IAuditEntity<TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn>, IEquatable<AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn>> {

    #region Core

    /// <summary><see cref="IIdEntity{TKey}.Id" /> required for persistence.</summary>
    protected TId _id;
    /// <summary>Holds the created by required for business logic.</summary>
    protected TCreatedBy _createdBy;
    /// <summary>Holds the created on required for business logic.</summary>
    protected TCreatedOn _createdOn;
    /// <summary>Holds the updated by required for business logic.</summary>
    protected TUpdatedBy _updatedBy;
    /// <summary>Holds the updated on required for business logic.</summary>
    protected TUpdatedOn _updatedOn;
    /// <summary>Holds the deleted by required for business logic.</summary>
    protected TDeletedBy _deletedBy;
    /// <summary>Holds the deleted on required for business logic.</summary>
    protected TDeletedOn _deletedOn;

    #endregion

    #region Properties

    ///<summary>Mapping to Id.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TId Id {
      get { return _id; }
      // The setter writes the field only: it raises no PropertyChanged, so assigning here does not
      // call Touch or restamp anything.
      set {
        _id = value;
      }
    }

    ///<summary>Mapping to CreatedBy.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TCreatedBy CreatedBy {
      get { return _createdBy; }
      set {
        _createdBy = value;
      }
    }

    ///<summary>Mapping to CreatedOn.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TCreatedOn CreatedOn {
      get { return _createdOn; }
      set {
        _createdOn = value;
      }
    }

    ///<summary>Mapping to UpdatedBy.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TUpdatedBy UpdatedBy {
      get { return _updatedBy; }
      set {
        _updatedBy = value;
      }
    }

    ///<summary>Mapping to UpdatedOn.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TUpdatedOn UpdatedOn {
      get { return _updatedOn; }
      set {
        _updatedOn = value;
      }
    }

    ///<summary>Mapping to DeletedBy.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TDeletedBy DeletedBy {
      get { return _deletedBy; }
      set {
        _deletedBy = value;
      }
    }

    ///<summary>Mapping to DeletedOn.</summary>
    [DataMember(EmitDefaultValue = false)]
    public virtual TDeletedOn DeletedOn {
      get { return _deletedOn; }
      set {
        _deletedOn = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Static, so it holds for every instance of this closed generic type; it starts false, so new
    /// entities get update stamps only after it is set to true.
    /// </summary>
    public static bool RaiseChangingUpdatedEventsOnNew { get; set; }

    public override event PropertyChangedEventHandler PropertyChanged;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
      // When ignoring is on, the method returns before both the Touch step and the subscribers, so
      // no notification is delivered at all.
      if (IgnoreOnPropertyChanged) return;
      if (this.ChangeTracking == ChangeTracking.Enabled) {
        // Touch runs only with no ambient CurrentPersistChange and for a property other than the
        // one named by PersistChangePropertyName; a change to that property still reaches
        // subscribers below but does not restamp.
        if ((CurrentPersistChange == null) && (!string.Equals(e.PropertyName, PersistChangePropertyName)))
          Touch();
      }
      // Reading the event into a local first means a handler removed on another thread between the
      // null check and the call cannot leave a null delegate to invoke.
      var propertyChanged = PropertyChanged;
      if (propertyChanged != null)
        propertyChanged(this, e);
    }

    /// <summary>
    /// base.Touch runs first, so the PersistChange checks below see whatever state it leaves; the
    /// stamps are written to the fields directly, bypassing the virtual setters.
    /// </summary>
    public override void Touch() {
      base.Touch();
      if (this.PersistChange == PersistChange.Update) {
        // Subscribers share one args object and run in order, so the value the last one leaves in
        // Result is what the field keeps.
        if (ChangingUpdatedBy != null) {
          var args = new ChangingEventArgs<TUpdatedBy>();
          ChangingUpdatedBy(this, args);
          _updatedBy = args.Result;
        }
        if (ChangingUpdatedOn != null) {
          var args = new ChangingEventArgs<TUpdatedOn>();
          ChangingUpdatedOn(this, args);
          _updatedOn = args.Result;
        }
      }
      if (this.PersistChange == PersistChange.Delete) {
        if (ChangingDeletedBy != null) {
          var args = new ChangingEventArgs<TDeletedBy>();
          ChangingDeletedBy(this, args);
          _deletedBy = args.Result;
        }
        if (ChangingDeletedOn != null) {
          var args = new ChangingEventArgs<TDeletedOn>();
          ChangingDeletedOn(this, args);
          _deletedOn = args.Result;
        }
      }

    }

    /// <summary>Initializes a new instance of the <see cref="AuditEntity{TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn}" /> class.</summary>
    public AuditEntity() : this(CurrentChangeTracking) { }

    /// <summary>Initializes a new instance of the <see cref="AuditEntity{TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn}" /> class.</summary>
    public AuditEntity(ChangeTracking changeTracking) : this(CurrentPersistChange ?? PersistChange.Insert, changeTracking) { }

    /// <summary>Initializes a new instance of the <see cref="AuditEntity{TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn}" /> class.</summary>
    public AuditEntity(PersistChange persistChange) : this(persistChange, CurrentChangeTracking) { }

    /// <summary>Initializes a new instance of the <see cref="AuditEntity{TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn}" /> class.</summary>
    public AuditEntity(PersistChange persistChange, ChangeTracking changeTracking) : base(persistChange) {
      // The parameterless and single-argument constructors funnel here, filling gaps from the
      // static CurrentChangeTracking and from CurrentPersistChange, or Insert when that is null;
      // with tracking Disabled every field keeps its default.
      if (changeTracking == ChangeTracking.Enabled) {
        // Subscribers get the entity as sender before any derived constructor body has run.
        if (ChangingId != null) {
          var args = new ChangingEventArgs<TId>();
          ChangingId(this, args);
          _id = args.Result;
        }
        if (ChangingCreatedBy != null) {
          var args = new ChangingEventArgs<TCreatedBy>();
          ChangingCreatedBy(this, args);
          _createdBy = args.Result;
        }
        if (ChangingCreatedOn != null) {
          var args = new ChangingEventArgs<TCreatedOn>();
          ChangingCreatedOn(this, args);
          _createdOn = args.Result;
        }
        // Update stamps on a new entity are opt-in through the static flag, so by default a
        // freshly created entity has empty update fields even with tracking enabled.
        if (RaiseChangingUpdatedEventsOnNew) {
          if (ChangingUpdatedBy != null) {
            var args = new ChangingEventArgs<TUpdatedBy>();
            ChangingUpdatedBy(this, args);
            _updatedBy = args.Result;
          }
          if (ChangingUpdatedOn != null) {
            var args = new ChangingEventArgs<TUpdatedOn>();
            ChangingUpdatedOn(this, args);
            _updatedOn = args.Result;
          }
        }
      }
    }

    /// <summary>Copy ctor Initializes a new instance of the <see cref="AuditEntity{TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn}" /> class.</summary>
    /// <param name="entity">The entity.</param>
    protected AuditEntity(AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn> entity) : base(entity) { 
      // Takes every field as stored and raises no events, so the copy keeps the source's id and
      // stamps rather than getting new ones.
      _createdBy = entity._createdBy;
      _createdOn = entity._createdOn;
      _id = entity._id;
      _updatedBy = entity._updatedBy;
      _updatedOn = entity._updatedOn;
      _deletedBy = entity._deletedBy;
      _deletedOn = entity._deletedOn;
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public override string ToString() {
      return string.Format("{0}, Id = {1}, CreatedBy = {2}, CreatedOn = {3}, UpdatedBy = {4}, UpdatedOn = {5}, DeletedBy = {6}, DeletedOn = {7}", base.ToString(), Id, CreatedBy, CreatedOn, UpdatedBy, UpdatedOn, DeletedBy, DeletedOn);
    }

    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    public override int GetHashCode() {
      // Each field is folded in with the same multiply-and-add step; a field equal to its default
      // adds 0, which also keeps GetHashCode from being called on a null reference.
      int hashCode = 1078193479;
      hashCode = hashCode * -1521134295 + PersistChange.GetHashCode();
      hashCode = hashCode * -1521134295 + (object.Equals(this.Id, default(TId)) ? 0 : this.Id.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.CreatedBy, default(TCreatedBy)) ? 0 : this.CreatedBy.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.CreatedOn, default(TCreatedOn)) ? 0 : this.CreatedOn.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.UpdatedBy, default(TUpdatedBy)) ? 0 : this.UpdatedBy.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.UpdatedOn, default(TUpdatedOn)) ? 0 : this.UpdatedOn.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.DeletedBy, default(TDeletedBy)) ? 0 : this.DeletedBy.GetHashCode());
      hashCode = hashCode * -1521134295 + (object.Equals(this.DeletedOn, default(TDeletedOn)) ? 0 : this.DeletedOn.GetHashCode());
      return hashCode;
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public override bool Equals(object obj) {
      // Any object of this type or a subclass passes the check, so instances of two different
      // subclasses with equal values compare equal.
      if (!(obj is AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn>)) { return false; }
      return Equals((AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn>)obj);
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    public bool Equals(AuditEntity<TId, TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn> other) {
      // Equal means the same reference, or the same PersistChange and equal values in all seven
      // fields under object.Equals, which treats two nulls as equal.
      return ReferenceEquals(this, other) || (other != null && object.Equals(this.Id, other.Id) && object.Equals(this.PersistChange, other.PersistChange) && object.Equals(this.CreatedBy, other.CreatedBy) && object.Equals(this.CreatedOn, other.CreatedOn) && object.Equals(this.UpdatedBy, other.UpdatedBy) && object.Equals(this.UpdatedOn, other.UpdatedOn) && object.Equals(this.DeletedBy, other.DeletedBy) && object.Equals(this.DeletedOn, other.DeletedOn));
    }

    /// <summary>
    /// Removes the subscribers of every Changing event of this closed generic type, affecting all
    /// its instances; other type arguments keep their own handlers.
    /// </summary>
    public static void ClearEventHandlers() {
      ChangingId = null;
      ChangingCreatedBy = null;
      ChangingCreatedOn = null;
      ChangingUpdatedBy = null;
      ChangingUpdatedOn = null;
      ChangingDeletedBy = null;
      ChangingDeletedOn = null;
    }

    #region Changing Property Events

    /// <summary>
    /// Each closed generic type has its own static event; a subscriber gets the entity as sender
    /// and supplies the value through Result on the args.
    /// </summary>
    public static event EventHandler<ChangingEventArgs<TId>> ChangingId;

    public static event EventHandler<ChangingEventArgs<TCreatedBy>> ChangingCreatedBy;

    public static event EventHandler<ChangingEventArgs<TCreatedOn>> ChangingCreatedOn;

    public static event EventHandler<ChangingEventArgs<TUpdatedBy>> ChangingUpdatedBy;

    public static event EventHandler<ChangingEventArgs<TUpdatedOn>> ChangingUpdatedOn;

    public static event EventHandler<ChangingEventArgs<TDeletedBy>> ChangingDeletedBy;

    public static event EventHandler<ChangingEventArgs<TDeletedOn>> ChangingDeletedOn;

    #endregion

    #endregion
  }
}
