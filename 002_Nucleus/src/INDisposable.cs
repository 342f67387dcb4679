using System;

namespace Nucleus
{
    /// <summary>
    /// Interface for an Object that can manually be disposed of and check if it was already. 
    /// This prevents the garbage collector from having to do it.
    /// Objects that implement this should get a "Dispose()" method on top of implementing this interface.
    /// </summary>
    public interface INDisposable : IDisposable
    {
        /// <summary>
        /// Lets callers check this before calling Dispose a second time.
        /// </summary>
        bool IsDisposed { get; }
    }
}
