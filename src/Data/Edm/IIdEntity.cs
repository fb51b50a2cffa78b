/*
 * Contract for an entity whose identifier, of type TId, can be read and assigned.
 */
using System.Diagnostics.CodeAnalysis;

namespace Galvetix.Data.Edm
{
    public interface IIdEntity<TId>
    {
        TId Id { get; set; }
    }
}
