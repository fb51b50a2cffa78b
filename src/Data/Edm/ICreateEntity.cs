namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity created by someone at some time.
    /// </summary>
    public interface ICreateEntity<TCreatedBy, TCreatedOn>
    {
    }
}
