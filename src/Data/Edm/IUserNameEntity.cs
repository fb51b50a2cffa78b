/*
 * Callbacks that pass an entity the user name tied to its creation, its modification or its
 * deletion, one method per action.
 */
using System.Diagnostics.CodeAnalysis;

namespace Galvetix.Data.Edm
{
    public interface IUserNameEntity
    {
        [SuppressMessage("Microsoft.Design", "CA1030")]
        void OnCreatedBy(string userName);

        [SuppressMessage("Microsoft.Design", "CA1030")]
        void OnModifiedBy(string userName);

        [SuppressMessage("Microsoft.Design", "CA1030")]
        void OnDeletedBy(string userName);
    }
}
