/*
 * Abstract serializable base for persisted entities that implements the create, modify and delete
 * contracts with string user names and DateTimeOffset times, nullable for modify and delete. Its
 * three user-name callbacks have empty bodies and keep no state.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Galvetix.Data.Edm
{
    [Serializable]
    public abstract class UserNameEntity : PersistEntity, ICreateEntity<string, DateTimeOffset>, IModifyEntity<string, DateTimeOffset?>, IDeleteEntity<string, DateTimeOffset?>, IUserNameEntity
    {
        [SuppressMessage("Microsoft.Design", "CA1030")]
        public void OnCreatedBy(string userName)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1030")]
        public void OnModifiedBy(string userName)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1030")]
        public void OnDeletedBy(string userName)
        {
        }
    }
}
