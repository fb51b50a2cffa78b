namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity audited for its creation, updates and deletion.
    /// </summary>
    public interface IAuditEntity<TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn, TDeletedBy, TDeletedOn>
    {
    }
}
