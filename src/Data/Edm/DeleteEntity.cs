/*
 * Supplies default values for an audited entity keyed by a Guid. A static constructor attaches a
 * handler to each inherited Changing event: the id gets a new Guid, each "by" field gets the
 * current thread principal's name, and each "on" field gets the local current time with its
 * offset. The constructors only forward their arguments to the base.
 */
namespace Galvetix.Data.Edm
{
    using System.Runtime.Serialization;
    using System.Threading;

    /// <summary>A base entity class to implement common delete column.</summary>
    /// <seealso cref="Ns.Data.Edm.AuditEntity{System.Guid,System.String,System.DateTimeOffset,System.String,System.Nullable{System.DateTimeOffset},System.String,System.Nullable{System.DateTimeOffset}}"/>
    [System.Serializable]
    [DataContract]
    public class DeleteEntity : AuditEntity<System.Guid, string, System.DateTimeOffset, string, System.DateTimeOffset?, string, System.DateTimeOffset?>
    {
        /// <summary>
        /// This runs once, before the first use of DeleteEntity. Each handler leaves the result
        /// alone when Handled is already set, so a handler that ran earlier and marked the event
        /// keeps its own value.
        /// </summary>
        static DeleteEntity()
        {
            ChangingId += (sender, e) => { if (!e.Handled) e.Result = System.Guid.NewGuid(); };
            ChangingCreatedBy += (sender, e) => { if (!e.Handled) e.Result = Thread.CurrentPrincipal.Identity.Name; };
            ChangingCreatedOn += (sender, e) => { if (!e.Handled) e.Result = System.DateTimeOffset.Now; };
            ChangingUpdatedBy += (sender, e) => { if (!e.Handled) e.Result = Thread.CurrentPrincipal.Identity.Name; };
            ChangingUpdatedOn += (sender, e) => { if (!e.Handled) e.Result = System.DateTimeOffset.Now; };
            ChangingDeletedBy += (sender, e) => { if (!e.Handled) e.Result = Thread.CurrentPrincipal.Identity.Name; };
            ChangingDeletedOn += (sender, e) => { if (!e.Handled) e.Result = System.DateTimeOffset.Now; };
        }

        public DeleteEntity() { }
        public DeleteEntity(ChangeTracking changeTracking) : base(changeTracking) { }
        public DeleteEntity(PersistChange persistChange) : base(persistChange) { }
        public DeleteEntity(PersistChange persistChange, ChangeTracking changeTracking) : base(persistChange, changeTracking) { }
    }
}
