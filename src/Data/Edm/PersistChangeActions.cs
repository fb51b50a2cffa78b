using System;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// A set of PersistChange values, one bit each in PersistChange's order.
    /// </summary>
    [Flags]
    public enum PersistChangeActions
    {
        None = 1 << 0,
        Insert = 1 << 1,
        Update = 1 << 2,
        Delete = 1 << 3,
    }
}
