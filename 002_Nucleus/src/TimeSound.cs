using Microsoft.Xna.Framework.Audio;

namespace Nucleus
{
    /// <summary>
    /// Time is stored as a raw long with no unit fixed here; callers decide its meaning.
    /// </summary>
    public class TimeSound
    {
        /// <summary>
        /// Time.
        /// </summary>
        public long Time;

        /// <summary>
        /// Sound.
        /// </summary>
        public SoundEffect Sound;
    }
}
