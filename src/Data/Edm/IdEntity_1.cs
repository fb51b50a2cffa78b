/*
 * Entity base holding only an id, which the static ChangingId event of this closed generic type
 * fills at construction when change tracking is enabled. Equality and hashing use the id and
 * PersistChange only.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    [Serializable]
    [DataContract(Name = "IdEntityOf{0}")]
    public abstract class IdEntity<TId> : PersistEntity, IIdEntity<TId>, IEquatable<IdEntity<TId>>
    {
        protected TId _id;

        public IdEntity()
            : this(CurrentChangeTracking)
        {
        }

        /// <summary>
        /// Falls back to Insert when no ambient CurrentPersistChange is set.
        /// </summary>
        public IdEntity(ChangeTracking changeTracking)
            : this(CurrentPersistChange ?? PersistChange.Insert, changeTracking)
        {
        }

        public IdEntity(PersistChange persistChange)
            : this(persistChange, CurrentChangeTracking)
        {
        }

        public IdEntity(PersistChange persistChange, ChangeTracking changeTracking)
            : base(persistChange)
        {
            // Disabled leaves the id at its default and skips the subscribers.
            if (changeTracking == ChangeTracking.Enabled)
            {
                if (ChangingId != null)
                {
                    var e = new ChangingEventArgs<TId>();
                    ChangingId(this, e);
                    this._id = e.Result;
                }
            }
        }

        protected IdEntity(IdEntity<TId> entity)
            : base(entity)
        {
            // Copies the id without raising ChangingId, so a copy keeps the source's id.
            this._id = entity._id;
        }

        [DataMember(EmitDefaultValue = false)]
        public virtual TId Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}, Id = {1}", base.ToString(), this.Id);
        }

        public override int GetHashCode()
        {
            int hashCode = 1078193479;
            hashCode = (hashCode * -1521134295) + this.PersistChange.GetHashCode();
            // A default id adds 0, so two new Insert entities with no id hash alike and also
            // compare equal.
            hashCode = (hashCode * -1521134295) + (object.Equals(this.Id, default(TId)) ? 0 : this.Id.GetHashCode());
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // Any subclass instance passes, so different subclasses with the same id and
            // PersistChange are equal.
            if (!(obj is IdEntity<TId>))
            {
                return false;
            }

            return this.Equals((IdEntity<TId>)obj);
        }

        public bool Equals(IdEntity<TId> other)
        {
            return ReferenceEquals(this, other) || (other != null && object.Equals(this.Id, other.Id) && object.Equals(this.PersistChange, other.PersistChange));
        }

        public static void ClearEventHandlers()
        {
            // Drops all subscribers for this closed generic type only.
            ChangingId = null;
        }

        public static event EventHandler<ChangingEventArgs<TId>> ChangingId;
    }
}
