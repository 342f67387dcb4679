/*
 * Frame-based playback control and engine manager with Play, Stop and Restart, integer and
 * fractional current frames, a start frame and a frames-per-second rate.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IAnimationManager : IControl, INDisposable, IEngineManager
    {
     
        bool Playing { get; }
        int StartFrame { get; set; }
        int FramesPerSecond { get; set; }
        int CurrentFrame { get; set; }
        float FrameDifference { get; }
        float CurrentFloatFrame { get; }
  
        void Play();
        void Stop();
        void Restart();
        void SetCurrentFrame(float frame);
    }
}
