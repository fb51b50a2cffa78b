namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity updated by someone at some time.
    /// </summary>
    public interface IUpdateEntity<TUpdatedBy, TUpdatedOn>
    {
    }
}
