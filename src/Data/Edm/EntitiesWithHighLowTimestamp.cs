/*
 * Marker attribute for classes, allowed once per class, inherited by subclasses, and carrying no
 * data.
 */
using System;

namespace Galvetix.Data.Edm
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class EntitiesWithHighLowTimestamp : Attribute
    {
    }
}
