/*
 * Entity base that carries an id and who and when it was created. With change tracking enabled,
 * the constructor asks the static Changing events of this closed generic type for each of the
 * three values and stores what the subscribers leave in Result. Subscribing and unsubscribing go
 * through lock-free compare-and-swap loops on private delegate fields, and the constructor reads
 * each field into a local before invoking it.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    [Serializable]
    [DataContract(Name = "CreateEntityOf{0}")]
    public abstract class CreateEntity<TId, TCreatedBy, TCreatedOn> : PersistEntity, IIdEntity<TId>, ICreateEntity<TCreatedBy, TCreatedOn>
    {
        protected TId _id;
        protected TCreatedBy _createdBy;
        protected TCreatedOn _createdOn;

        /// <summary>
        /// Setters write the field only; nothing here raises a notification or restamps.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual TId Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public virtual TCreatedBy CreatedBy
        {
            get
            {
                return this._createdBy;
            }

            set
            {
                this._createdBy = value;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public virtual TCreatedOn CreatedOn
        {
            get
            {
                return this._createdOn;
            }

            set
            {
                this._createdOn = value;
            }
        }

        /// <summary>
        /// Reads the static CurrentChangeTracking at construction time.
        /// </summary>
        public CreateEntity()
            : this(PersistEntity.CurrentChangeTracking)
        {
        }

        /// <summary>
        /// Uses the ambient CurrentPersistChange when one is set, otherwise marks the new entity as
        /// Insert.
        /// </summary>
        public CreateEntity(ChangeTracking changeTracking)
            : this(PersistEntity.CurrentPersistChange ?? PersistChange.Insert, changeTracking)
        {
        }

        public CreateEntity(PersistChange persistChange)
            : this(persistChange, PersistEntity.CurrentChangeTracking)
        {
        }

        public CreateEntity(PersistChange persistChange, ChangeTracking changeTracking)
            : base(persistChange)
        {
            // With tracking Disabled none of the handlers is called and all three fields keep
            // their defaults.
            if (changeTracking == ChangeTracking.Enabled)
            {
                // Copying the field to a local means a concurrent remove cannot turn it null
                // between the check and the call.
                var idHandler = ChangingIdEvent;
                if (idHandler != null)
                {
                    var e = new ChangingEventArgs<TId>();
                    idHandler(this, e);
                    // The field takes whatever Result holds after every subscriber has run.
                    this._id = e.Result;
                }

                var createdByHandler = ChangingCreatedByEvent;
                if (createdByHandler != null)
                {
                    var e = new ChangingEventArgs<TCreatedBy>();
                    createdByHandler(this, e);
                    this._createdBy = e.Result;
                }

                var createdOnHandler = ChangingCreatedOnEvent;
                if (createdOnHandler != null)
                {
                    var e = new ChangingEventArgs<TCreatedOn>();
                    createdOnHandler(this, e);
                    this._createdOn = e.Result;
                }
            }
        }

        /// <summary>
        /// Copies the stored values as they are and raises no events, so the copy keeps the
        /// source's id and creation stamps.
        /// </summary>
        protected CreateEntity(CreateEntity<TId, TCreatedBy, TCreatedOn> entity)
            : base(entity)
        {
            _createdBy = entity._createdBy;
            _createdOn = entity._createdOn;
            _id = entity._id;
        }

        public override string ToString()
        {
            // Appends Id, CreatedBy and CreatedOn to the base type's text.
            return string.Format("{0}, Id = {1}, CreatedBy = {2}, CreatedOn = {3}", base.ToString(), this.Id, this.CreatedBy, this.CreatedOn);
        }

        #region ChangingId

        /// <summary>
        /// Private backing field; the public event below only combines into it or removes from it,
        /// while the constructor reads it to invoke subscribers.
        /// </summary>
        private static EventHandler<ChangingEventArgs<TId>> ChangingIdEvent;

        public static event EventHandler<ChangingEventArgs<TId>> ChangingId
        {
            add
            {
                EventHandler<ChangingEventArgs<TId>> orgEventHandler = ChangingIdEvent;
                EventHandler<ChangingEventArgs<TId>> newEventHandler;
                EventHandler<ChangingEventArgs<TId>> expectedEventHandler;
                do
                {
                    // Builds a new list from the snapshot and swaps it in only if the field still
                    // holds that snapshot; CompareExchange returns the value it found, so a
                    // mismatch means another thread changed the field and the loop retries from
                    // the newer list. Example: two threads add A and B at once; one swap fails,
                    // that thread recombines onto the list now holding the other's handler, and
                    // both stay subscribed.
                    expectedEventHandler = orgEventHandler;
                    newEventHandler = (EventHandler<ChangingEventArgs<TId>>)Delegate.Combine(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TId>>>(ref ChangingIdEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
            remove
            {
                EventHandler<ChangingEventArgs<TId>> orgEventHandler = ChangingIdEvent;
                EventHandler<ChangingEventArgs<TId>> newEventHandler;
                EventHandler<ChangingEventArgs<TId>> expectedEventHandler;
                do
                {
                    expectedEventHandler = orgEventHandler;
                    // Delegate.Remove gives back the same list when the handler is absent and null
                    // when it removes the last one, so the loop also ends in those cases.
                    newEventHandler = (EventHandler<ChangingEventArgs<TId>>)Delegate.Remove(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TId>>>(ref ChangingIdEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
        }

        #endregion

        #region ChangingCreatedBy

        /// <summary>
        /// Same shape as ChangingIdEvent, for the creator value.
        /// </summary>
        private static EventHandler<ChangingEventArgs<TCreatedBy>> ChangingCreatedByEvent;

        public static event EventHandler<ChangingEventArgs<TCreatedBy>> ChangingCreatedBy
        {
            add
            {
                EventHandler<ChangingEventArgs<TCreatedBy>> orgEventHandler = ChangingCreatedByEvent;
                EventHandler<ChangingEventArgs<TCreatedBy>> newEventHandler;
                EventHandler<ChangingEventArgs<TCreatedBy>> expectedEventHandler;
                do
                {
                    expectedEventHandler = orgEventHandler;
                    // Same compare-and-swap retry as for ChangingId, on the CreatedBy field.
                    newEventHandler = (EventHandler<ChangingEventArgs<TCreatedBy>>)Delegate.Combine(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TCreatedBy>>>(ref ChangingCreatedByEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
            remove
            {
                EventHandler<ChangingEventArgs<TCreatedBy>> orgEventHandler = ChangingCreatedByEvent;
                EventHandler<ChangingEventArgs<TCreatedBy>> newEventHandler;
                EventHandler<ChangingEventArgs<TCreatedBy>> expectedEventHandler;
                do
                {
                    expectedEventHandler = orgEventHandler;
                    // Removal retries the same way until the swap sees an unchanged field.
                    newEventHandler = (EventHandler<ChangingEventArgs<TCreatedBy>>)Delegate.Remove(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TCreatedBy>>>(ref ChangingCreatedByEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
        }

        #endregion

        #region ChangingCreatedOn

        private static EventHandler<ChangingEventArgs<TCreatedOn>> ChangingCreatedOnEvent;

        public static event EventHandler<ChangingEventArgs<TCreatedOn>> ChangingCreatedOn
        {
            add
            {
                EventHandler<ChangingEventArgs<TCreatedOn>> orgEventHandler = ChangingCreatedOnEvent;
                EventHandler<ChangingEventArgs<TCreatedOn>> newEventHandler;
                EventHandler<ChangingEventArgs<TCreatedOn>> expectedEventHandler;
                do
                {
                    expectedEventHandler = orgEventHandler;
                    // Combining onto a null field yields just the new handler.
                    newEventHandler = (EventHandler<ChangingEventArgs<TCreatedOn>>)Delegate.Combine(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TCreatedOn>>>(ref ChangingCreatedOnEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
            remove
            {
                EventHandler<ChangingEventArgs<TCreatedOn>> orgEventHandler = ChangingCreatedOnEvent;
                EventHandler<ChangingEventArgs<TCreatedOn>> newEventHandler;
                EventHandler<ChangingEventArgs<TCreatedOn>> expectedEventHandler;
                do
                {
                    expectedEventHandler = orgEventHandler;
                    // Removing retries under the same compare-and-swap rule.
                    newEventHandler = (EventHandler<ChangingEventArgs<TCreatedOn>>)Delegate.Remove(expectedEventHandler, value);
                    orgEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ChangingEventArgs<TCreatedOn>>>(ref ChangingCreatedOnEvent, newEventHandler, expectedEventHandler);
                } while (orgEventHandler != expectedEventHandler);
            }
        }

        #endregion

        /// <summary>
        /// Plain assignments outside the compare-and-swap loops; they drop every subscriber of this
        /// closed generic type for all its instances, while other type arguments keep theirs.
        /// </summary>
        public static void ClearEventHandlers()
        {
            ChangingIdEvent = null;
            ChangingCreatedByEvent = null;
            ChangingCreatedOnEvent = null;
        }
    }
}
