/*
 * Counts an EntitySet's entities for the given PersistChangeActions by building the array that
 * ToArray(includedActions) returns and taking its length, so each call materializes that array; a
 * null source throws ArgumentNullException.
 */
using System;
using System.Linq;

namespace Galvetix.Data.Edm
{
    public static class EntitySetExtension
    {
        public static int Count<TEntity>(this EntitySet<TEntity> source, PersistChangeActions includedActions)
            where TEntity : IPersistChange
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.ToArray(includedActions).Length;
        }
    }
}
