using System;

namespace Galvetix
{
    /// <summary>
    /// The parts of a unit that Unit.Equals compares, one bit each.
    /// </summary>
    [Flags]
    internal enum UnitFields
    {
        Prefix = 1,
        Name = 2,
        Exponent = 4,
        InnerUnit = 8,
    }
}
