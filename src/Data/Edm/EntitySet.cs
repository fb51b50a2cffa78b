using System.Collections.ObjectModel;
using System.Linq;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// A collection of entities that can be filtered by what saving them must do.
    /// </summary>
    public class EntitySet<TEntity> : Collection<TEntity>
        where TEntity : IPersistChange
    {
        /// <summary>
        /// The entities whose PersistChange is among includedActions.
        /// </summary>
        public TEntity[] ToArray(PersistChangeActions includedActions)
        {
            return this.Where(entity => (includedActions & (PersistChangeActions)(1 << (int)entity.PersistChange)) != 0).ToArray();
        }
    }
}
