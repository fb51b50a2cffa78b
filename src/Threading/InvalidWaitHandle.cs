using System.Threading;

namespace Galvetix.Threading
{
    /// <summary>
    /// Used when entering a <see cref="System.Threading.Monitor"/> to indicate that the lock was not acquired.
    /// </summary>
    internal class InvalidWaitHandle : WaitHandle
    {
        /// <summary>
        /// Gets or sets a value indicating an invalid null file handle.
        /// </summary>
        [System.Obsolete("Use the SafeWaitHandle property instead.")]
        public override System.IntPtr Handle
        {
            // Always reports the invalid handle; it can never be assigned.
            get { return InvalidHandle; }
            set { throw new System.InvalidOperationException(); }
        }
    }
}
