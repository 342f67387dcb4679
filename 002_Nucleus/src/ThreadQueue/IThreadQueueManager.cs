#region File Description
//-----------------------------------------------------------------------------
// IThreadQueueManager
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using System.Threading;
#endregion
namespace Nucleus.ThreadQueue
{
    /// <summary>
    /// An implementation must satisfy IControl, INDisposable, IDisposable and IEngineManager
    /// together, so it can be used wherever any of them is expected.
    /// </summary>
    public interface IThreadQueueManager : IControl, INDisposable, IDisposable, IEngineManager
    {
        /// <summary>
        /// ParameterizedThreadStart takes a single object argument, so a worker's state travels in
        /// parameter, and a value type passed there is boxed.
        /// </summary>
        void AddWorker(ParameterizedThreadStart thread, object parameter);
        bool DelayConclued
        { get; set; }
        bool IsWorking
        { get; }
        int MaxWorkersParallels
        { get; set; }
    }
}
