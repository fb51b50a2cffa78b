namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity deleted by someone at some time.
    /// </summary>
    public interface IDeleteEntity<TDeletedBy, TDeletedOn>
    {
    }
}
