/*
 * Scope holding a nullable ChangeTracking value, built from the given value through the base Scope
 * constructor.
 */
namespace Galvetix.Data.Edm
{
    public sealed class ChangeTrackingScope : Galvetix.Threading.Scope<ChangeTracking?>
    {
        public ChangeTrackingScope(ChangeTracking changeTracking)
            : base(changeTracking)
        {
        }

        private ChangeTrackingScope()
        { }
    }
}
