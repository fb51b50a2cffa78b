namespace Galvetix.Data.Edm
{
    /// <summary>
    /// An object that tells what saving it must do.
    /// </summary>
    public interface IPersistChange
    {
        PersistChange PersistChange { get; }
    }
}
