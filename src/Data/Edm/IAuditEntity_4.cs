namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity audited for its creation and updates.
    /// </summary>
    public interface IAuditEntity<TCreatedBy, TCreatedOn, TUpdatedBy, TUpdatedOn>
    {
    }
}
