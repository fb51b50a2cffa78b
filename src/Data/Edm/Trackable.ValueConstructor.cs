namespace Galvetix.Data.Edm
{
    public sealed partial class Trackable<T>
    {
        /// <summary>Initializes a trackable value whose persist change is the open scope's, or Insert.</summary>
        /// <param name="value">Initial value of settings value.</param>
        public Trackable(T value)
            : this(value, PersistEntity.CurrentPersistChange ?? PersistChange.Insert)
        {
        }
    }
}
