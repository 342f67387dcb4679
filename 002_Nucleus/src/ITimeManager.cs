using Microsoft.Xna.Framework;

using Nucleus;

namespace Nucleus
{
    /// <summary>
    /// Interface for a manager for time placeholder.
    /// </summary>
    public interface ITimeManager : IEngineManager
    {
        /// <summary>
        /// Begins measuring an event time for testing purposes.
        /// </summary>
        /// <param name="key"></param>
        void StartMeasuring(string key);
        /// <summary>
        /// Finishes measuring an event time for testing and returns it's elapsed time.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        float EndMeasuring(string key);
        /// <summary>
        /// Gets the measured time of an event identified by the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        float GetMeasuring(string key);
        /// <summary>
        /// Creates a new Update GameTime.
        /// </summary>
        /// <returns></returns>
        GameTime MakeGameTimeUpdate();
        /// <summary>
        /// Creates a new Draw GameTime.
        /// </summary>
        /// <returns></returns>
        GameTime MakeGameTimeDraw();
    }
}
