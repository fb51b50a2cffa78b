using System;

namespace Galvetix
{
    /// <summary>
    /// The parts of a unit that Unit.Equals compares; Unit tests each bit by its value.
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
