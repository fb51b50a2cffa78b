/*
 * Carries a PersistChange through a Scope whose value type also allows null.
 */
namespace Galvetix.Data.Edm
{
    using Galvetix.Threading;

    public sealed class PersistChangeScope : Scope<PersistChange?>
    {
        public PersistChangeScope(PersistChange persistChange) : base(persistChange) { }

        private PersistChangeScope() { }
    }
}
