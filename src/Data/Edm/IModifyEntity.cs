namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Marks an entity modified by someone at some time.
    /// </summary>
    public interface IModifyEntity<TModifiedBy, TModifiedOn>
    {
    }
}
