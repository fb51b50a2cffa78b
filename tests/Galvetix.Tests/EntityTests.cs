/*
 * Checks how entities are stamped and tracked. A new entity gets an id, a creator from the
 * thread's principal and a creation time. A loaded entity changed outside a PersistChangeScope
 * becomes updated and stamps its updater. The scopes suppress these effects, and Trackable and
 * EntitySet handle persist changes. xUnit runs the constructor before each test, so the principal
 * and the expected name are known every time.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Threading;
using Galvetix.Data.Edm;
using Xunit;

namespace Galvetix.Tests
{
    public class EntityTests
    {
        /// <summary>
        /// The setter raises PropertyChanged on every set, even of an equal value, which lets
        /// OnPropertyChanged in PersistEntity decide whether to touch the entity.
        /// </summary>
        private sealed class Customer : AuditEntity
        {
            private string _name;

            public string Name
            {
                get { return this._name; }
                set
                {
                    this._name = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public EntityTests()
        {
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("alice"), null);
        }

        /// <summary>
        /// Passes when the value lies between one minute ago and now, so a time in the future
        /// fails. A null value throws from .Value instead of failing an assertion.
        /// </summary>
        private static void AssertAboutNow(DateTimeOffset? value)
        {
            Assert.InRange(DateTimeOffset.Now - value.Value, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void NewAuditEntityIsStamped()
        {
            var entity = new AuditEntity();
            Assert.NotEqual(Guid.Empty, entity.Id);
            Assert.Equal("alice", entity.CreatedBy);
            AssertAboutNow(entity.CreatedOn);
            Assert.Equal(PersistChange.Insert, entity.PersistChange);
            Assert.Null(entity.UpdatedBy);
        }

        [Fact]
        public void LoadedEntityBecomesUpdatedOnceChanged()
        {
            Customer customer;
            // Inside the scope, CurrentPersistChange is None, so the constructor takes None.
            // OnPropertyChanged does not touch while a scope is open, so setting Name leaves it
            // None.
            using (new PersistChangeScope(PersistChange.None))
            {
                customer = new Customer();
                customer.Name = "loaded";
                Assert.Equal(PersistChange.None, customer.PersistChange);
            }

            Assert.Null(customer.UpdatedBy);
            // With no scope open, OnPropertyChanged calls Touch, which turns None into Update; the
            // updater stamp is expected with it.
            customer.Name = "changed";
            Assert.Equal(PersistChange.Update, customer.PersistChange);
            Assert.Equal("alice", customer.UpdatedBy);
            AssertAboutNow(customer.UpdatedOn);
        }

        [Fact]
        public void DeletedEntityIsStampedWhenTouched()
        {
            var entity = new DeleteEntity();
            // Setting Delete does not stamp the deleter; only the later Touch does, and Touch
            // leaves Delete as it is.
            entity.PersistChange = PersistChange.Delete;
            Assert.Null(entity.DeletedBy);
            entity.Touch();
            Assert.Equal("alice", entity.DeletedBy);
            AssertAboutNow(entity.DeletedOn);
        }

        [Fact]
        public void DisabledTrackingLeavesNewEntityUnstamped()
        {
            // With tracking disabled, the new entity gets neither an id nor a creator nor a
            // creation time.
            using (new ChangeTrackingScope(ChangeTracking.Disabled))
            {
                var entity = new AuditEntity();
                Assert.Equal(Guid.Empty, entity.Id);
                Assert.Null(entity.CreatedBy);
                Assert.Equal(default(DateTimeOffset), entity.CreatedOn);
            }
        }

        [Fact]
        public void IdAndCreateEntitiesGetIdAndCreator()
        {
            Assert.NotEqual(Guid.Empty, new IdEntity().Id);
            var created = new CreateEntity();
            Assert.NotEqual(Guid.Empty, created.Id);
            Assert.Equal("alice", created.CreatedBy);
            AssertAboutNow(created.CreatedOn);
        }

        [Fact]
        public void HandledChangingIdSuppliesItsOwnId()
        {
            var id = Guid.NewGuid();
            // Setting Handled and Result makes the constructor take this id instead of a generated
            // one.
            EventHandler<ChangingEventArgs<Guid>> handler = (sender, e) => { e.Result = id; e.Handled = true; };
            IdEntity.ChangingId += handler;
            try
            {
                Assert.Equal(id, new IdEntity().Id);
            }
            finally
            {
                // ChangingId is static, so the handler must come off in finally or it would reach
                // later tests.
                IdEntity.ChangingId -= handler;
            }
        }

        [Fact]
        public void TrackableConvertsAndRaisesPersistChangeOnce()
        {
            // The explicit cast builds the trackable from 5, and the implicit one reads it back.
            // With no scope open, it starts as Insert.
            var trackable = (Trackable<int>)5;
            int value = trackable;
            Assert.Equal(5, value);
            Assert.Equal(PersistChange.Insert, trackable.PersistChange);

            int raised = 0;
            trackable.PropertyChanged += (sender, e) => raised++;
            trackable.PersistChange = PersistChange.Update;
            // The second set changes nothing, so it must not raise, leaving raised at 1.
            trackable.PersistChange = PersistChange.Update;
            Assert.Equal(1, raised);
        }

        [Fact]
        public void EntitySetCountsIncludedActionsOnly()
        {
            var set = new EntitySet<AuditEntity>
            {
                new AuditEntity(),
                new AuditEntity(PersistChange.None),
                new AuditEntity(PersistChange.Update),
                new AuditEntity(PersistChange.Delete),
            };
            // The first entity takes Insert from the parameterless constructor. None and Delete
            // fall outside the mask, leaving Insert and Update: 2.
            Assert.Equal(2, set.Count(PersistChangeActions.Insert | PersistChangeActions.Update));
        }
    }
}
