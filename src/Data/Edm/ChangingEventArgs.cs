/*
 * Event data carrying a Handled flag and a typed Result; its internal constructor limits creation
 * to this assembly.
 */
using System;

namespace Galvetix.Data.Edm
{
    /// <summary>
    ///     Encapsulates changed properties.
    /// </summary>
    public class ChangingEventArgs<T> : EventArgs
    {
        public Boolean Handled { get; set; }

        public T Result { get; set; }

        internal ChangingEventArgs()
        {
        }
    }
}
